/*
 * Serializable try-out record holding one identifier; the parameterless constructor leaves the
 * identifier unset.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerTryOutData
{
    public ObscuredString identifier;

    public PlayerTryOutData()
    {
    }

    public PlayerTryOutData(string identifier)
    {
        this.identifier = identifier;
    }
}
