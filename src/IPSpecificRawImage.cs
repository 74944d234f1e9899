/*
 * Sets the texture of the RawImage on this object once, in Awake, from three per-game-type
 * textures.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPSpecificRawImage : MonoBehaviour
{

    [SerializeField] Texture2D original;
    [SerializeField] Texture2D usa;
    [SerializeField] Texture2D thrillrush;

    void Awake()
    {
        // The RawImage must be on this same GameObject.
        var img = GetComponent<RawImage>();

        switch (Constants.GAME_TYPE)
        {
            case GameType.Original:
                img.texture = original;
                break;
            case GameType.USA:
                img.texture = usa;
                break;
            case GameType.ThrillRush:
                img.texture = thrillrush;
                break;
            // Clearing the texture means no type-specific art shows for an unknown type.
            default:
                //Unknown game type, assign empty texture
                img.texture = null;
                break;
        }
    }
}
