/*
 * One saved ticket: the ticks when it was earned and whether its received effect was shown.
 * Entries with a zero time are skipped on load.
 */
using System;

[Serializable]
public struct URQuestTicketSaveData
{
    public long completedTimeStamp;
    public bool hasShownReceivedEffect;

    public URQuestTicketSaveData(long timeStamp, bool hasShownReceivedEffect)
    {
        this.completedTimeStamp = timeStamp;
        this.hasShownReceivedEffect = hasShownReceivedEffect;
    }
}
