/*
 * Pairs a daily challenge league with its icon sprite and label background sprite.
 */
using UnityEngine;

[System.Serializable]
public class DailyChallengeSpritePair
{
    public DailyChallengeLeague League;
    public Sprite sprite;
    public Sprite labelBackground;
}
