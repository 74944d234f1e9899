/*
 * Serializable selected-skin identifier; the field starts as an empty string.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerSkinSelection
{
    public ObscuredString identifier = string.Empty;
}
