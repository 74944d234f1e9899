/*
 * Serializable holder for the player's total experience points as an obscured int.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerExperience
{
	public ObscuredInt experience;
}
