/*
 * Serializable unlock identifier, held in the anti-cheat library's ObscuredString.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerSelectableUnlock
{
    public ObscuredString identifier;
}
