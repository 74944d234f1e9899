/*
 * Runs the daily-quest cycle on top of the generic quest manager. It fills up to three active
 * quests from datasheet records that are filtered and then picked at random, and it advances them
 * from progress reports per quest type. Completed quests are kept on a cooldown so they are not
 * drawn again too soon. Tickets come in through CanIncrementAmountOfClues, capped per day, and
 * enough tickets unlock a grand prize chosen by how many were opened before. IsNewQuestDay detects
 * a UTC date change since the last renewal, and SetNewDayValuesAndRenewQuests resets the daily
 * counters and refills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URQuestManager : TSQuestManager<URQuest, DataQuest, URQuestManagerSaveData, URQuestSaveData>
{
    #region Init

    /// <summary>
    /// Number of quest slots; slot indices run from 0 to max_quests - 1.
    /// </summary>
    private const int max_quests = 3;
    /// <summary>
    /// UTC ticks of the last RenewQuests call; IsNewQuestDay compares its date with today's.
    /// </summary>
    private long questsRenewedTimestamp;
    private int numberOfQuestsReplacedToday;
    private int amountOfTicketsGatheredToday;
    private int numberOfTimesOpenedGrandPrize;
    /// <summary>
    /// Each entry stands for one clue earned. The whole list is spent when a grand prize is
    /// claimed.
    /// </summary>
    private List<URTicket> tickets = new List<URTicket>();
    /// <summary>
    /// Completed quests, kept so GenerateQuest can exclude them. On load, entries are dropped once
    /// quest_cooldown_in_days has passed.
    /// </summary>
    private List<URQuest> questsOnCooldown = new List<URQuest>();

    public URQuestManager() : base()
    {
        if (IsDailyQuestEnabled)
            HasSeenQuestsForToday = true;   // By Default true (for only for new Questers), otherwise the indicator will shown on first quest open
        else
            HasSeenQuestsForToday = false;

        // The handler is attached once per manager, so every completion raised through
        // OnUserCompletedQuest is stamped and put on cooldown.
        OnUserCompletedQuest += RegisterQuestCompleted;
    }

    #endregion

    #region Properties

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private GameController GameController
    {
        get { return Singleton<GameController>.Instance; }
    }
    #endregion

    public static bool IsDailyQuestEnabled
    {
        get { return GameController.DataSheet.Settings.GetBool("dailyquest_enabled"); }
    }

    public List<URTicket> Tickets { get { return this.tickets; } }

    public bool HasSeenQuestsForToday { get; set; }

    /// <summary>
    /// If the player has any active quests
    /// </summary>
    public bool HasActiveQuests
    {
        get { return GetAllQuests().Count > 0; }
    }

    /// <summary>
    /// Has the user made any progress on todays quests
    /// </summary>
    public bool HasMadeProgress
    {
        get
        {
            if (!IsDailyQuestEnabled)
                return false;

            if (!HasActiveQuests)
                return false;

            for (int i = 0; i < this.quests.Count; i++)
            {
                // True as soon as one quest still has progress to animate or is ready to claim.
                if (this.quests[i].NeedsToDoPreviousVisuals || this.quests[i].IsClaimable)
                    return true;
            }
            return false;
        }
    }

    private void RegisterQuestCompleted(URQuest quest)
    {
        UREvents.TrackCompletedDailyQuest(quest.Identifier);
        // Setting the timestamp makes quest.IsCompleted true. The same object is then kept in
        // questsOnCooldown and saved from there.
        quest.CompletedTimestamp = DateTime.UtcNow;
        this.questsOnCooldown.Add(quest);
    }

    protected override URQuest LoadQuest(URQuestSaveData saveData)
    {
        string identifier = saveData.identifier;
        DataQuest record = DataSheet.QuestModel.GetQuestById(identifier);
        return new URQuest(record, saveData);
    }

    public bool IsNewQuestDay()
    {
        if (!IsDailyQuestEnabled)
            return false;

        // A never-set timestamp of 0 ticks falls on year 1, so a fresh manager always reports a
        // new day. Both sides are UTC, so days roll over at midnight UTC.
        DateTime questGenerationTimeStamp = new DateTime(this.questsRenewedTimestamp);
        return questGenerationTimeStamp.Date < DateTime.UtcNow.Date;
    }

    public void SetNewDayValuesAndRenewQuests(bool clearQuests = false)
    {
        if (!IsDailyQuestEnabled)
            return;

        // Without clearQuests the current quests are kept, and RenewQuests only tops up the free
        // slots.
        if (clearQuests)
            this.quests.Clear();

        this.numberOfQuestsReplacedToday = 0;
        this.amountOfTicketsGatheredToday = 0;
        this.HasSeenQuestsForToday = false;
        this.RenewQuests();
    }

    #region Progress

    /// <summary>
    /// Resets the progress for certain type
    /// Useful for conditional quests (for example when a player uses a character that is not in the quest)
    /// </summary>
    public void ResetProgressForType(QuestType type)
    {
        if (!IsDailyQuestEnabled)
            return;

        // Progress from user-created levels is ignored, both here and in AddProgressForType.
        if (this.GameController.GameMode == GameMode.UserCreated)
            return;

        List<URQuest> quests = GetAllQuests();
        for (int i = 0; i < quests.Count; i++)
        {
            URQuest quest = quests[i];
            if (quest != null)
            {
                // Completed quests keep their progress; only open quests of the given type drop
                // back to 0.
                if (!quest.IsCompleted && quest.QuestType == type)
                    quest.Progress = 0;
            }
        }
    }
    
    public void AddProgressForType(QuestType type)
    {
        this.AddProgressForType(type, 1.0f);
    }

    public void AddProgressForType(QuestType type, float amount)
    {
        if (!IsDailyQuestEnabled)
            return;

        if (this.GameController.GameMode == GameMode.UserCreated)
            return;

        List<URQuest> quests = GetAllQuests();
        for (int i = 0; i < quests.Count; i++)
        {
            URQuest quest = quests[i];
            // A quest advances only when its type matches, level-based types are on their target
            // level, and its character, ride or world condition is currently selected.
            if (quest != null && quest.QuestType == type
                && MeetsProgressTypeRequirements(quest.QuestType, quest.Quantity)
                && MeetsProgressConditionIdentifierRequirements(quest.ConditionIdentifier, quest.Quantity))
            {
                // Turns the amount into a fraction of the quantity: an amount of 1 on a quest with
                // quantity 5 passes 0.2 to AddProgress. A quantity of 0 makes this float division
                // yield infinity.
                float progressPercentage = this.GetProgressValue(amount, quest.Quantity);
                // Level-based types finish in a single step, whatever their quantity.
                if (quest.IsCompletedOnInstant)
                    progressPercentage = 1.0f;

                if (GameController.debugMessagesActive)
                    Debug.LogFormat("Adding quest progress for type : {0} and progress : {1}", type, amount);

                this.AddProgress(quest.Identifier, progressPercentage);
            }
        }
    }

    #endregion

    public override void RenewQuests()
    {
        if (!IsDailyQuestEnabled)
            return;

        // To prevent infinite loop
        int maxTries = 20;
        int currentTries = 0;

        // Fills until three quests are active. GenerateQuest returns null when filtering leaves no
        // candidate, so the loop ends after 20 calls. The timestamp below is written even if slots
        // stay empty.
        while (this.quests.Count < max_quests)
        {
            if (currentTries >= maxTries)
                break;

            URQuest newQuest = this.GenerateQuest();
            currentTries++;
            if (newQuest != null)
                this.AddQuest(newQuest);
        }
        this.questsRenewedTimestamp = DateTime.UtcNow.Ticks;
    }

    protected override bool TryClaimQuestRewardSub(URQuest quest)
    {
        return IsDailyQuestEnabled;
    }

    public override bool CanReplaceQuest()
    {
        // The allowance comes from amount_of_quests_replaced_per_day, and the counter resets in
        // SetNewDayValuesAndRenewQuests.
        return IsDailyQuestEnabled && numberOfQuestsReplacedToday < DataSheet.Settings.GetInt("amount_of_quests_replaced_per_day");
    }

    public override bool TryReplaceQuest(string identifier)
    {
        if (!IsDailyQuestEnabled)
            return false;

        if (!CanReplaceQuest())
            return false;

        int toReplaceQuestIndex = this.quests.FindIndex(q => q.Identifier == identifier);
        if (toReplaceQuestIndex == -1)
            return false;

        // GenerateQuest skips every active quest, including the one being replaced, so any
        // replacement is a different record. At most 21 calls are made in total.
        URQuest replacementQuest = GenerateQuest();
        int maxAttempts = 20;
        int currentAttempts = 0;

        // Try to generate another quest
        while (replacementQuest == null)
        {
            if (currentAttempts >= maxAttempts)
                break;

            replacementQuest = GenerateQuest();
            currentAttempts++;
        }

        // Counts against today's allowance whether a replacement was found or the quest was only
        // removed.
        numberOfQuestsReplacedToday++;

        // No quest was generated, remove the quest
        if (replacementQuest == null)
        {
            // Returns true even though a slot is now free; a later RenewQuests call can fill it.
            this.quests.RemoveAt(toReplaceQuestIndex);
            return true;
        }

        //We found a replacement, take the previous slot index
        replacementQuest.SlotIndex = this.quests[toReplaceQuestIndex].SlotIndex;
        this.quests[toReplaceQuestIndex] = replacementQuest;

        return true;
    }

    #region Save & Load

    protected override void LoadSub(URQuestManagerSaveData saveData)
    {
        // The cooldown and ticket lists are only replaced when the save holds them; a null list
        // leaves their current contents.
        LoadQuestsOnCooldown(saveData);
        LoadTickets(saveData);
        this.HasSeenQuestsForToday = saveData.hasSeenNewQuestsForToday;
        this.amountOfTicketsGatheredToday = saveData.amountOfTicketsGatheredToday;
        this.questsRenewedTimestamp = saveData.questsRenewedTimestamp;
        this.numberOfQuestsReplacedToday = saveData.numberOfQuestsReplacedToday;
        this.numberOfTimesOpenedGrandPrize = saveData.numberOfTimesOpenedGrandPrize;
    }

    private void LoadTickets(URQuestManagerSaveData saveData)
    {
        if (saveData.tickets == null)
            return;

        this.Tickets.Clear();
        for (int i = 0; i < saveData.tickets.Count; i++)
        {
            URQuestTicketSaveData ticketsave = saveData.tickets[i];
            // Tickets with a zero timestamp are not restored.
            if (ticketsave.completedTimeStamp == 0)
                continue;
            this.Tickets.Add(new URTicket()
            {
                CompletedTimestamp = ticketsave.completedTimeStamp,
                HasShownReceivedEffect = ticketsave.hasShownReceivedEffect
            });
        }
    }

    private void LoadQuestsOnCooldown(URQuestManagerSaveData saveData)
    {
        if (saveData.questsOnCooldown == null)
            return;

        this.questsOnCooldown.Clear();
        for (int i = 0; i < saveData.questsOnCooldown.Count; i++)
        {
            URQuestSaveData questSaveData = saveData.questsOnCooldown[i];

            if (questSaveData == null)
                continue;

            // Zero ticks mean the quest was never completed, so it cannot be on cooldown.
            if (questSaveData.completedTimestampTicks == 0)
                continue;

            DateTime completedTimeStampDate = new DateTime(questSaveData.completedTimestampTicks);

            if (completedTimeStampDate == default(DateTime))
                continue;

            // TimeSpan.Days counts whole days. With quest_cooldown_in_days at 2, a quest completed
            // 36 hours ago has Days 1 and stays on cooldown; at 48 hours it expires.
            if ((DateTime.UtcNow - completedTimeStampDate).Days < DataSheet.Settings.GetInt("quest_cooldown_in_days"))
            {
                DataQuest quest = DataSheet.QuestModel.GetQuestById(questSaveData.identifier);
                if (quest != null)
                    this.questsOnCooldown.Add(new URQuest(quest, questSaveData));
            }
            else
            {
                // Remove this quest from save data list otherwise, it will load again the next time
                saveData.questsOnCooldown.RemoveAt(i--);
            }
        }
    }

    protected override URQuestManagerSaveData SaveSub()
    {
        URQuestManagerSaveData data = new URQuestManagerSaveData();
        data.questsRenewedTimestamp = this.questsRenewedTimestamp;
        data.numberOfQuestsReplacedToday = this.numberOfQuestsReplacedToday;
        data.amountOfTicketsGatheredToday = this.amountOfTicketsGatheredToday;
        data.numberOfTimesOpenedGrandPrize = this.numberOfTimesOpenedGrandPrize;
		data.hasSeenNewQuestsForToday = this.HasSeenQuestsForToday;

        // Each ticket is saved as a timestamp and effect-flag pair, which LoadTickets reads back.
        data.tickets = new List<URQuestTicketSaveData>(this.Tickets.Count);
        for (int i = 0; i < this.Tickets.Count; i++)
        {
            URTicket ticket = this.Tickets[i];
            long timeStamp = ticket.CompletedTimestamp;
            bool hasShownReceivedEffect = ticket.HasShownReceivedEffect;
            URQuestTicketSaveData ticketsave = new URQuestTicketSaveData(timeStamp, hasShownReceivedEffect);
            data.tickets.Add(ticketsave);
        }

        data.questsOnCooldown = new List<URQuestSaveData>(this.questsOnCooldown.Count);
        for (int i = 0; i < this.questsOnCooldown.Count; i++)
        {
            URQuest quest = this.questsOnCooldown[i];
            if (quest != null)
                data.questsOnCooldown.Add(quest.Serialize());
        }

        return data;
    }

    #endregion

    private float GetProgressValue(float addedValue, float maxValue)
    {
        return addedValue / maxValue;
    }

    /// <summary>
    /// Try to claim the grand prize for quests.
    /// </summary>
    public bool TryClaimGrandPrize(out DataDailyQuestGrandPrize grandPrize)
    {
        if (!IsDailyQuestEnabled)
        {
            grandPrize = null;
            return false;
        }

        // Does the player have enough clues
        if (!HasEnoughClues())
        {
            grandPrize = null;
            return false;
        }

        grandPrize = GetCurrentGrandPrize();

        // Are the rewards present in the datasheet
        if (grandPrize != null)
        {
            // The counter only advances, and tickets are only spent, when the datasheet returned a
            // prize. Otherwise false is returned with grandPrize null, and the tickets stay.
            this.numberOfTimesOpenedGrandPrize++;

            // Clear clue progress
            this.Tickets.Clear();
            return true;
        }

        return false;
    }

    public DataDailyQuestGrandPrize GetCurrentGrandPrize()
    {
        // The prize depends on how many were opened before, so each successful claim moves on to
        // whatever entry GetGrandPrize gives for the new count.
        return DataSheet.DailyQuestGrandPrize.GetGrandPrize(this.numberOfTimesOpenedGrandPrize);
    }

    #region Quest Generation

    protected override URQuest GenerateQuest()
    {
        // Works on a copy so the removals below leave the datasheet list untouched.
        List<DataQuest> possibleDataQuests = new List<DataQuest>(DataSheet.QuestModel.data.Count);
        possibleDataQuests.AddRange(DataSheet.QuestModel.data);

        for (int i = 0; i < possibleDataQuests.Count; i++)
        {
            DataQuest quest = possibleDataQuests[i];

            // The checks run in order, and the first failing one removes the record. Each removal
            // is followed by i-- so the element shifted into index i is checked next.
            if (HasActiveQuest(quest.identifier))
            {
                // Remove quests that are already on the list from being withing the pool for random gen
                possibleDataQuests.RemoveAt(i--);
            }
            // Remove quests that don't have our required level
            else if(!HasRequiredLevel(quest.requiredRank))
            {
                possibleDataQuests.RemoveAt(i--);
            }
            else if (QuestIsOnCooldown(quest.identifier))
            {
                possibleDataQuests.RemoveAt(i--);
            }
            else if (!HasValidAmountOfTypesActive(quest.type))
            {
                possibleDataQuests.RemoveAt(i--);
            }
            else if (!HasValidDurationsActive(quest.duration))
            {
                possibleDataQuests.RemoveAt(i--);
            }
            else if (!IsQuestEligible(quest))
            {
                // Remove quests that will not have any effect on the quest progress
                possibleDataQuests.RemoveAt(i--);
            }
            else if (!QuestConditionIsDoable(quest.conditionIdentifier))
            {
                possibleDataQuests.RemoveAt(i--);
            }
        }

        if (possibleDataQuests.Count == 0)
            return null;

        // With int arguments, Random.Range excludes the upper bound, so each remaining record is
        // equally likely.
        int randomIndex = UnityEngine.Random.Range(0, possibleDataQuests.Count);
        DataQuest questRecord = possibleDataQuests[randomIndex];
        return CreateQuestFromRecord(questRecord);
    }
    #endregion

    #region Cheats
    /// <summary>
    /// Cheat to add tickets.
    /// </summary>
    internal void AddTicketsCheat(int amountOfTickets)
    {
        for (int i = 0; i < amountOfTickets; i++)
        {
            // Each ticket gets the current time, and the daily ticket cap is not applied here.
            this.Tickets.Add(new URTicket() { CompletedTimestamp = DateTime.UtcNow.Ticks });
        }
    }

    /// <summary>
    /// Adds a quest of a certain type to the active quests
    /// </summary>
    internal void AddQuest(QuestType type)
    {
        DataQuest removeMe = DataSheet.QuestModel.GetQuestByType(type);
        if (removeMe == null)
            return;

        // When three quests are already active, all of them are dropped before adding, so this
        // call always adds the quest.
        if (this.quests.Count >= max_quests)
            this.quests.Clear();

        this.quests.Add(this.CreateQuestFromRecord(removeMe));
    }
    #endregion

    private URQuest CreateQuestFromRecord(DataQuest record)
    {
        int quantityValue = record.quantity;
        // Relative quests target a level index. With the last unlocked level at 7 and a record
        // quantity of 2, the quantity becomes 9, and MeetsProgressTypeRequirements compares that
        // with the selected level.
        if (record.type == QuestType.RELATIVE_LOCKED_LEVEL)
            quantityValue = this.PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores() + quantityValue;

        int emptyIndex = this.GetEmptySlotIndex();
        return new URQuest(record, quantityValue, emptyIndex);
    }

    private int GetEmptySlotIndex()
    {
        List<URQuest> allQuests = this.GetAllQuests();

        // Returns the lowest slot from 0 to 2 that no quest uses, or -1 when all three are taken.
        for (int i = 0; i < max_quests; i++)
        {
            bool isEmptySlot = (allQuests.Find(q => q.SlotIndex == i) == null);

            if (isEmptySlot)
                return i;
        }
        return -1;
    }

    private bool HasRequiredLevel(int requiredLevel)
    {
        return PlayerData.Experience.PlayerLevel >= requiredLevel;
    }

    private bool QuestIsOnCooldown(string identifier)
    {
        for (int i = 0; i < questsOnCooldown.Count; i++)
        {
            URQuest quest = questsOnCooldown[i];
            if (quest == null)
                continue;

            if (quest.Identifier == identifier)
                return true;
        }
        return false;
    }

    private bool HasActiveQuest(string identifier)
    {
        for (int i = 0; i < this.quests.Count; i++)
        {
            if (this.quests[i].Identifier.Equals(identifier))
                return true;
        }
        return false;
    }

    private bool HasValidAmountOfTypesActive(QuestType type)
    {
        int maxAmountOfTypes = DataSheet.Settings.GetInt("max_questtypes_amount");
        int amountOfTypesCounter = 0;

        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].QuestType == type)
                amountOfTypesCounter++;
        }
        // With the setting at 1, at most one quest per type is active. A setting of 0 rules out
        // every type.
        return amountOfTypesCounter < maxAmountOfTypes;
    }

    private bool HasValidDurationsActive(QuestDuration duration)
    {
        // Unknown durations fall back to a limit of 1. For example, with two MEDIUM quests active
        // a third MEDIUM record is rejected, while up to three SHORT ones may coexist.
        int maxAmount = 1;
        switch (duration)
        {
            case QuestDuration.SHORT:
                maxAmount = 3;
                break;
            case QuestDuration.MEDIUM:
                maxAmount = 2;
                break;
            case QuestDuration.LONG:
                maxAmount = 1;
                break;
        }

        int durationsAmount = 0;
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].QuestDuration == duration)
                durationsAmount++;
        }

        return durationsAmount < maxAmount;
    }

    private bool QuestConditionIsDoable(string conditionIdentifier)
    {
        // If there is no conditionIdentifier, you can do it
        if (string.IsNullOrEmpty(conditionIdentifier))
            return true;

        // Character and ride conditions require the item to be unlocked, and WORLD_2 and WORLD_3
        // require that world. Any other identifier returns false, which removes the record from
        // generation.
        if (IdentifierUtil.IsCharacterId(conditionIdentifier))
            return PlayerData.CharacterUnlocks.HasUnlocked(conditionIdentifier);
        else if (IdentifierUtil.IsRideId(conditionIdentifier))
            return PlayerData.RideUnlocks.HasUnlocked(conditionIdentifier);

        switch (conditionIdentifier)
        {
            case "WORLD_2":
                return PlayerData.WorldmapUnlocks.HasUnlockedWorld(2);
            case "WORLD_3":
                return PlayerData.WorldmapUnlocks.HasUnlockedWorld(3);
        }
        return false;
    }

    private bool IsQuestEligible(DataQuest quest)
    {
        switch (quest.type)
        {
            case QuestType.RANK:
                // Rejects quests that would reach the cap. At level 10 with quantity 5 and a
                // maximum of 20, 15 < 20, so the quest is eligible; at level 16 it is not.
                return PlayerData.Experience.PlayerLevel + quest.quantity < DataSheet.UserLevels.MaximumLevel;
            case QuestType.STARS:
                return PlayerData.LevelScores.GetTotalLevelStars() + quest.quantity < DataSheet.Levels.GetTotalStars();
            case QuestType.BRONZESTARS:
                return PlayerData.LevelScores.GetTotalBronzeStars() + quest.quantity < DataSheet.Levels.LevelCount;
            case QuestType.SILVERSTARS:
                return PlayerData.LevelScores.GetTotalSilverStars() + quest.quantity < DataSheet.Levels.LevelCount;
            case QuestType.GOLDSTARS:
                return PlayerData.LevelScores.GetTotalGoldStars() + quest.quantity < DataSheet.Levels.LevelCount;
            case QuestType.RIDE:
            case QuestType.CHARACTER:
            case QuestType.WORLDLEVEL:
                return true;
            case QuestType.TARGETLEVEL:
                return PlayerData.LevelScores.HasUnlockedAllLevels();
            case QuestType.RELATIVE_LOCKED_LEVEL:
                return (PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores() + quest.quantity < DataSheet.Levels.LevelCount);
        }
        return true;
    }

    private bool MeetsProgressTypeRequirements(QuestType type, int quantityValue)
    {
        // && binds tighter than ||, so non-level types always pass. The two level types pass only
        // while the selected level index equals the quest quantity.
        return type != QuestType.RELATIVE_LOCKED_LEVEL && type != QuestType.TARGETLEVEL || PlayerData.selectedLevelIndex == quantityValue;
    }

    private bool MeetsProgressConditionIdentifierRequirements(string conditionIdentifier, int quantity)
    {
        // No condition identifier, always progress
        if (string.IsNullOrEmpty(conditionIdentifier))
            return true;

        // Character and ride conditions need that item selected. World conditions need the
        // matching world selected in Normal mode.
        if (IdentifierUtil.IsCharacterId(conditionIdentifier))
            return PlayerData.CharacterSkinSelections.HasSelectedIdentifier(conditionIdentifier);
        else if (IdentifierUtil.IsRideId(conditionIdentifier))
            return PlayerData.RideSkinSelections.HasSelectedIdentifier(conditionIdentifier);

        switch (conditionIdentifier)
        {
            case "WORLD_1":
                return PlayerData.SelectedWorldIndex == 1 && GameController.GameMode == GameMode.Normal;
            case "WORLD_2":
                return PlayerData.SelectedWorldIndex == 2 && GameController.GameMode == GameMode.Normal;
            case "WORLD_3":
                return PlayerData.SelectedWorldIndex == 3 && GameController.GameMode == GameMode.Normal;
        }
        return false;
    }

    protected override bool CanIncrementAmountOfClues()
    {
        if (!IsDailyQuestEnabled)
            return false;

        // Besides answering, this adds a ticket and counts it toward today's cap when allowed, so
        // each true result uses up one of today's allowed clues.
        bool canIncrement = IsAllowedToEarnTicketsToday();

        if (canIncrement)
        {
            amountOfTicketsGatheredToday++;
            this.tickets.Add(new URTicket() { CompletedTimestamp = DateTime.UtcNow.Ticks });
        }
        return canIncrement;
    }


    public bool IsAllowedToEarnTicketsToday()
    {
        return IsDailyQuestEnabled && amountOfTicketsGatheredToday < DataSheet.Settings.GetInt("max_amount_of_clues_per_day");
    }

    public bool HasUnclaimedQuests()
    {
        if (!IsDailyQuestEnabled)
            return false;

        for (int i = 0; i < quests.Count; i++)
        {
            // Completed here means a timestamp was set by RegisterQuestCompleted.
            if (quests[i].IsCompleted)
                return true;
        }

        return false;
    }

    public bool HasEnoughTickets()
    {
        return IsDailyQuestEnabled && HasEnoughClues();
    }

    protected override bool HasEnoughClues()
    {
        // Same as Tickets.Count >= the required amount: with 5 required, 5 tickets are enough and
        // 4 are not.
        return IsDailyQuestEnabled && !(this.Tickets.Count < DataSheet.Settings.GetInt("amount_of_clues_required_for_grand_prize"));
    }
}
