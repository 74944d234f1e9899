/*
 * Per-quest save fields: slotIndex -1 and 0 ticks mean unassigned and not completed.
 */
using System;

[Serializable]
public class URQuestSaveData : TSQuestSaveData
{
    public long completedTimestampTicks;
    public int quantity = 1;
    public float previousVisualProgress = 0.0f;
    public int slotIndex = -1;
}
