/*
 * Drives the daily quest screen: a row of quest panels, a strip of day tickets and a grand prize
 * chest, all filled from the quest manager each time the view appears. ViewWillAppear copies the
 * view's sprites into each panel and ticket item. RefreshItems then sets their static state from
 * the quests' previous progress values. ViewDidAppear plays the catch-up animations in order,
 * quest bars first and ticket reveals second, and also starts the new-quest and chest wiggle
 * effects. A shared flag makes bar, text and ticket animations wait while a new-quest effect runs,
 * and click handlers claim or replace quests by slot index, claim the grand prize, or navigate on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionMethods;
using TSGUI;

public class DailyQuestViewController : TSViewController
{
    #region QuestPanel
    /// <summary>
    /// Holds the widgets of one quest slot, and its position in questPanels is the quest SlotIndex
    /// it displays. Every setter skips widgets left unassigned, so a panel may leave out optional
    /// parts. The four background sprites are hidden from the inspector and copied in at runtime by
    /// SetSpriteValues.
    /// </summary>
    [Serializable]
    public class QuestPanel
    {
        public GameObject questPanelParentObj;

        public GameObject questProgressionParentObj;

        public Text title;
        public Text description;
        public Text reward;
        public Text progressText;
        public Text comebackTomorrowText;

        public Image rewardImage;

        public Image progressbar;

        public Image mainBackground;
        public Image rewardBackground;

        public TSEffectsGroup inEffect;
        public TSEffectsGroup replaceEffect;

        public Button claimButton;
        public Button replaceButton;

        [HideInInspector]
        public Sprite purpleMainBackground;
        [HideInInspector]
        public Sprite purpleRewardBackground;
        [HideInInspector]
        public Sprite orangeMainBackground;
        [HideInInspector]
        public Sprite orangeRewardBackground;

        public void UpdateSpriteImages(Sprite purpleMainBackground, Sprite purpleRewardBackground, Sprite orangeMainBackground, Sprite orangeRewardBackground)
        {
            this.purpleMainBackground = purpleMainBackground;
            this.purpleRewardBackground = purpleRewardBackground;
            this.orangeMainBackground = orangeMainBackground;
            this.orangeRewardBackground = orangeRewardBackground;
        }

        /// <summary>
        /// Rewinds the appear effect so StartAvailableEffect can later play it from its start for a
        /// new quest.
        /// </summary>
        public void ResetAvailableEffect()
        {
            if (inEffect != null)
            {
                inEffect.ResetTweensManual();
            }
        }

        public void SetProgressionParentObjectActive(bool enabled)
        {
            if (questProgressionParentObj != null)
            {
                questProgressionParentObj.SetActive(enabled);
            }
        }

        public void StartAvailableEffect()
        {
            if (inEffect != null)
            {
                inEffect.Play(true);
            }
        }

        public void StartReplaceEffect(bool forward)
        {
            if (replaceEffect != null)
            {
                replaceEffect.Play(forward);
            }
        }

        /// <summary>
        /// A slot with no quest hides the whole panel and shows the come-back-tomorrow text
        /// instead; an available quest does the reverse.
        /// </summary>
        public void UpdateAvailability(bool isAvailable)
        {
            if (questPanelParentObj != null)
            {
                questPanelParentObj.SetActive(isAvailable);
            }

            if (comebackTomorrowText != null)
            {
                comebackTomorrowText.gameObject.SetActive(!isAvailable);
            }
        }

        /// <summary>
        /// A null argument keeps the current text, so callers can update only some of the three
        /// labels.
        /// </summary>
        public void UpdateTexts(string title, string description, string reward)
        {
            if (title != null)
            {
                this.title.text = title;
            }

            if (description != null)
            {
                this.description.text = description;
            }

            if (reward != null)
            {
                this.reward.text = reward;
            }
        }

        /// <summary>
        /// Claimable panels take the orange backgrounds and the others the purple ones. The replace
        /// button shows only when the quest isn't claimable and replacing is allowed: isClaimable
        /// false with isReplaceable true shows it, while isClaimable true hides it whatever
        /// isReplaceable is.
        /// </summary>
        public void UpdateButtonsAndClaimability(bool isClaimable, bool isReplaceable)
        {
            if (mainBackground != null)
            {
                mainBackground.sprite = isClaimable ? orangeMainBackground : purpleMainBackground;
            }

            if (rewardBackground != null)
            {
                rewardBackground.sprite = isClaimable ? orangeRewardBackground : purpleRewardBackground;
            }

            if (comebackTomorrowText != null)
            {
                comebackTomorrowText.gameObject.SetActive(isClaimable);
            }

            if (claimButton != null)
            {
                claimButton.gameObject.SetActive(isClaimable);
            }

            if (replaceButton != null)
            {
                replaceButton.gameObject.SetActive(isClaimable ? false : isReplaceable);
            }
        }

        /// <summary>
        /// The bar takes a fill fraction, while the text shows the rounded value over the target;
        /// for example, progressValue 2.6 with targetAmount 5 gives "3/5".
        /// </summary>
        public void UpdateProgressbarAndText(float progressPercentage, float progressValue, int targetAmount)
        {
            if (progressbar != null)
            {
                progressbar.fillAmount = progressPercentage;
            }

            if (progressText != null)
            {
                progressText.text = Mathf.RoundToInt(progressValue) + "/" + targetAmount;
            }
        }

        public void UpdateProgressbar(float fillAmount)
        {
            if (progressbar != null)
            {
                progressbar.fillAmount = fillAmount;
            }
        }

        public void UpdateProgressText(float progressValue, int targetAmount)
        {
            if (progressText != null)
            {
                progressText.text = Mathf.RoundToInt(progressValue) + "/" + targetAmount;
            }
        }

        public void UpdateRewardImage(Sprite newRewardImage)
        {
            if (rewardImage != null)
            {
                rewardImage.sprite = newRewardImage;
            }
        }
    }
    #endregion

    #region TicketItem
    /// <summary>
    /// Holds the widgets of one day ticket, and its index in ticketItems matches the same index in
    /// the quest manager's ticket list. As with QuestPanel, the sprites are filled in at runtime
    /// and unassigned widgets are skipped.
    /// </summary>
    [Serializable]
    public class TicketItem
    {
        public TSEffectsGroup ticketEffect;
        public TSEffectsGroup earnedEffect;

        public TSEffectsGroupCollection statusEffects;

        public Image ticketImage;
        public Image currentDayImage;
        public Image statusImage;

        public Text dateText;
        public Text todayText;

        [HideInInspector]
        public Sprite ticketSprite;
        [HideInInspector]
        public Sprite checkSprite;
        [HideInInspector]
        public Sprite thumbsSprite;

        public void UpdateSpriteImages(Sprite ticketSprite, Sprite checkSprite, Sprite thumbsSprite)
        {
            this.ticketSprite = ticketSprite;
            this.checkSprite = checkSprite;
            this.thumbsSprite = thumbsSprite;
        }

        /// <summary>
        /// Plays the ticket effect and then starts the status effects in the same frame, without
        /// waiting between them.
        /// </summary>
        public void StartCompletedEffect()
        {
            if (ticketEffect != null)
            {
                ticketEffect.Play(true);
            }

            StartStatusEffect();
        }

        /// <summary>
        /// Puts the ticket back into its pre-earned state, with the image hidden and the effects
        /// rewound, so StartEarnedEffect can reveal it with the full animation.
        /// </summary>
        public void ResetEarnedEffect()
        {
            if (earnedEffect != null)
            {
                earnedEffect.ResetTweensManual();
            }
            if (statusEffects != null)
            {
                statusEffects.ResetAllEffects();
            }

            if (ticketImage != null)
            {
                ticketImage.gameObject.SetActive(false);
            }
        }

        public void StartStatusEffect()
        {
            if (statusEffects != null)
            {
                statusEffects.PlayAllEffects(true);
            }
        }

        public void StartEarnedEffect()
        {
            if (ticketImage != null)
            {
                ticketImage.gameObject.SetActive(true);
            }

            if (earnedEffect != null)
            {
                earnedEffect.Play(true);
            }
        }

        // ticket image / todaytext / currentdayimage / statusimage / dataText
        public void UpdateValues(bool hasCompletedTicket, bool isToday, DateTime timestamp)
        {
            // The ticket image and status icon show only for completed tickets. The current-day
            // marker shows whenever isToday is set, even on an empty slot, while the today label
            // needs both a completed ticket and isToday.
            if (ticketImage != null)
            {
                ticketImage.gameObject.SetActive(hasCompletedTicket);
            }

            if (todayText != null)
            {
                todayText.gameObject.SetActive(isToday && hasCompletedTicket);
            }

            if (currentDayImage != null)
            {
                currentDayImage.gameObject.SetActive(isToday);
            }

            if (statusImage != null)
            {
                // Today's ticket gets the thumbs icon, and a past ticket gets the check icon and a
                // date label.
                statusImage.sprite = isToday ? thumbsSprite : checkSprite;
                statusImage.gameObject.SetActive(hasCompletedTicket);
            }

            if (dateText != null)
            {
                dateText.gameObject.SetActive(!isToday && hasCompletedTicket);
            }

            // Today's ticket shows no date, so the month lookup is skipped. For a past ticket
            // completed on 5 March, the label becomes the localized March text, a space and 5.
            if (isToday)
            {
                return;
            }

            string monthText = GetMonthLocalizationFromTimestamp(timestamp);
            if (dateText != null)
            {
                dateText.text = monthText + " " + timestamp.Day;
            }
        }

        /// <summary>
        /// Maps months 1 to 12 onto localization keys. DateTime.Month always falls in that range,
        /// so the default branch only logs and returns an empty string.
        /// </summary>
        private string GetMonthLocalizationFromTimestamp(DateTime timestamp)
        {
            switch (timestamp.Month)
            {
                case 1:
                    return TSLocalization.GetTranslation("daily_quest_month_jan");
                case 2:
                    return TSLocalization.GetTranslation("daily_quest_month_feb");
                case 3:
                    return TSLocalization.GetTranslation("daily_quest_month_mar");
                case 4:
                    return TSLocalization.GetTranslation("daily_quest_month_apr");
                case 5:
                    return TSLocalization.GetTranslation("daily_quest_month_may");
                case 6:
                    return TSLocalization.GetTranslation("daily_quest_month_jun");
                case 7:
                    return TSLocalization.GetTranslation("daily_quest_month_jul");
                case 8:
                    return TSLocalization.GetTranslation("daily_quest_month_aug");
                case 9:
                    return TSLocalization.GetTranslation("daily_quest_month_sep");
                case 10:
                    return TSLocalization.GetTranslation("daily_quest_month_oct");
                case 11:
                    return TSLocalization.GetTranslation("daily_quest_month_nov");
                case 12:
                    return TSLocalization.GetTranslation("daily_quest_month_dec");
                default:
                    Debug.LogError("We have no other months :'(");
                    return string.Empty;
            }
        }
    }
    #endregion

    #region Inspector fields
    // Sprites
    [Header("Sprites")]
    [SerializeField]
    private Sprite ticketSprite;
    [SerializeField]
    private Sprite noTicketSprite;
    [SerializeField]
    private Sprite checkSprite;
    [SerializeField]
    private Sprite thumbsSprite;

    // Sprites background
    [Header("Background sprites")]
    [SerializeField]
    private Sprite purpleMainBackground;
    [SerializeField]
    private Sprite purpleRewardBackground;
    [SerializeField]
    private Sprite orangeMainBackground;
    [SerializeField]
    private Sprite orangeRewardBackground;

    // Sprites Item
    [Header("Reward sprites")]
    [SerializeField]
    private Sprite goldRewardSprite;
    [SerializeField]
    private Sprite diamondRewardSprite;
    [SerializeField]
    private Sprite xpRewardSprite;

    // Sprites Chest
    [Header("Chest sprites")]
    [SerializeField]
    private Sprite bronzeChestSprite;
    [SerializeField]
    private Sprite silverChestSprite;
    [SerializeField]
    private Sprite goldChestSprite;
    [SerializeField]
    private Sprite platinumChestSprite;

    // Images
    [Header("Images")]
    [SerializeField]
    private Image chestImage;

    // Misc
    [Header("Misc")]
    [SerializeField]
    private GameObject mainMenuButtonParentObj;
    [SerializeField]
    private Button grandprizeButton;
    /// <summary>
    /// Shapes the catch-up fill over normalized time 0 to 1. Its value scales the gap from previous
    /// to current progress, so a curve value above 1 pushes the bar past the target and ends the
    /// animation early.
    /// </summary>
    [SerializeField]
    private AnimationCurve progressbarCurve;
    /// <summary>
    /// Wiggle played on the chest; when it is unassigned, ViewDidAppear starts no wiggle loop.
    /// </summary>
    [SerializeField]
    private TSEffectsGroup grandPrizeEffect;

    // External
    [Header("External")]
    [SerializeField]
    private ResultsSpecialOfferViewController specialofferViewController;

    // List
    [Header("Collections")]
    [SerializeField]
    private List<TicketItem> ticketItems = new List<TicketItem>();
    [SerializeField]
    private List<QuestPanel> questPanels = new List<QuestPanel>();

    #endregion

    #region Variables / Proprties
    private URQuestManager QuestManager
    {
        get
        {
            return GameController.QuestManager;
        }
    }

    private RewardManager RewardManager
    {
        get
        {
            return RewardManager.Instance;
        }
    }

    private GameController GameController
    {
        get
        {
            return GameController.Instance;
        }
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    /// <summary>
    /// Set for half a second while a new-quest effect plays. ProgressbarAnimation,
    /// ProgressbarTextAnimation and TicketEffects check it each frame and wait while it is set.
    /// </summary>
    private bool isPlayingNewQuestsAnimation = false;

    private Action externalBackButtonAction;

    /// <summary>
    /// When set, Back moves on like the Next button instead of returning, and ScreenName reports
    /// the results label.
    /// </summary>
    public bool SwitchSceneToMainMenu
    {
        get;
        set;
    }

    /// <summary>
    /// Screen label passed along with each reward granted from this view.
    /// </summary>
    private string ScreenName
    {
        get
        {
            return SwitchSceneToMainMenu ? "Daily Quest Results" : "Daily Quest Main Menu";
        }
    }
    #endregion

    #region view lifecycle
    /// <summary>
    /// Fills the panels, tickets and chest before the view shows, and hands the stats bar's back
    /// button to this view's Back.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // The delegate is created once, so ViewWillDisappear can recognise it as this view's.
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = Back;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        // Sprites must be copied before RefreshItems, because ticket status icons and panel
        // backgrounds read them during the refresh.
        SetSpriteValues();
        RefreshItems(true);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        UREvents.SetCurrentScreen("Daily Quest Overview");

        // PlayStartEffects animates the bars and then the tickets. UpdateQuestpanelEffects starts
        // the new-quest effects right after it, and while their flag is set the waiting animations
        // pause.
        StartCoroutine(PlayStartEffects());
        UpdateQuestpanelEffects();

        // Repeat grandprize wiggle as long we can claim
        if (grandPrizeEffect != null)
        {
            if (QuestManager.HasEnoughTickets())
            {
                StartCoroutine(ChestWiggleEffect());
            }
        }

        QuestManager.HasSeenQuestsForToday = true;
    }

    /// <summary>
    /// Runs the two catch-up phases in order, so every quest bar finishes before any ticket reveal
    /// begins.
    /// </summary>
    private IEnumerator PlayStartEffects()
    {
        yield return StartCoroutine(StartQuestPanelEffects());
        yield return StartCoroutine(TicketEffects());
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);

        // Reset the back-action if we switched away
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
    }
    #endregion

    #region animations
    /// <summary>
    /// Loops for as long as the ticket count allows the grand prize, for example until it is
    /// claimed. Each cycle plays 0.9 s of wiggle, then rewinds the tweens and sets the chest
    /// upright again so the next cycle starts level, then pauses for 2 s.
    /// </summary>
    private IEnumerator ChestWiggleEffect()
    {
        while (QuestManager.HasEnoughTickets())
        {
            grandPrizeEffect.Play(true);

            yield return CoroutineUtil.WaitForSecondsRealtime(0.9f);

            grandPrizeEffect.ResetTweensManual();
            chestImage.transform.localRotation = Quaternion.identity;

            yield return CoroutineUtil.WaitForSecondsRealtime(2f);
        }
    }
    #endregion

    #region updating values
    /// <summary>
    /// Copies the view's inspector sprites into every non-null ticket item and quest panel, since
    /// their own sprite fields are hidden from the inspector.
    /// </summary>
    private void SetSpriteValues()
    {
        for (int i = 0; i < ticketItems.Count; i++)
        {
            TicketItem ticketItem = ticketItems[i];
            if (ticketItem == null)
            {
                continue;
            }

            ticketItem.UpdateSpriteImages(ticketSprite, checkSprite, thumbsSprite);
        }

        for (int i = 0; i < questPanels.Count; i++)
        {
            QuestPanel questPanel = questPanels[i];
            if (questPanel == null)
            {
                continue;
            }

            questPanel.UpdateSpriteImages(purpleMainBackground, purpleRewardBackground, orangeMainBackground, orangeRewardBackground);
        }
    }

    /// <summary>
    /// Picks the chest sprite from the current grand prize's chest type string, and an unrecognized
    /// type leaves the chest with no sprite. The grand prize button shows only while enough tickets
    /// are held.
    /// </summary>
    private void UpdateGrandPrizeValues()
    {
        if (chestImage == null)
        {
            return;
        }

        DataDailyQuestGrandPrize dataGrandPrize = QuestManager.GetCurrentGrandPrize();
        DailyQuestGrandPrizeChestType chestType = DataSheet.DailyQuestGrandPrize.GetGrandPrizeChestTypeFromString(dataGrandPrize.chestType);

        switch (chestType)
        {
            case DailyQuestGrandPrizeChestType.BRONZE:
                chestImage.sprite = bronzeChestSprite;
                break;
            case DailyQuestGrandPrizeChestType.SILVER:
                chestImage.sprite = silverChestSprite;
                break;
            case DailyQuestGrandPrizeChestType.GOLD:
                chestImage.sprite = goldChestSprite;
                break;
            case DailyQuestGrandPrizeChestType.PLATINUM:
                chestImage.sprite = platinumChestSprite;
                break;
            default:
                chestImage.sprite = null;
                break;
        }

        if (grandprizeButton != null)
        {
            grandprizeButton.gameObject.SetActive(QuestManager.HasEnoughTickets());
        }
    }

    /// <summary>
    /// Sets each panel from the quest whose SlotIndex equals the panel's index. It uses the
    /// previous progress values so the catch-up animation can start from where the player last saw
    /// the quest.
    /// </summary>
    private void UpdateQuestItems()
    {
        List<URQuest> availableQuests = QuestManager.GetAllQuests();

        for (int i = 0; i < questPanels.Count; i++)
        {
            QuestPanel panel = questPanels[i];
            if (panel == null)
            {
                continue;
            }

            URQuest quest = availableQuests.Find(q => q.SlotIndex == i);
            bool available = quest != null;

            panel.UpdateAvailability(available);

            if (!available)
            {
                continue;
            }

            panel.UpdateTexts(quest.GetTitle(), quest.GetDescription(), quest.RewardQuantity.ToString());
            // A quest that still owes its catch-up animation isn't shown as claimable yet;
            // StartQuestPanelEffects switches its buttons once that animation ends.
            bool claimable = quest.IsCompleted && !quest.NeedsToDoPreviousVisuals;

            // Quests completed on the spot have no progress to show, so their bar and counter are
            // hidden and not updated.
            panel.SetProgressionParentObjectActive(!quest.IsCompletedOnInstant);
            panel.UpdateButtonsAndClaimability(claimable, QuestManager.CanReplaceQuest());
            if (!quest.IsCompletedOnInstant)
            {
                panel.UpdateProgressbarAndText(quest.PreviousVisualProgress, quest.PreviousProgressValue, quest.Quantity);
            }

            // New quests get their appear effect rewound here, so UpdateQuestpanelEffects can play
            // it after the view appears.
            if (quest.IsNewQuest)
            {
                panel.ResetAvailableEffect();
            }

            Sprite rewardSprinte;
            // Gold is also the fallback sprite for any reward type not listed.
            switch (quest.RewardType)
            {
                case QuestRewardType.DIAMONDS:
                    rewardSprinte = diamondRewardSprite;
                    break;
                case QuestRewardType.XP:
                    rewardSprinte = xpRewardSprite;
                    break;
                case QuestRewardType.GOLD:
                default:
                    rewardSprinte = goldRewardSprite;
                    break;
            }
            panel.UpdateRewardImage(rewardSprinte);
        }
    }

    /// <summary>
    /// For each slot whose quest needs catch-up visuals, runs the bar and text animations side by
    /// side over one second. It waits for both before moving to the next slot, so panels animate
    /// one after another. Afterwards the buttons take the quest's completed state and
    /// UpdatePreviousVisualProgress is called on the quest.
    /// </summary>
    private IEnumerator StartQuestPanelEffects()
    {
        int duration = 1;

        List<URQuest> questList = QuestManager.GetAllQuests();
        for (int i = 0; i < questPanels.Count; i++)
        {
            var panel = questPanels[i];
            if (panel == null)
            {
                continue;
            }

            var quest = questList.Find(q => q.SlotIndex == i);
            if (quest != null && quest.NeedsToDoPreviousVisuals)
            {
                if (!quest.IsCompletedOnInstant)
                {
                    Coroutine progressbarRoutine = StartCoroutine(ProgressbarAnimation(panel, quest, duration));
                    Coroutine progressbarTextRoutine = StartCoroutine(ProgressbarTextAnimation(panel, quest, duration));

                    yield return progressbarRoutine;
                    yield return progressbarTextRoutine;
                }

                panel.UpdateButtonsAndClaimability(quest.IsCompleted, QuestManager.CanReplaceQuest());
                quest.UpdatePreviousVisualProgress();
            }
        }
    }

    /// <summary>
    /// Eases the bar from the previous to the current progress along progressbarCurve, using
    /// unscaled time. With start 0.2, target 0.6 and a curve value of 0.5, the fill is 0.2 + 0.4 ×
    /// 0.5 = 0.4. If the curve carries the fill past the target the loop stops, and the final line
    /// always lands the bar exactly on the target.
    /// </summary>
    private IEnumerator ProgressbarAnimation(QuestPanel panel, URQuest quest, float duration)
    {
        float startProgress = quest.PreviousVisualProgress;
        float targetProgress = quest.Progress;

        while (isPlayingNewQuestsAnimation)
        {
            yield return null;
        }

        float curTime = 0f;
        while (curTime < duration)
        {
            curTime += Time.unscaledDeltaTime;
            float animProgress = curTime / duration;

            float eval = progressbarCurve.Evaluate(animProgress);
            float diff = targetProgress - startProgress;

            float newProgress = (startProgress + diff * eval);
            panel.UpdateProgressbar(newProgress);

            if (newProgress > targetProgress)
            {
                break;
            }

            yield return null;
        }

        panel.UpdateProgressbar(targetProgress);
    }

    /// <summary>
    /// Counts the text up linearly in real time: each frame adds its share of the duration times
    /// the total gain, capped at the target. For 3 to 7 over 1 s with 0.25 s frames, each frame
    /// adds 1. The last line sets the exact target, covering frame-time drift and the frame on
    /// which the loop ends.
    /// </summary>
    private IEnumerator ProgressbarTextAnimation(QuestPanel panel, URQuest quest, float animDuration)
    {
        float startProgressValue = quest.PreviousProgressValue;
        float targetProgressValue = quest.ProgressValue;
        int maxAmount = quest.Quantity;

        float currentVal = startProgressValue;
        float scoreToAdd = targetProgressValue - startProgressValue;

        while (isPlayingNewQuestsAnimation)
        {
            yield return null;
        }

        // increase actual score until duration is reached
        float startTime = Time.unscaledTime;

        while (startTime + animDuration > Time.unscaledTime)
        {
            float part = Time.unscaledDeltaTime / animDuration;
            currentVal += part * scoreToAdd;
            if (currentVal > targetProgressValue)
            {
                currentVal = targetProgressValue;
            }
            panel.UpdateProgressText(currentVal, maxAmount);

            yield return null;
        }

        currentVal = targetProgressValue;
        panel.UpdateProgressText(currentVal, maxAmount);
    }

    /// <summary>
    /// Sets each ticket slot from the ticket at the same index, and slots beyond the ticket count
    /// are shown empty.
    /// </summary>
    private void UpdateTicketItems()
    {
        bool playedStatusEffect = false;
        for (int i = 0; i < ticketItems.Count; i++)
        {
            TicketItem ticketItem = ticketItems[i];
            if (ticketItem == null)
            {
                continue;
            }

            bool hasCompletedTicket = QuestManager.Tickets.IsInRange(i);
            bool isToday = false;
            DateTime timestamp = default(DateTime);

            if (hasCompletedTicket)
            {
                // CompletedTimestamp is read as DateTime ticks.
                timestamp = new DateTime(QuestManager.Tickets[i].CompletedTimestamp);
            }

            // Only the first slot that is empty or holds a ticket completed today in UTC is marked
            // as today, and later slots never are. For example, with two tickets from earlier
            // days, slots 0 and 1 show as past tickets and slot 2, the first empty one, gets the
            // today marker.
            if (!playedStatusEffect)
            {
                isToday = timestamp == default(DateTime) || timestamp.Date == DateTime.UtcNow.Date;
                playedStatusEffect = isToday;
            }

            ticketItem.UpdateValues(hasCompletedTicket, isToday, timestamp);

            if (hasCompletedTicket)
            {
                URTicket ticket = QuestManager.Tickets[i];
                bool needsToShowReceivedEffect = !ticket.HasShownReceivedEffect;
                // Tickets whose reveal hasn't been shown yet are hidden and rewound, so
                // TicketEffects can reveal them after the view appears.
                if (needsToShowReceivedEffect)
                {
                    ticketItem.ResetEarnedEffect();
                }
            }
        }
    }

    #region ticket effects
    /// <summary>
    /// Reveals each unshown ticket in slot order, starting its status effect 0.2 s after its earned
    /// effect. It then sets HasShownReceivedEffect, so a later refresh leaves the ticket visible
    /// and this loop skips it.
    /// </summary>
    private IEnumerator TicketEffects()
    {
        for (int i = 0; i < ticketItems.Count; i++)
        {
            TicketItem ticketItem = ticketItems[i];
            if (ticketItem == null)
            {
                continue;
            }

            if (QuestManager.Tickets.IsInRange(i))
            {
                URTicket ticket = QuestManager.Tickets[i];
                bool needsToShowReceivedEffect = !ticket.HasShownReceivedEffect;
                if (needsToShowReceivedEffect)
                {
                    while (isPlayingNewQuestsAnimation)
                    {
                        yield return null;
                    }

                    ticketItem.StartEarnedEffect();
                    yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

                    ticketItem.StartStatusEffect();

                    ticket.HasShownReceivedEffect = true;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Starts the appear effect for each new quest and clears its new flag, so the effect plays
    /// only on the first showing.
    /// </summary>
    private void UpdateQuestpanelEffects()
    {
        List<URQuest> availableQuests = QuestManager.GetAllQuests();

        for (int i = 0; i < questPanels.Count; i++)
        {
            QuestPanel panel = questPanels[i];
            if (panel == null)
            {
                continue;
            }

            URQuest quest = availableQuests.Find(q => q.SlotIndex == i);
            bool available = quest != null;

            if (available && quest.IsNewQuest)
            {
                StartCoroutine(QuestIsAvailableAnimation(panel));
                quest.ResetIsNewQuest();
            }
        }
    }

    /// <summary>
    /// Sets the shared flag, plays the effect and clears the flag again after 0.5 s, so every
    /// waiting animation resumes at that point.
    /// </summary>
    private IEnumerator QuestIsAvailableAnimation(QuestPanel panel)
    {
        isPlayingNewQuestsAnimation = true;
        panel.StartAvailableEffect();

        yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);

        isPlayingNewQuestsAnimation = false;
    }
    #endregion

    #region public interfaces
    #region updating quest items
    /// <summary>
    /// In the results variant, Back moves on like the Next button instead of returning to the
    /// previous view.
    /// </summary>
    public override void Back()
    {
        if (SwitchSceneToMainMenu)
        {
            OnClickedNextButton();
        }
        else
        {
            base.Back();
        }
    }

    /// <summary>
    /// Rebuilds the static state in this order: chest, then tickets, then quest panels.
    /// </summary>
    public void RefreshItems(bool needsToPlayEffects = false)
    {
        UpdateGrandPrizeValues();

        UpdateTicketItems();
        UpdateQuestItems();
    }

    /// <summary>
    /// Plays the replace effect forward and then, 0.2 s later, in reverse.
    /// </summary>
    private IEnumerator StartReplaceEffectForQuestPanel(QuestPanel panel)
    {
        panel.StartReplaceEffect(true);

        yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

        panel.StartReplaceEffect(false);
    }
    #endregion

    #region onclick events
    /// <summary>
    /// The index is a slot index, not a list position, and an empty slot does nothing. The reward
    /// is granted and the claim tracked only when the quest manager accepts the claim.
    /// </summary>
    public void OnClickedClaimQuestReward(int index)
    {
        List<URQuest> availableQuests = QuestManager.GetAllQuests();
        URQuest quest = availableQuests.Find(q => q.SlotIndex == index);
        if (quest == null)
        {
            return;
        }

        if (QuestManager.TryClaimQuestReward(quest.Identifier))
        {
            // Track event
            UREvents.TrackClaimedDailyQuest(quest.Identifier);

            RewardManager.Reward(RewardSource.DailyQuest,
                new DataReward(quest),
                ScreenName);
        }
    }

    /// <summary>
    /// When replacing isn't allowed, a refresh hides the replace buttons instead of opening the
    /// popup.
    /// </summary>
    public void OnClickedReplaceQuest(int index)
    {
        if (!QuestManager.CanReplaceQuest())
        {
            RefreshItems(false);
            return;
        }

        List<URQuest> quests = QuestManager.GetAllQuests();
        URQuest quest = quests.Find(q => q.SlotIndex == index);
        if (quest == null)
        {
            return;
        }

        // The replacement happens in the callback handed to the popup. The panel plays the replace
        // effect and the panels are rebuilt whether or not the manager succeeded, and only a
        // success is tracked.
        PopupUtil.Show("PopupReplaceQuest", () =>
        {
            string questIdentifier = quest.Identifier;
            bool successReplace = QuestManager.TryReplaceQuest(questIdentifier);

            quest = quests.Find(q => q.SlotIndex == index);
            quest.ResetIsNewQuest();

            if (questPanels.IsInRange(quest.SlotIndex))
            {
                StartCoroutine(StartReplaceEffectForQuestPanel(questPanels[quest.SlotIndex]));
            }

            UpdateQuestItems();

            if (successReplace)
            {
                UREvents.TrackReplacedDailyQuest(questIdentifier);
            }
            else
            {
                Debug.LogError("Quest Manager was unable to replace the quest with identifier : " + questIdentifier);
            }
        });
    }

    /// <summary>
    /// The special offer view is pushed only when it is assigned and no tutorial is active or
    /// loaded; otherwise the game returns to the main menu.
    /// </summary>
    public void OnClickedNextButton()
    {
        if (specialofferViewController != null
            && !Tutorial.IsActive
            && !TSSceneManager.HasSceneLoaded("Tutorial"))
        {
            NavigationController.PushViewController(specialofferViewController);
        }
        else
        {
            GameController.NavigateToMainMenuFromGame();
        }
    }

    /// <summary>
    /// The chest type is stored on the reward manager before Reward runs. The refresh afterwards
    /// redraws the chest, tickets and button visibility from the new state.
    /// </summary>
    public void OnClickedGrandPrizeButton()
    {
        if (!QuestManager.HasEnoughTickets())
        {
            return;
        }

        DataDailyQuestGrandPrize chestData = null;
        if (QuestManager.TryClaimGrandPrize(out chestData))
        {
            RewardManager.activeRewardChestType = DataSheet.DailyQuestGrandPrize.GetGrandPrizeChestTypeFromString(chestData.chestType);

            RewardManager.Reward(RewardSource.DailyQuestGrandPrizeChest,
                chestData.rewardData,
                ScreenName);

            RefreshItems(false);
        }
    }
    #endregion
    #endregion
}
