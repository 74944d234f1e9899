/*
 * Stores a bone transform array on an object that must also have a SkinnedMeshRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class SkinnedMeshData : MonoBehaviour
{
	public Transform[] bones;
}
