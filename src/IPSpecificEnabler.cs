/*
 * Shows or hides listed scene objects once, in Awake, according to the current game type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class used to disable visual elements that are not available in a specific build
/// </summary>
public class IPSpecificEnabler : MonoBehaviour
{
    /// <summary>
    /// Each entry pairs one object with a per-game-type visibility flag, set in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ConditionalObjectState
    {
        public GameObject gameObject;
        public bool enableForOG;
        public bool enableForUSA;
        public bool enableForTR;
    }

    [SerializeField]
    private List<ConditionalObjectState> references = new List<ConditionalObjectState>();

    void Awake()
    {
        // Every listed object gets SetActive with the flag matching the game type.
        foreach (var item in references)
        {
            switch (Constants.GAME_TYPE)
            {
                case GameType.Original:
                    item.gameObject.SetActive(item.enableForOG);
                    break;
                case GameType.USA:
                    item.gameObject.SetActive(item.enableForUSA);
                    break;
                case GameType.ThrillRush:
                    item.gameObject.SetActive(item.enableForTR);
                    break;
                // An unlisted game type leaves every object in whatever active state the scene
                // gave it.
                default:
                    break;
            }
        }
    }
}
