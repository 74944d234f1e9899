/*
 * Drives one daily challenge screen that serves both as the start view before a run and as the
 * results view after it, chosen by SetIsResultsScreen. ViewWillAppear reads the current own and
 * other player from DailyChallengeController and fills names, scores, avatars and rides. On the
 * results view it also decides win, lose or draw and stores that in winState. OnEnable starts a
 * gold-effects coroutine that waits one real-time second before it reads winState. On results,
 * that coroutine flies particles from the jackpot text, credits gold and experience, and then
 * chains into EndResultsFlowRoutine for the closing effects, while the button handlers retry,
 * start or submit the score and navigate on.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using TSGUI;
using UnityEngine.Serialization;
using SelriNex.Unity.Base.Implementations;
using Newtonsoft.Json;

public class IngameDailyChallengeViewController : TSViewController {
    // Banner
    [SerializeField] private RectTransform adMobBannerRT;
    /// <summary>
    /// Parent of the banner area; ShowResultsValues hides it on the results view.
    /// </summary>
    [SerializeField] private GameObject bannerParentObject;
    [SerializeField] private Image adMobBannerBlackOutline;

	[Header("Player")]
	[SerializeField] private Text nameText;
	/// <summary>
	/// FormerlySerializedAs keeps existing scene references from the older field name; the text
	/// shows metres in distance mode and points in score mode.
	/// </summary>
	[SerializeField] [FormerlySerializedAs("distanceText")] private Text scoreText;
	[SerializeField] private GameObject distanceIcon;
    [SerializeField] private GameObject scoreIcon;
	[SerializeField] private Text goldFlyText;
	[SerializeField] private Image avatarImage;
	[SerializeField] private Image rideImage;
    [SerializeField] private GameObject winnerGameObject;
    [SerializeField] private GameObject distanceContainerGameObject;

	[Header("Other Player")]
	[SerializeField] private Text otherNameText;
	[SerializeField] [FormerlySerializedAs("otherTargetDistance")] private Text otherTargetScore;
	[SerializeField] private GameObject otherTargetDistanceIcon;
	[SerializeField] private GameObject otherTargetScoreIcon;
	[SerializeField] [FormerlySerializedAs("otherDistanceText")] private Text otherScoreText;
	[SerializeField] private GameObject otherDistanceIcon;
	[SerializeField] private GameObject otherScoreIcon;
	[SerializeField] private Text otherGoldFlyText;
	[SerializeField] private Image otherAvatarImage;
	[SerializeField] private Image otherRideImage;
	[SerializeField] private GameObject ridecharacterParentGameobject;
	[SerializeField] [FormerlySerializedAs("targetDistanceGameObject")] private GameObject targetScoreGameObject;
    [SerializeField] private GameObject otherWinnerGameObject;
    [SerializeField] [FormerlySerializedAs("otherDistanceContainerGameObject")] private GameObject otherScoreContainerGameObject;

	[Header("General")]
	[SerializeField] private Text totalAnteText;
	[SerializeField] private Text playerGoldAmountText;

	[Header("Effects")]
	[SerializeField] private TSEffectsGroup resultButtonsInEffect;
	[SerializeField] private TSEffectsGroup goldInEffect;
	[SerializeField] private TSEffectsGroup goldOutEffect;
	[SerializeField] private TSEffectsGroup otherGoldInEffect;
	[SerializeField] private TSEffectsGroup otherGoldOutEffect;
    [SerializeField] private ParticleToTargetEmitter particleToTargetEmitterPrefab;

	[Header("Elements")]
	[SerializeField] private GameObject resultGameObject;
	[SerializeField] private GameObject startbuttonGameObject;
	[SerializeField] private GameObject retryForFreeButton;
	[SerializeField] private GameObject retryAdButtonGameObject;
    [SerializeField] private GameObject drawLabelGameObject;
    [SerializeField] private GameObject jackpotBannerGameObject;

	[Header("Sprites")]
	[SerializeField] private Sprite noFbAvatarSprite;
	[SerializeField] private Sprite targetAvatarSprite;

	[Header("External items")]
    [SerializeField] private DailyQuestViewController dailyquestViewController;
    [SerializeField] private ResultsSpecialOfferViewController specialofferViewController = null;

    [Header("Satellite Game Specific")]
    [SerializeField] private TSEffectsGroup appearProgressBar;
    /// <summary>
    /// Real-time seconds that EndResultsFlowRoutine waits after the gold effects, before it hides
    /// the jackpot banner and runs the level-up check.
    /// </summary>
    [SerializeField] private float durationInProgressBar;
    [SerializeField] private Image progressBarFillerMain;
    [SerializeField] private Image progressBarFillerSegment;
    [SerializeField] private Text textLevelNumber;
    [SerializeField] private Text progressBarFillerMainXPText;
    [SerializeField] private AnimationCurve levelUpCurve;

    /// <summary>
    /// Computed in ShowResultsValues; while true, Update keeps the watch-ad retry button hidden.
    /// </summary>
    private bool retryForFree;
	private bool isAdAvailable;
	private bool isResultsScreen;
    /// <summary>
    /// Assigned only in ShowResultsValues; it stays Lose when the game mode is neither
    /// DailyChallenge nor DailyScoreChallenge.
    /// </summary>
    private WinState winState;

	/// <summary>
	/// Captured in ViewWillAppear and submitted by OnNextButtonClick in distance mode, so the
	/// leaderboard gets the value seen when the view appeared.
	/// </summary>
	private float distanceScore;
	private float ownDistance;
	/// <summary>
	/// Starts as the model's target value and is replaced by the opponent's score in
	/// UpdatePlayerInfoBoxes when an opponent exists.
	/// </summary>
	private float otherDistance;

	private float ownScore;
	private float otherScore;

    /// <summary>
    /// These properties resolve the singletons again on every access and cache nothing.
    /// </summary>
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private DailyChallengeController DailyChallengeController { get { return Singleton<DailyChallengeController>.Instance; } }
    private GameController GameController { get { return Singleton<GameController>.Instance; } }
    private ResourceLoader ResourceLoader { get { return Singleton<ResourceLoader>.Instance; } }
    private URQuestManager QuestManager { get { return GameController.QuestManager; } }
    private LevelManager LevelManager { get { return SingleSceneSingleton<LevelManager>.Instance; } }

    /// <summary>
    /// Invoked by OnStartButtonClick before the view is popped.
    /// </summary>
    public System.Action OnClickedStartButtonCallback = null;

    /// <summary>
    /// Call this before the view is enabled and appears, because OnEnable, ViewWillAppear,
    /// ViewDidAppear, Update and Back all branch on the flag.
    /// </summary>
    public void SetIsResultsScreen(bool isResults) {
        this.isResultsScreen = isResults;
    }

	void OnEnable() {
		if (isResultsScreen) {
			if (GameController.ShouldShowRewardAds) {
				// Registers only when reward ads should be shown; the callbacks keep isAdAvailable
				// current for Update.
				DaltavikAds.RegisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
			}

			StartCoroutine(StartResultScreenGoldEffects());
		} else {
			StartCoroutine(StartScreenGoldEffects());
		}
	}
	
    void OnDisable() {
		// Unregisters without a condition, so this also runs when OnEnable never registered.
		DaltavikAds.UnregisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
	}

	public override void ViewWillAppear(bool animated) {
		base.ViewWillAppear(animated);
		this.distanceScore = LevelManager.FurthestDistance;

		DailyChallengeController.UpdateOwnPlayer();

	    if (startbuttonGameObject != null)
        {
            // The start button is shown only on the start view.
            startbuttonGameObject.SetActive(!isResultsScreen);
	    }

	    if (drawLabelGameObject != null)
	    {
	        // Reset on every appearance; ShowResultsValues turns it back on only for a draw.
	        drawLabelGameObject.gameObject.SetActive(false);
	    }

	    if (jackpotBannerGameObject != null)
	    {
	        jackpotBannerGameObject.SetActive(true);
	    }

        if (isResultsScreen) {
			this.ShowResultsValues();
			// ViewWillDisappear hides this banner again.
			DaltavikAds.ShowBanner(DaltavikUnityImplementationBase.BannerPosition.BOTTOM, DaltavikUnityImplementationBase.BannerAdSize.SMART_BANNER);
		} else {
			this.ShowStartValues();
		}
		
	}

	public override void ViewWillDisappear (bool animated){
		DaltavikAds.HideBanner();
		base.ViewWillDisappear(animated);	
	}

	public override void ViewDidAppear(bool animated) {
		base.ViewDidAppear(animated);
		if (isResultsScreen) {
			if (resultButtonsInEffect != null) {
                // The pause waits one real second so the results animation can start first; it is
                // started only when resultButtonsInEffect is assigned.
                StartCoroutine(this.StopTimeScaleAfterDelay());
				resultButtonsInEffect.Play();
			}
			
			UREvents.SetCurrentScreen("Daily Challenge Results");
		} else {
			UREvents.SetCurrentScreen("Daily Challenge Start");
		}
	}

	/// <summary>
	/// Uses a real-time wait, so the delay still runs out when the game's time scale changes.
	/// </summary>
	private IEnumerator StopTimeScaleAfterDelay()
	{
		yield return CoroutineUtil.WaitForSecondsRealtime(1);
		GameController.PauseGame();
	}

	private IEnumerator StartScreenGoldEffects() {
		// The gold balance is truncated to int for display.
		int intitialGoldAmount = (int)PlayerData.Currencies.currencyData.goldAmount;
		playerGoldAmountText.text = intitialGoldAmount.ToString();

		yield return CoroutineUtil.WaitForSecondsRealtime(1f);
        // Counts the ante text up from 0 to the league's winner reward over one second.
        GUIUtil.PlayTextCountAnimation(totalAnteText, 0, (int)DailyChallengeModel.GetRewardWinner(DailyChallengeController.league).goldAmount, 1f, this.ValueToIntString);
	}
	
	/// <summary>
	/// On the results view, counts the jackpot down and moves it to the winner as particles;
	/// rewards are granted inside the particle arrival callbacks.
	/// </summary>
	private IEnumerator StartResultScreenGoldEffects() {
		int intitialGoldAmount = (int)PlayerData.Currencies.currencyData.goldAmount;
		playerGoldAmountText.text = intitialGoldAmount.ToString();

		yield return CoroutineUtil.WaitForSecondsRealtime(1f);
	    int jackpotAmount = (int) DailyChallengeModel.GetRewardWinner(DailyChallengeController.league).goldAmount;
	    // Counts the ante down from the jackpot to 0, as if it leaves toward a player.
	    GUIUtil.PlayTextCountAnimation(totalAnteText, jackpotAmount, 0, 1f, this.ValueToIntString);

	    int bonusXP;
	    // Loser experience is used for both Lose and Draw; only a Win gets the winner amount.
	    if (this.winState == WinState.Win)
	    {
	        bonusXP = DailyChallengeModel.GetExperienceWinner(DailyChallengeController.league);
	    }
        else 
	    {
	        bonusXP = DailyChallengeModel.GetExperienceLoser(DailyChallengeController.league);
        }

        if (this.winState == WinState.Win) {
            // On a win, particles fly to the own gold text. On arrival the text counts up by the
            // full jackpot, for example 500 to 700 with a 200 jackpot, and gold, experience, the
            // wallet event and DCWIN quest progress are applied.
            SingleSceneSingleton<UIParticleMoveToPlayer>.Instance.PlayParticleFromTo(this.particleToTargetEmitterPrefab, this.totalAnteText.transform, playerGoldAmountText.transform, () =>
            {
                int goalGoldAmount = intitialGoldAmount + jackpotAmount;
                playerGoldAmountText.text = goalGoldAmount.ToString();
                GUIUtil.PlayTextCountAnimation(playerGoldAmountText, intitialGoldAmount, goalGoldAmount, 1f, this.ValueToIntString);
                GUIUtil.PlayTextCountAnimation(goldFlyText, 0, jackpotAmount, 1f, this.ValueToIntString);
                // Gold is credited only when the particle callback fires, not when the coroutine
                // starts.
                this.PlayerData.Currencies.AddGold(jackpotAmount, "Daily Challenge Ante", "Game Results", string.Empty, true, true, true);
                this.PlayerData.Experience.AddExperience(bonusXP, false, false);

                DaltavikWalletUtil.SendWalletEvent("Daily Challenge Ante");
                this.QuestManager.AddProgressForType(QuestType.DCWIN);

                StartCoroutine(this.EndResultsFlowRoutine());
            });
		} else if (this.winState == WinState.Lose) {
            // On a loss, particles fly to the opponent's text; no gold is credited, but loser
            // experience is still added.
            SingleSceneSingleton<UIParticleMoveToPlayer>.Instance.PlayParticleFromTo(this.particleToTargetEmitterPrefab, this.totalAnteText.transform, otherGoldFlyText.transform, () =>
            {
                GUIUtil.PlayTextCountAnimation(otherGoldFlyText, 0, jackpotAmount, 1f, this.ValueToIntString);
                this.PlayerData.Experience.AddExperience(bonusXP, false, false);

                StartCoroutine(this.EndResultsFlowRoutine());
            });
		} else { // DRAW
            // A draw splits the jackpot, with each half rounded by Mathf.RoundToInt. With a 150
            // jackpot and 500 gold, the own balance goes from 500 to 575.
            SingleSceneSingleton<UIParticleMoveToPlayer>.Instance.PlayParticleFromTo(this.particleToTargetEmitterPrefab, this.totalAnteText.transform, playerGoldAmountText.transform, () =>
            {
                int goalGoldAmount = intitialGoldAmount + Mathf.RoundToInt(jackpotAmount * 0.5f);
                playerGoldAmountText.text = goalGoldAmount.ToString();
                GUIUtil.PlayTextCountAnimation(playerGoldAmountText, intitialGoldAmount, goalGoldAmount, 1f, this.ValueToIntString);
                GUIUtil.PlayTextCountAnimation(goldFlyText, 0, Mathf.RoundToInt(jackpotAmount * 0.5f), 1f, this.ValueToIntString);
                this.PlayerData.Currencies.AddGold(Mathf.RoundToInt(jackpotAmount * 0.5f), "Daily Challenge Ante", "Game Results", string.Empty, true, true, true);
                this.PlayerData.Experience.AddExperience(bonusXP, false, false);

                DaltavikWalletUtil.SendWalletEvent("Daily Challenge Ante");

                // EndResultsFlowRoutine starts only from this own-side callback; the opponent-side
                // callback below only animates text.
                StartCoroutine(this.EndResultsFlowRoutine());
            });

            SingleSceneSingleton<UIParticleMoveToPlayer>.Instance.PlayParticleFromTo(this.particleToTargetEmitterPrefab, this.totalAnteText.transform, otherGoldFlyText.transform, () =>
            {
                GUIUtil.PlayTextCountAnimation(otherGoldFlyText, 0, Mathf.RoundToInt(jackpotAmount * 0.5f), 1f, this.ValueToIntString);
            });
        }
	}

    /// <summary>
    /// Plays the in-effect for the winning side, or for both sides on a draw. It waits delayEffect
    /// real seconds before the out-effects when they are assigned, then waits
    /// durationInProgressBar, hides the jackpot banner, checks for a level-up and replays the
    /// result buttons.
    /// </summary>
    private IEnumerator EndResultsFlowRoutine()
    {
        int delayEffect = 1;

        switch (this.winState)
        {
            case WinState.Win:
                goldInEffect.Play();

                if (goldOutEffect != null)
                {
                    yield return CoroutineUtil.WaitForSecondsRealtime(delayEffect);
                    goldOutEffect.Play();
                }
                break;

            case WinState.Lose:
                otherGoldInEffect.Play();

                if (otherGoldOutEffect != null)
                {
                    yield return CoroutineUtil.WaitForSecondsRealtime(delayEffect);
                    otherGoldOutEffect.Play();
                }
                break;

            case WinState.Draw:
                goldInEffect.Play();
                otherGoldInEffect.Play();

                // For a draw, the out-effects play only when both of them are assigned.
                if (goldOutEffect != null && otherGoldOutEffect != null)
                {
                    yield return CoroutineUtil.WaitForSecondsRealtime(delayEffect);
                    goldOutEffect.Play();
                    otherGoldOutEffect.Play();
                }
                break;
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(this.durationInProgressBar);
        this.jackpotBannerGameObject.SetActive(false);
        // The level-up check runs here because the experience was only just added in the particle
        // callbacks.
        PlayerData.Experience.CheckLevelUpManually(true);
        if (resultButtonsInEffect != null) {
            resultButtonsInEffect.Play();
        }
    }

    /// <summary>
    /// Only acts on the start view; it hides the winner markers and score containers and fills the
    /// shared player info.
    /// </summary>
    private void ShowStartValues()
    {
		if (isResultsScreen) {
			return;
		}
		
	    winnerGameObject.SetActive(false);
	    otherWinnerGameObject.SetActive(false);
	    distanceContainerGameObject.SetActive(false);
	    otherScoreContainerGameObject.SetActive(false);

        // The ante starts at "0" because StartScreenGoldEffects counts it up from zero.
        totalAnteText.text = "0";

        UpdatePlayerInfoBoxes();
		UpdateAvatarImages();
		UpdateCharacterAndRideImages();

    }

    /// <summary>
    /// Rounds both distances to the nearest integer before comparing them and returns the rounded
    /// values by ref for display. For example, 99.6 against 100.4 gives 100 against 100, which is a
    /// Draw.
    /// </summary>
    public static WinState GetWinstateFromDistances(float ownDistance, float otherDistance, ref int roundedOwnDistance, ref int roundedOtherDistance)
    {
        roundedOwnDistance = Mathf.RoundToInt(ownDistance);
        roundedOtherDistance = Mathf.RoundToInt(otherDistance);

        if (roundedOwnDistance > roundedOtherDistance)
        {
            return WinState.Win;
        }

        if (roundedOwnDistance < roundedOtherDistance)
        {
            return WinState.Lose;
        }
        
        return WinState.Draw;
    }

    /// <summary>
    /// Scores are compared without rounding. A target of 0 or less always counts as a Win, so 0
    /// against 0 is a Win and not a Draw.
    /// </summary>
    public static WinState GetWinstateFromScores(float ownScore, float otherScore)
    {
        // Special case: target socre is 0
        if (otherScore <= 0f)
        {
            return WinState.Win;
        }

        if (ownScore > otherScore)
        {
            return WinState.Win;
        }

        if (ownScore < otherScore)
        {
            return WinState.Lose;
        }

        return WinState.Draw;
    }

    /// <summary>
    /// Only acts on the results view. It fills the player info, works out the win state from the
    /// mode, marks the winner and writes the final scores.
    /// </summary>
    private void ShowResultsValues()
    {
		if (!isResultsScreen) {
			return;
		}

		if (resultGameObject != null) {
			resultGameObject.SetActive(isResultsScreen);
		}

		this.bannerParentObject.SetActive(false);

	    DailyChallengePlayer otherPlayer = DailyChallengeController.CurrentOtherPlayer;
	    DailyChallengePlayer ownPlayer = DailyChallengeController.CurrentOwnPlayer;

	    targetScoreGameObject.SetActive(false);
	    winnerGameObject.SetActive(false);
	    otherWinnerGameObject.SetActive(false);
	    distanceContainerGameObject.SetActive(true);
	    otherScoreContainerGameObject.SetActive(true);

	    // Must run before the win state is computed, because it sets ownDistance, otherDistance,
	    // ownScore and otherScore.
	    this.UpdatePlayerInfoBoxes();
		UpdateAvatarImages();
		UpdateCharacterAndRideImages();
		
		if (retryForFreeButton != null) {
			// A retry is free while the configured number of free restarts exceeds the retries
			// already used, for example 1 against 0, or whenever the daily challenge free-retry
			// setting is on.
			retryForFree = (DataSheet.Settings.GetInt("free_full_restarts_per_race") > LevelManager.RetriesFromStart) ||
                            DataSheet.Settings.GetBool("dailychallenge_retry_for_free");
			retryForFreeButton.SetActive(retryForFree);
		}

	    string goldWinAmount = DailyChallengeModel.GetRewardWinner(DailyChallengeController.league).goldAmount.ToString();
        int distanceInt = 0;
        int otherDistanceInt = 0;

        // Lose is the fallback for any game mode other than the two daily modes.
        this.winState = WinState.Lose;
        if (GameController.GameMode == GameMode.DailyChallenge) {
            this.winState = GetWinstateFromDistances(this.ownDistance, this.otherDistance, ref distanceInt, ref otherDistanceInt);
        }
        else if (GameController.GameMode == GameMode.DailyScoreChallenge) {
            this.winState = GetWinstateFromScores(this.ownScore, this.otherScore);
        }

	    switch (this.winState)
		{
            case WinState.Win:
                winnerGameObject.SetActive(true);
				// The winner's fly text is preset to the reward here; the gold coroutine later
				// counts it up again from 0.
				goldFlyText.text = goldWinAmount;
				break;

            case WinState.Lose:
                otherWinnerGameObject.SetActive(true);
				otherGoldFlyText.text = goldWinAmount;
				break;

            case WinState.Draw:
                if (drawLabelGameObject != null)
                {
                    drawLabelGameObject.gameObject.SetActive(true);
                }
				break;
		}

        // The result is tracked once each time the results values are shown.
        UREvents.TrackDCFinishResults(this.winState);
		
		// Any mode other than the score challenge is treated as a distance challenge.
		bool isDistanceChallenge = GameController.GameMode != GameMode.DailyScoreChallenge;

		distanceIcon.SetActive(isDistanceChallenge);
		otherDistanceIcon.SetActive(isDistanceChallenge);
		otherTargetDistanceIcon.SetActive(isDistanceChallenge);

        if (scoreIcon != null) {
            scoreIcon.SetActive(!isDistanceChallenge);
        }

        if (otherScoreIcon != null) {
            otherScoreIcon.SetActive(!isDistanceChallenge);
        }

        if (otherTargetScoreIcon != null) {
            otherTargetScoreIcon.SetActive(!isDistanceChallenge);
        }

		if (isDistanceChallenge) {
            // These rounded values come from GetWinstateFromDistances; in score mode they stay 0
            // and are not shown.
            scoreText.text = distanceInt + " m";
            otherScoreText.text = otherDistanceInt + " m";
		}
		else {
			scoreText.text = ownScore.ToString();
			otherScoreText.text = otherScore.ToString();
		}

	}

    /// <summary>
    /// Reads the own distance and score from LevelManager and takes the league target as the
    /// default opponent value, replacing it with the opponent's real score when one exists. It
    /// toggles the distance and score icons by mode and fills the names and gold text. It returns
    /// early without changes when there is no own player.
    /// </summary>
    private void UpdatePlayerInfoBoxes()
    {
        DailyChallengePlayer otherPlayer = DailyChallengeController.CurrentOtherPlayer;
        DailyChallengePlayer ownPlayer = DailyChallengeController.CurrentOwnPlayer;

        if (ownPlayer == null)
        {
            Debug.LogError("No 'own player' object has been assigned in the Daily challenge!");
            return;
        }

        // Update score values
        this.ownDistance = LevelManager.FurthestDistance;
        // The own score adds the delayed score on top of the current trial score.
        this.ownScore = LevelManager.CurrentTrialScore + LevelManager.scoreManager.DelayedTrialScore;
        this.otherDistance = DailyChallengeModel.GetTargetValue(DailyChallengeController.league);
        // Both modes start from the same target value from the model.
        this.otherScore = this.otherDistance;

        bool isDistanceChallenge = GameController.GameMode != GameMode.DailyScoreChallenge;

        this.distanceIcon.SetActive(isDistanceChallenge);
        this.otherDistanceIcon.SetActive(isDistanceChallenge);
        this.otherTargetDistanceIcon.SetActive(isDistanceChallenge);

        if (this.scoreIcon != null)
        {
            this.scoreIcon.SetActive(!isDistanceChallenge);
        }

        if (this.otherScoreIcon != null)
        {
            this.otherScoreIcon.SetActive(!isDistanceChallenge);
        }

        if (this.otherTargetScoreIcon != null)
        {
            this.otherTargetScoreIcon.SetActive(!isDistanceChallenge);
        }

        // With no opponent, the target value is shown together with a localized target label.
        if (otherPlayer == null)
        {// No player data available --> display target score
			if(GameController.GameMode == GameMode.DailyChallenge) {
                otherTargetScore.text = otherDistance + " m";
			}
			else if(GameController.GameMode == GameMode.DailyScoreChallenge) {
                if (this.otherScore > 0)
                {
                    otherTargetScore.text = this.otherScore.ToString();
                }
				else {
                    otherTargetScore.text = DailyChallengeModel.GetTargetValue(this.DailyChallengeController.league).ToString();
				}
			}

            string name = TSLocalization.GetTranslation("daily_opponent_target_txt");
            Debug.Log("old-------------->" + name );
            // Every occurrence of "Guest" is replaced with a fixed substitute string; the same
            // rule is applied to the opponent's and the own name below.
            if (name.Contains("Guest"))
            {
                Debug.Log("old");
                string replaceName = name.Replace("Guest", "玩家");
                this.otherNameText.text = replaceName;
            }
            else
            {
                this.otherNameText.text = name;
            }

            this.targetScoreGameObject.SetActive(true);
            this.otherScoreContainerGameObject.SetActive(false);
        }
        else
        {
            // Player data ok --> display other player info
            if (GameController.GameMode == GameMode.DailyChallenge)
            {
                // The opponent's score is truncated with an int cast here, while the results view
                // rounds the own distance through GetWinstateFromDistances.
                this.otherDistance = otherPlayer.Score;
                this.otherScoreText.text = ((int)this.otherDistance) + " m";
            }
            if (GameController.GameMode == GameMode.DailyScoreChallenge)
            {
                this.otherScore = otherPlayer.Score;

                this.otherScoreText.text = ((int)this.otherScore).ToString();
            }
            if (otherPlayer.PlayerName.Contains("Guest"))
            {
                    
                string replaceName = otherPlayer.PlayerName.Replace("Guest", "玩家");
                this.otherNameText.text = replaceName;
            }
            else
            {
                this.otherNameText.text = otherPlayer.PlayerName;
            }

            this.targetScoreGameObject.SetActive(false);
            this.otherScoreContainerGameObject.SetActive(true);
        }

        if (ownPlayer.PlayerName.Contains("Guest"))
        {
            string replaceName = ownPlayer.PlayerName.Replace("Guest", "玩家");
            this.nameText.text = replaceName;
        }
        else
        {
            this.nameText.text = ownPlayer.PlayerName;
        }

        // Shows the current gold balance before any results credit is added.
        playerGoldAmountText.text = PlayerData.Currencies.currencyData.goldAmount.ToString();
    }

    /// <summary>
    /// Hides each avatar until its small character sprite has loaded asynchronously, then applies
    /// the character's shading material. With no opponent, the other avatar gets
    /// targetAvatarSprite, and the own avatar is left unchanged when its character data is missing.
    /// </summary>
    private void UpdateAvatarImages()
    {
        // Update avatar images
        DailyChallengePlayer otherPlayer = DailyChallengeController.CurrentOtherPlayer;
        DailyChallengePlayer ownPlayer = DailyChallengeController.CurrentOwnPlayer;

        if (avatarImage != null && ownPlayer != null)
        {
            Texture2D avatarTexture = ownPlayer.ProfilePicture;
            DataCharacter charData = DataSheet.Characters.GetCharacterByIdentifier(ownPlayer.CharId);

            if (charData != null)
            {
                string imagePath = charData.GetSmallImagePath();
                avatarImage.gameObject.SetActive(false);

                this.ResourceLoader.LoadSprite(imagePath, (sprite) =>
                {
                    avatarImage.material = charData.shadingType.GetMaterial();
                    avatarImage.gameObject.SetActive(true);
                    avatarImage.sprite = sprite;
                });
            }
        }

        if (otherAvatarImage != null)
        {
            if (otherPlayer == null)
            {
                otherAvatarImage.sprite = targetAvatarSprite;
            }
            else
            {
                DataCharacter charData = DataSheet.Characters.GetCharacterByIdentifier(otherPlayer.CharId);

                if (charData != null)
                {
                    string imagePath = charData.GetSmallImagePath();

                    otherAvatarImage.gameObject.SetActive(false);
                    this.ResourceLoader.LoadSprite(imagePath, (sprite) =>
                    {
                        otherAvatarImage.material = charData.shadingType.GetMaterial();
                        otherAvatarImage.gameObject.SetActive(true);
                        otherAvatarImage.sprite = sprite;
                    });
                }
            }
        }
    }

	/// <summary>
	/// Ride images are hidden when the ride has an icon override; otherwise they are loaded
	/// asynchronously, like the avatars. The shared parent object is shown only if one of the flags
	/// is true.
	/// </summary>
	private void UpdateCharacterAndRideImages()
	{
		DailyChallengePlayer otherPlayer = DailyChallengeController.CurrentOtherPlayer;
		DailyChallengePlayer ownPlayer = DailyChallengeController.CurrentOwnPlayer;
		
		bool showOwnRide = false;
		bool showOtherRide = false;
		
		if (ownPlayer == null) {
			Debug.LogError("No 'other player' or 'own player' object has been assigned in the Daily challenge!");
			return;
		}

        if (rideImage != null)
        {
            DataRide ride = DataSheet.Rides.GetRideByIdentifier(ownPlayer.RideId);
            if (ride != null)
            {
                //HOTFIX FOR REAL-1226
                if (!String.IsNullOrEmpty(ride.characterIconOverride))
                {
                    rideImage.gameObject.SetActive(false);
                }
			else {
                    string imagePath = ride.GetSmallImagePath();
                    rideImage.gameObject.SetActive(false);

                    this.ResourceLoader.LoadSprite(imagePath, (sprite) =>
                    {
                        rideImage.material = ride.shadingType.GetMaterial();
                        rideImage.gameObject.SetActive(true);
                        rideImage.sprite = sprite;
                    });
                }
            }
        }

        if (otherPlayer != null && otherRideImage != null) {
            DataRide ride = DataSheet.Rides.GetRideByIdentifier(otherPlayer.RideId);

            if (ride != null) {
                
				//HOTFIX FOR REAL-1226
                if (!String.IsNullOrEmpty(ride.characterIconOverride))
                {
                    otherRideImage.gameObject.SetActive(false);
                }
			else {
                
				        	
					string imagePath = ride.GetSmallImagePath();
                	otherRideImage.gameObject.SetActive(false);

					this.ResourceLoader.LoadSprite(imagePath, (sprite) =>
					{
						otherRideImage.material = ride.shadingType.GetMaterial();
						otherRideImage.gameObject.SetActive(true);
						otherRideImage.sprite = sprite;

					});
					// Set as soon as the load is requested, before the sprite arrives.
					showOtherRide = true;
				}
			}
		}

		
		ridecharacterParentGameobject.SetActive(showOwnRide || showOtherRide);
	}

	/// <summary>
	/// Polls every frame so the ad retry button follows ad availability, which can change while the
	/// results view is open.
	/// </summary>
	private void Update() {
		if (!isResultsScreen) {
			return;
		}
		
		bool showRetryWithAd = isAdAvailable && !retryForFree;

        if (retryAdButtonGameObject != null)
        {
            retryAdButtonGameObject.SetActive(showRetryWithAd);
        }
    }

    /// <summary>
    /// Ignored while a tutorial is active; otherwise it acts like Next on the results view and like
    /// Start on the start view.
    /// </summary>
    public override void Back() {
        if (Tutorial.IsActive) {
            return;
        }
        
        if (isResultsScreen) {
            OnNextButtonClick();
        } else {
            OnStartButtonClick();
        }
    }
    
    void OnRewardVideoAvailable() {
		isAdAvailable = true;
	}

	void OnRewardVideoNotAvailable() {
		isAdAvailable = false;
	}

	/// <summary>
	/// Sets the navigation token first, so the main menu opens on the store after the scene loads.
	/// </summary>
	private void OnPopupToStore() {
		PlayerData.navigateToToken = NavigateToType.Store;
		GameController.LoadMainMenuScene(false, true, false);
	}
	
	/// <summary>
	/// Formatter for the count animations, rounding each animated value to the nearest integer.
	/// </summary>
	private string ValueToIntString(float val) {
		return Mathf.RoundToInt(val).ToString();
	}
	
	// OnClick Methods ---------------------------------
	
	public void OnStartButtonClick() {
        // Ignores taps during a navigation transition or when another view is on top, which blocks
        // repeated pops.
        if (this.NavigationController.IsInTransition || this.NavigationController.TopViewController != this) {
            return;
        }

        if (this.OnClickedStartButtonCallback != null) {
            this.OnClickedStartButtonCallback();
        }

		if (NavigationController != null) {
			NavigationController.PopViewController();
		}
	}

	public void OnClickedRetryWithAdButtonClick() {
        UREvents.TrackShowVideoAdEvent("Retry Daily Challenge Ingame");

		// The retry runs only when the rewarded ad reports success.
		DaltavikAds.ShowRewardedAd((bool succes) => {
			if (succes) {
		        this.OnRetryButtonClick();
		    }
		});
	}

	public void OnRetryButtonClick() {
        if (this.NavigationController.IsInTransition || this.NavigationController.TopViewController != this) {
            return;
        }

        // Clears the checkpoint so that ResetGame restarts the run from the beginning.
        LevelManager.SetCheckPoint(null, new Vector3(), new Quaternion());
		this.LevelManager.ResetGame(true, true, false);
		NavigationController.PopViewController();
	}

	/// <summary>
	/// Submits the score by mode, with score mode also sending the game time. It then goes to the
	/// daily quest view if quest progress was made, else to the special offer outside tutorials,
	/// else back to the main menu.
	/// </summary>
	public void OnNextButtonClick() {
		if (GameController.GameMode == GameMode.DailyChallenge) {
			DailyChallengeController.SubmitLeaderboardScore(distanceScore);
            UREvents.TrackDCSubmitScoreState(DC_SUBMITSCORE_STATUS.Finish);
		}
        else if (GameController.GameMode == GameMode.DailyScoreChallenge) {
            DailyChallengeController.SubmitLeaderboardScore(LevelManager.CurrentTrialScore, LevelManager.GameTime);
            UREvents.TrackDCSubmitScoreState(DC_SUBMITSCORE_STATUS.Finish);
        }
		bool madeProgress = dailyquestViewController != null && QuestManager.HasMadeProgress;

		// At the moment, daily challenges have never ads, and therefor only the next view controllers
		// of the daily challenge screen are to be used.
        if (madeProgress) {
            dailyquestViewController.SwitchSceneToMainMenu = true;
            NavigationController.PushViewController(dailyquestViewController);
        }
        else if (specialofferViewController != null && !Tutorial.IsActive) {
            NavigationController.PushViewController(specialofferViewController);
        }
        else {
            DaltavikAds.HideBanner();
            GameController.NavigateToMainMenuFromGame();
        }
	}
}
