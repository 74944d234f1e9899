using UnityEngine;

/// <summary>
/// Asset for one rider skin: the character model to spawn and the materials its skin wears.
/// Loaded from "Player/Characters/&lt;identifier&gt;".
/// </summary>
[CreateAssetMenu(menuName = "Riders/Character", fileName = "Character")]
public class CharacterScriptable : ScriptableObject
{
	public string Name;
	public GameObject Prefab;
	public Material[] Materials;
}
