/*
 * Serializable superhero selection count, held in the anti-cheat library's ObscuredInt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerSuperHeroPowerupSelectionData
{
    public ObscuredInt timesSelectedSuperHeroPowerup = 0;
}
