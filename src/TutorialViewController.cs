/*
 * Runs the first-launch character pick. It loads a male and a female character asset chosen by
 * game type and shows tutorial step one when the view appears. Each gender button previews that
 * character on the player, stores it as the selected skin and records the sex. The first gender
 * click swaps step one for step two and reveals the continue button, which sends the player into a
 * fixed tutorial level and world. A shared inputBlocked flag drops clicks for 0.1 seconds after a
 * gender click, and after continue it stays set.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public sealed class TutorialViewController : TSViewController {

    [Header("Buttons")]
    [SerializeField] private Button continueButton;

#pragma warning disable 0414

    /// <summary>
    /// Holds one male and female identifier pair per game type. The getters return the pair
    /// matching Constants.GAME_TYPE, and any game type other than the three listed throws.
    /// </summary>
    [Serializable]
    public class IPSelectTutorialCharacterData
    {
        [Serializable]
        public class TutorialCharacterData
        {
            public string maleIdentifier;
            public string femaleIdentifier;
        }

        [SerializeField] private TutorialCharacterData characterIdsOG;
        [SerializeField] private TutorialCharacterData characterIdsUSA;
        [SerializeField] private TutorialCharacterData characterIdsTR;

        public string MaleIdentifier
        {
            get
            {
                switch(Constants.GAME_TYPE) 
                {
                    case GameType.Original:   return characterIdsOG.maleIdentifier;
                    case GameType.USA:        return characterIdsUSA.maleIdentifier;
                    case GameType.ThrillRush: return characterIdsTR.maleIdentifier;
                }

                throw new Exception("Invalid Game Type");
            }
        }
        public string FemaleIdentifier
        {
            get
            {
                switch(Constants.GAME_TYPE) 
                {
                    case GameType.Original:   return characterIdsOG.femaleIdentifier;
                    case GameType.USA:        return characterIdsUSA.femaleIdentifier;
                    case GameType.ThrillRush: return characterIdsTR.femaleIdentifier;
                }

                throw new Exception("Invalid Game Type");
            }
        }
    }

    [Header("Settings")]
    [SerializeField] private IPSelectTutorialCharacterData characterIds;

    [Header("External Viewcontrollers")]
    [SerializeField] private SettingsViewController settingsViewController;

    /// <summary>
    /// Written into PlayerData's selected level and world indices when continue is pressed, before
    /// the game scene load is requested.
    /// </summary>
    [SerializeField] private int tutorialLevelIndex = 1;
    [SerializeField] private int tutorialWorldIndex = 1;

    private string currentViewingSkinIdentifier;
    private CharacterScriptable loadedMale, loadedFemale;

    /// <summary>
    /// Make step one show only on the first ViewDidAppear of this instance, and step two only on
    /// the first gender click.
    /// </summary>
    private bool didShowStep1;
    private bool didShowStep2;

    private PlayerData PlayerData  { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet  { get { return GameController.DataSheet; } }

    /// <summary>
    /// True while clicks are ignored. Every gender or continue click sets it, and
    /// RestoreInputRoutine clears it 0.1 seconds later only after gender clicks.
    /// </summary>
    private bool inputBlocked;

    private Coroutine restoreInputRoutine;

    /// <summary>
    /// Requests both character assets under the "Player/Characters/" prefix. The callbacks fill
    /// loadedMale and loadedFemale, which PreviewSkin later passes to the player.
    /// </summary>
    void Start () {
        Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + characterIds.MaleIdentifier, OnMaleLoaded);
        Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + characterIds.FemaleIdentifier, OnFemaleLoaded);
    }

    void OnDestroy()
    {
        // Releases the same two paths Start requested, and is skipped when the loader singleton no
        // longer exists.
        if (Singleton<ResourceLoader>.Instance != null)
        {
            Singleton<ResourceLoader>.Instance.Unload("Player/Characters/" + characterIds.MaleIdentifier, false);
            Singleton<ResourceLoader>.Instance.Unload("Player/Characters/" + characterIds.FemaleIdentifier, false);
        }
    }

    public override void ViewDidAppear(bool animated) {
        base.ViewDidAppear(animated);
        Tutorial.ShouldPlay = false;
        
        if (!didShowStep1)
        {
            didShowStep1 = true;
            Singleton<Tutorial>.Instance.ShowStep("step_1", 1);

        }
        if(GameController.debugMessagesActive)
            Debug.LogFormat("[TUTORIAL] Time in seconds since startup = {0}", Time.realtimeSinceStartup);
    }

    public void OnSettingsButtonClick () {
        
        // With no settings view assigned the click is ignored. Otherwise the current tutorial step
        // is hidden before the push, and the settings view gets its back button enabled.
        if (settingsViewController == null) {
            return;
        }

        settingsViewController.EnableBackButton(true);
        Singleton<Tutorial>.Instance.HideCurrentStep();
        NavigationController.PushViewController(settingsViewController);
    }


    private void OnMaleLoaded (UnityEngine.Object obj) {
        // The 'as' cast leaves the field null if the loaded object is not a CharacterScriptable.
        loadedMale = obj as CharacterScriptable;
    }
    private void OnFemaleLoaded (UnityEngine.Object obj) {
        loadedFemale = obj as CharacterScriptable;
    }
   
    private void SelectCharacter() {
        PlayerData.CharacterSkinSelections.SelectSkin(currentViewingSkinIdentifier);
    }
   

    private void PreviewSkin(string identifier){
        // Clicking the character already shown does nothing, and any identifier other than the
        // male one shows the female asset.
        if (currentViewingSkinIdentifier != null && currentViewingSkinIdentifier.Equals(identifier)) {
            return;
        }
        if (identifier == characterIds.MaleIdentifier) {
            Player.PlayerReference.InitializeCharacter(loadedMale);
        }
        else {
            Player.PlayerReference.InitializeCharacter(loadedFemale);
        }
        currentViewingSkinIdentifier = identifier;
    }

    private IEnumerator RestoreInputRoutine()
    {
        // Waits 0.1 seconds through CoroutineUtil before accepting clicks again.
        yield return CoroutineUtil.WaitForSecondsRealtime(0.1f);
        inputBlocked = false;
    }

    public void OnMaleButtonClick()
    {
        if(inputBlocked) return;
        
        // Only one restore routine can be pending, because a new one starts only after the
        // previous one cleared the flag. The handle lets the continue click stop it.
        inputBlocked = true;
        restoreInputRoutine = StartCoroutine(RestoreInputRoutine());
        
        Singleton<Tutorial>.Instance.HideStep("step_1");
        // The first gender click from either button shows step two and the continue button.
        if(!didShowStep2)
            ShowStepTwoAndDisplayContinueButton();

        PreviewSkin(characterIds.MaleIdentifier);
        
        SelectCharacter();

        // Written on every click, so the last gender pressed is the one kept.
        PlayerData.FirstChosenCharacterSex = Sex.Male;
    }
    public void OnFemaleButtonClick()
    {
        if(inputBlocked) return;

        inputBlocked = true;
        restoreInputRoutine = StartCoroutine(RestoreInputRoutine());
        
        Singleton<Tutorial>.Instance.HideStep("step_1");

        if(!didShowStep2)
            ShowStepTwoAndDisplayContinueButton();

        PreviewSkin(characterIds.FemaleIdentifier);
        
        SelectCharacter();

        PlayerData.FirstChosenCharacterSex = Sex.Female;
    
    }

    private void ShowStepTwoAndDisplayContinueButton()
    {
        didShowStep2 = true;
        Singleton<Tutorial>.Instance.ShowStep("step_2", 2);
        continueButton.gameObject.SetActive(true);
    }

    public void OnContinueButtonClick()
    {
        if(inputBlocked) return;

        inputBlocked = true;

        // Stopping any pending restore keeps inputBlocked set for good, so the scene load is
        // requested only once.
        if (restoreInputRoutine != null) {
            StopCoroutine(restoreInputRoutine);
            restoreInputRoutine = null;
        }

        inputBlocked = true;

        Singleton<Tutorial>.Instance.HideStep("step_2");

        PlayerData.selectedLevelIndex = tutorialLevelIndex;
        PlayerData.SelectedWorldIndex = tutorialWorldIndex;
        
        Singleton<GameController>.Instance.LoadGameScene(dynamicGame: true, showLoading: true, doStartGameAction: false);
    }
#pragma warning restore 0414

    /// <summary>
    /// Left empty, so a back action from this view does nothing.
    /// </summary>
    public override void Back() { }

}
