/*
 * Names power-ups with explicit values 0 to 4; Turbo's label is PU_SuperTurbo, which matches
 * RewardIdentifiers.POWERUP_TURBO.
 */
using UnityEngine;


public enum PowerupType
{
    [Identifier("None")] None = 0,
    [Identifier("PU_Shield")] Shield = 1,
    [Identifier("PU_CoinDoubler")] CoinDoubler = 2,
    [Identifier("PU_SuperTurbo")] Turbo = 3,
    [Identifier("PU_SuperHero")] SuperHero = 4,
}
