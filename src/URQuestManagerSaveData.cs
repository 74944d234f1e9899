/*
 * Serializable snapshot of the manager's daily counters, cooldown quests and tickets, written by
 * SaveSub and read back by LoadSub.
 */
using System;
using System.Collections.Generic;

[Serializable]
public sealed class URQuestManagerSaveData : TSQuestManagerSaveData<URQuestSaveData>
{
    public long questsRenewedTimestamp;
    public List<URQuestSaveData> questsOnCooldown;
    public int numberOfQuestsReplacedToday;
    public int amountOfTicketsGatheredToday;
    public bool hasSeenNewQuestsForToday;
    public List<URQuestTicketSaveData> tickets;

    public int numberOfTimesOpenedGrandPrize;
}
