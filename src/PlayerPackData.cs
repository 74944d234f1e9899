/*
 * Serializable record of one bought pack, holding its id and the purchase time in ticks as
 * anti-cheat obscured values.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class PlayerPackData
{
    public ObscuredInt identifier;
    public ObscuredLong timestamp;

    public PlayerPackData() { }

    public PlayerPackData( int identifier, long timestamp )
    {
        this.identifier = identifier;
        this.timestamp = timestamp;
    }
}
