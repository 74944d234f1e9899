/*
 * Holds one user level: its number, the total XP at which it starts, and the reward granted for
 * it.
 */
using System;

[Serializable]
public class DataUserLevel
{
    public int level;
    public int requiredXp;
    public DataReward rewardData;

    public DataUserLevel()
    {
    }

    public DataUserLevel(RawDataSheet.RawUserLevelsData raw)
    {
        level = raw.level;
        requiredXp = raw.requiredXp;
        // Bundles the raw diamond, gold, XP, score and other-prize amounts into a single reward.
        rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.xpAmount, raw.scoreAmount, raw.otherPrizes);
    }
}
