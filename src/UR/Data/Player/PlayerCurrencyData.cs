/*
 * Serializable record of the player's gold and diamond balances, an update time and the gold and
 * diamond changes since that time, all held in obscured types.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

namespace UR.Data.Player
{
    [Serializable]
    public class PlayerCurrencyData
    {
        public ObscuredInt goldAmount;
        public ObscuredInt diamondAmount;

        public ObscuredLong latestUpdateTimeUTC;
        public ObscuredInt diffGoldSinceUpdate;
        public ObscuredInt diffDiamondsSinceUpdate;
    }
}
