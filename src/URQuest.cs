/*
 * Wraps one daily-quest datasheet record together with per-player state: the quantity to reach,
 * the slot it occupies, when it was completed and the progress last shown on screen. A new quest
 * starts from the record with zero progress, and a loaded one starts from its save data; SaveSub
 * writes the same fields back. Display strings come from translation keys built from the record's
 * type string. The quantity is filled in, and for some types a ride, character or world as well.
 */
using System;
using UnityEngine;

public class URQuest : TSQuest<DataQuest, URQuestSaveData>
{
    #region Init

    // Translationkeys
    private string titleTranslationKey = string.Empty;
    private string descTranslationKey = string.Empty;

    /// <summary>
    /// A fresh quest passes 0.0f as its starting progress and is flagged new. The loading
    /// constructor skips that flag, so IsNewQuest stays false for loaded quests.
    /// </summary>
    public URQuest(DataQuest record, int quantity, int slotIndex) : base(record, 0.0f)
    {
        // A default DateTime marks the quest as not yet completed; see IsCompleted.
        this.CompletedTimestamp = new DateTime();
        this.Quantity = quantity;
        this.SlotIndex = slotIndex;
        this.PreviousVisualProgress = 0.0f;
        this.IsNewQuest = true;

        SetTranslationKeys(record.typeString);
    }

    public URQuest(DataQuest record, URQuestSaveData saveData) : base(record, saveData.progress)
    {
        // Ticks of 0 give back default(DateTime), so a quest saved before completion loads as
        // still open.
        this.CompletedTimestamp = new DateTime(saveData.completedTimestampTicks);
        this.Quantity = saveData.quantity;
        this.PreviousVisualProgress = saveData.previousVisualProgress;
        this.SlotIndex = saveData.slotIndex;
        SetTranslationKeys(record.typeString);
    }

    private void SetTranslationKeys(string typeString)
    {
        // With a typeString of X the keys become DQ_X_title and DQ_X_desc.
        this.titleTranslationKey = "DQ_" + typeString + "_title";
        this.descTranslationKey = "DQ_" + typeString + "_desc";
    }

    #endregion
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public override string Identifier { get { return datasheetRecord.identifier; } }

    public QuestDuration QuestDuration { get { return datasheetRecord.duration; } }

    public QuestType QuestType { get { return datasheetRecord.type; } }

    public string ConditionIdentifier { get { return datasheetRecord.conditionIdentifier; } }

    public QuestRewardType RewardType { get { return datasheetRecord.rewardType; } }

    public int RewardQuantity { get { return datasheetRecord.rewardQuantity; } }

    public DateTime CompletedTimestamp { get; set; }

    public int SlotIndex { get; set; }

    public int Quantity { get; private set; }

    public float PreviousVisualProgress { get; private set; }

    public bool IsNewQuest { get; private set; }

    public bool IsCompleted
    {
        // Completion is encoded only as a non-default timestamp; there is no separate flag.
        get { return this.CompletedTimestamp != default(DateTime); }
    }

    public bool NeedsToShowProgressbar
    {
        // With a quantity of 1, progress is all-or-nothing, so no bar is needed. Instant types
        // never show one either.
        get { return !this.IsCompletedOnInstant && this.Quantity != 1; }
    }

    public bool IsCompletedOnInstant
    {
        get
        {
            return this.QuestType == QuestType.RELATIVE_LOCKED_LEVEL ||
                   this.QuestType == QuestType.TARGETLEVEL;
        }
    }

    /// <summary>
    /// To prevent issues: -1, &gt; 1.0f
    /// </summary>
    public bool IsClaimable { get { return this.Progress >= 1.0f; } }

    public bool NeedsToDoPreviousVisuals 
    {
        // True while newer progress still has to be animated from PreviousVisualProgress.
        // UpdatePreviousVisualProgress clears it by copying Progress over.
        get { return this.Progress != this.PreviousVisualProgress && this.PreviousVisualProgress < 1.0f && !this.IsCompletedOnInstant; }
    }

    /// <summary>
    /// Converts the 0..1 fraction back to units: a quantity of 5 at progress 0.4 gives 2.
    /// </summary>
    public float ProgressValue { get { return this.Quantity * this.Progress; } }

    public float PreviousProgressValue { get { return this.Quantity * this.PreviousVisualProgress; } }

    public override URQuestSaveData SaveSub()
    {
        // Writes only this subclass's fields. The loading constructor reads these four back, plus
        // saveData.progress.
        URQuestSaveData saveData = new URQuestSaveData();
        saveData.quantity = this.Quantity;
        saveData.completedTimestampTicks = this.CompletedTimestamp.Ticks;
        saveData.previousVisualProgress = PreviousVisualProgress;
        saveData.slotIndex = SlotIndex;
        return saveData;
    }

    public void UpdatePreviousVisualProgress()
    {
        this.PreviousVisualProgress = this.Progress;
    }

    public void ResetIsNewQuest()
    {
        this.IsNewQuest = false;
    }

    public string GetTitle()
    {
        return TSLocalization.GetTranslation(titleTranslationKey, true);
    }

    public string GetDescription()
    {
        switch (QuestType)
        {
            case QuestType.RIDE:
            case QuestType.CHARACTER:
                // Slot {0} gets the quantity and slot {1} the localized ride or character name, so
                // the translated text must use those placeholders.
                return string.Format(TSLocalization.GetTranslation(descTranslationKey, true), Quantity, GetLocalizedRideOrCharacterFromConditionIdentifier());
            case QuestType.WORLDLEVEL:
                return string.Format(TSLocalization.GetTranslation(descTranslationKey, true), Quantity, GetWorldIdFromConditionIdentifier());
        }
        return string.Format(TSLocalization.GetTranslation(descTranslationKey, true), Quantity);
    }

    private string GetLocalizedRideOrCharacterFromConditionIdentifier()
    {
        // The result stays an empty string, and an error is logged, when the condition id is
        // neither a ride id nor a character id.
        string conditionName = string.Empty;
        if (IdentifierUtil.IsRideId(ConditionIdentifier))
        {
            conditionName = DataSheet.Rides.GetLocalizedNameForRide(ConditionIdentifier);
        }
        else if (IdentifierUtil.IsCharacterId(ConditionIdentifier))
        {
            conditionName = DataSheet.Characters.GetLocalizedNameForCharacter(ConditionIdentifier);
        }
        else
        {
            Debug.LogErrorFormat("Condition identifier {0} for quest {1} is not a character or ride id!", ConditionIdentifier, Identifier);
        }
        return conditionName;
    }

    private int GetWorldIdFromConditionIdentifier()
    {
        return GetWorldIdFromConditionIdentifier(ConditionIdentifier);
    }

    public static int GetWorldIdFromConditionIdentifier(string conditionIdentifier)
    {
        // Maps WORLD_1 to WORLD_3 onto 1 to 3. Any other value, null included, matches no case and
        // gives 0.
        switch (conditionIdentifier)
        {
            case "WORLD_1":
                return 1;
            case "WORLD_2":
                return 2;
            case "WORLD_3":
                return 3;
        }
        return 0;
    }

}
