/*
 * Holds total play time; Merge returns secondary's model whole and ignores primary.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerStatisticsModel
{
    public ObscuredFloat totalPlayTime = 0;

    public static PlayerStatisticsModel Merge(PlayerStatisticsModel primary, PlayerStatisticsModel secondary)
    {
        return secondary;
    }
}
