/*
 * Picks one of three serialized sprites for a UI Image once, in Start, based on the global game
 * type.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPImageSwitcher : MonoBehaviour
{
    [SerializeField]
    private Image imageComponent;

    [SerializeField]
    private Sprite OGSprite;
    [SerializeField]
    private Sprite USASprite;
    [SerializeField]
    private Sprite TRSprite;

    void Start()
    {
        // A missing TR sprite is only logged; execution continues.
        if (TRSprite == null)
        {
            Debug.LogError("TR Sprite is not set in IPImageSwitcher on Object: " + gameObject.name, this);
        }

        // Original and USA map to their own sprites; every other game type takes the TR sprite.
        switch (Constants.GAME_TYPE)
        {
            case GameType.Original: imageComponent.sprite = OGSprite; break;
            case GameType.USA: imageComponent.sprite = USASprite; break;
            default: imageComponent.sprite = TRSprite; break;
        }
    }
}
