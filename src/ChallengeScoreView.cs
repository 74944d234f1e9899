using UnityEngine;

/// <summary>
/// The daily challenge part of the game over screen. Its texts and images are set up in the
/// screen's layout; the game over controller only holds a reference to it.
/// </summary>
public class ChallengeScoreView : MonoBehaviour
{
}
