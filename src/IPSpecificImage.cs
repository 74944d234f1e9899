/*
 * Sets the sprite of the Image on this object once, in Awake, from three per-game-type sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPSpecificImage : MonoBehaviour
{

    [SerializeField] Sprite original;
    [SerializeField] Sprite usa;
    [SerializeField] Sprite thrillrush;

    void Awake()
    {
        // The Image must be on this same GameObject.
        Image img = GetComponent<Image>();

        switch (Constants.GAME_TYPE)
        {
            case GameType.Original:
                img.sprite = original;
                break;
            case GameType.USA:
                img.sprite = usa;
                break;
            case GameType.ThrillRush:
                img.sprite = thrillrush;
                break;
            // Clearing the sprite means no type-specific art shows for an unknown type.
            default:
                //Unknown game type, assign empty texture
                img.sprite = null;
                break;
        }
    }
}
