/*
 * Loads and holds the game's data sheet and player data as static properties, from local storage
 * and from a web service. LoadLocalDataSheet compares the saved sheet version with the bundled raw
 * version to choose the source, while LoadLocalPlayerData reads the saved JSON and then waits for
 * DataSheet before applying default unlocks and skins. The online side fetches a sheet version,
 * downloads a sheet, and syncs player data by downloading, merging, saving locally and uploading.
 * Each operation keeps its pending callback in a field, which OnApplicationFocus reads to restart
 * the local loads, the version request and the sheet download after stopping all coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CielaSpike;

/// <summary>
/// The manager that deals with loading the data sheet, and interacting with the currently loaded data sheet.
/// </summary>
public class DataManager : Singleton<DataManager> {

	////////////////////
	/// Constants
	
	#region Constants

	public const string parsedDataSheetFileName = "datasheet_parsed";
	/// <summary>
	/// Folder for both the parsed sheet file and the companion "datasheetVersion" file that records
	/// which sheet version was saved with it.
	/// </summary>
	public const string parsedDataSheetSubPath = "data/";
    
    /// <summary>
    /// File name and folder passed to IOUtil for reading and writing the player data JSON.
    /// </summary>
    public const string playerDataLocalFileName = "PlayerData";
	public const string playerDataLocalSubPath = "Player";
    
	#endregion

    ////////////////////
    /// delegates
    
	public Action OnUpdatedPlayerData;

	////////////////////
	/// Properties
	
	/// The currently loaded data sheet.
	public static ParsedDataSheet DataSheet {
		// Stays null until a load succeeds; LoadPlayerDataRoutine polls it each frame, and
		// LoadLocalDataSheetRoutine falls back to the raw sheet while it is null.
		get; private set;
	}
    
    /// <summary>
    /// Replaced as a whole on load, reset or sync merge; it is null only until
    /// LoadPlayerDataRoutine first runs, which substitutes a new PlayerData for a null input.
    /// </summary>
    public static PlayerData PlayerData {
        get; private set;
    }
	
	#region State
	#region Local loading

	/// <summary>
	/// Time of the last focus-triggered reload in the editor; OnApplicationFocus ignores focus
	/// events within five seconds of it.
	/// </summary>
	private DateTime editorFocusTimestampHack;

	/// <summary>
	/// Non-null while a local sheet load is pending: it rejects a second call, and
	/// OnApplicationFocus uses it to restart an interrupted load.
	/// </summary>
	private Action<bool> loadLocalDataSheetCallback;
	private Coroutine loadLocalDataSheetRoutine;

	/// <summary>
	/// Same busy marker for the local player data load; cleared once LoadPlayerDataRoutine has
	/// called it.
	/// </summary>
	private Action<bool> loadLocalPlayerDataCallback;
	private Coroutine loadLocalPlayerDataRoutine;

	#endregion

	#region Online loading

	/// <summary>
	/// Set only when a version request is actually sent; its default of DateTime.MinValue makes the
	/// first one-hour check pass.
	/// </summary>
	private DateTime latestDataSheetVersionCheck;

	/// <summary>
	/// -1 marks an unknown version, from being offline or a failed or empty response.
	/// </summary>
	private int onlineDataSheetVersion = -1;
	/// <summary>
	/// Refreshed from remote settings on each online version request; the sheet download uses it
	/// when no identifier is passed in.
	/// </summary>
	private string dataSheetIdentifier = "default";
	private Action<int, string> onlineRequestDataSheetVersionAndIdentifierCallback = null;
	/// <summary>
	/// Request handles are kept so OnDestroy can abort whichever are still set.
	/// </summary>
	private WebRequest<IntResponse> requestDataSheetVersion = null;

	private Action<bool> onlineRequestDataSheetDownloadCallback = null;
	private WebRequest<StringResponse> requestDataSheetDownload = null;


	private Action<bool> onlineRequestPlayerDataUploadCallback = null;
	private WebRequest<BoolResponse> requestPlayerDataUpload = null;
	// The currency whose unsynced changes the upload carries, and those changes.
	private PlayerCurrencyModel uploadingCurrencies = null;
	/// <summary>
	/// Snapshot of the currency diffs when the upload starts, so changes made while the request is
	/// in flight survive the later subtraction: with a gold diff of 50 at upload and 20 earned
	/// meanwhile, 70 - 50 leaves 20 unsynced.
	/// </summary>
	private int uploadingGoldDiff, uploadingDiamondsDiff;

	/// <summary>
	/// Cleared either directly by the sync routine or inside the upload callback it passes on.
	/// </summary>
	private Action<bool> onlineRequestPlayerDataSyncCallback = null;
	private WebRequest<StringResponse> requestPlayerDataDownload = null;
	

	#endregion
	#endregion

	////////////////////
	/// Functions

    #region local Loading

	public Coroutine LoadLocalDataSheet(Action<bool> callback) {
		// A pending callback means a load is already running; this path logs and returns null
		// without calling the new callback.
		if( loadLocalDataSheetCallback != null ) {
			Debug.LogError("Already loading local data sheet!");
			return null;
		}
		// Stored before the coroutine starts because the routine calls and clears it at its end.
		loadLocalDataSheetCallback = callback;
		loadLocalDataSheetRoutine = StartCoroutine(LoadLocalDataSheetRoutine());
		return loadLocalDataSheetRoutine;
	}

	public Coroutine LoadLocalPlayerData( Action<bool> callback ) {
		if(loadLocalPlayerDataCallback != null) {
			Debug.LogError("Already loading local player data!");
			// A rejected call is answered with false at once, unlike a rejected
			// LoadLocalDataSheet.
			callback(false);
			return null;
		}

		loadLocalPlayerDataCallback = callback;
        
        // A missing, empty or unparsable file leaves pData null, which LoadPlayerDataRoutine
        // treats as a first launch.
        string json = IOUtil.LoadText(playerDataLocalFileName, playerDataLocalSubPath);
        
        PlayerData pData = null;
        try {
            if( !string.IsNullOrEmpty(json) ) {
                pData = JsonUtility.FromJson<PlayerData>(json);
            }
        } catch( Exception e ) {
            // The exception is only logged, so a corrupt save falls back to fresh default player
            // data.
            Debug.LogException(e);
        }
        
		loadLocalPlayerDataRoutine = StartCoroutine( LoadPlayerDataRoutine(pData) );
		return loadLocalPlayerDataRoutine;
	}

	/// <summary>
	/// Installs pData and completes it against the sheet. The sync routine also runs this on merged
	/// data, and then the callback step at the end fires only if a local load is pending.
	/// </summary>
	IEnumerator LoadPlayerDataRoutine( PlayerData pData ) {
		PlayerData = pData;
        
		if( PlayerData == null ) {

            // A fresh player gets the tutorial flagged; while Tutorial.ShouldPlay is true,
            // SavePlayerDataLocally refuses to write.
            PlayerData = new PlayerData(); // default player data
            Tutorial.ShouldPlay = true;
			UREvents.TrackFirstOpen(); // should technically be first event :)

		} else {
			// make sure old players don't run into an extra BAD crash
			if(Constants.GAME_TYPE == GameType.ThrillRush && new VersionComparer().Compare(PlayerData.PlayerDataGameVersion, "2.0") < 0)
				PlayerData.UpdateThrilLRushIdentifiers();
		}

		// Default unlocks and skin choices below read DataSheet, so this yields each frame until
		// another load sets it.
		while( DataSheet == null ) { // wait for data sheet to load
			yield return null;
		}

		yield return null; // give data sheet a frame to load
        
		// Runs on every load, not just for new players, so entries marked unlocked by default in a
		// newer sheet reach existing saves as well.
		var charactersOwnedByDefault = DataSheet.Characters.GetUnlockedByDefault();
		for( int i = 0; i < charactersOwnedByDefault.Count; i++ ) {
			PlayerData.CharacterUnlocks.UnlockCharacter( charactersOwnedByDefault[i].identifier, DaltavikWalletUtil.Reason_ItemBought, "Default Unlock" );
		}

		var ridesOwnedByDefault = DataSheet.Rides.GetUnlockedByDefault();
		for( int i = 0; i < ridesOwnedByDefault.Count; i++ ) {
			PlayerData.RideUnlocks.UnlockRide( ridesOwnedByDefault[i].identifier, DaltavikWalletUtil.Reason_ItemBought, "Default Unlock" );
		}
		// One wallet event is sent after all default unlocks rather than one per item.
		DaltavikWalletUtil.SendWalletEvent( DaltavikWalletUtil.Reason_ItemBought );
		
		// The selection object must exist before its identifier is checked on the next line; an
		// empty identifier then falls back to the sheet's first character.
		if( PlayerData.CharacterSkinSelections.mainSelectedSkin == null ) {
			PlayerData.CharacterSkinSelections.mainSelectedSkin = new PlayerSkinSelection();
		}
		if( String.IsNullOrEmpty( PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier ) == true ) {
			PlayerData.CharacterSkinSelections.SelectSkin( DataSheet.Characters.First.identifier );
		}

		// Same two-step default for the ride skin, using the sheet's first ride.
		if(PlayerData.RideSkinSelections.mainSelectedSkin == null) {
			PlayerData.RideSkinSelections.mainSelectedSkin = new PlayerSkinSelection();
		}
		if( String.IsNullOrEmpty( PlayerData.RideSkinSelections.mainSelectedSkin.identifier ) == true ) {
			PlayerData.RideSkinSelections.SelectSkin( DataSheet.Rides.First.identifier );
		}

		yield return null; // don't block first load as hard
		
		// The completion callback may run later; on success it sets the purchase flag on whatever
		// PlayerData is current then.
		Singleton<SocialAchievements>.Instance.DidCompletedAchievement(AchievementIdentifier.Special_GuacamoleMaster, (success) => {
			if(success) {
				PlayerData.purchasedAnyIAP.value = true;
			} 
		});
	

        // Listeners are told only after unlocks and skin defaults are in place.
        if(OnUpdatedPlayerData != null) {
			OnUpdatedPlayerData();
		}

		// Cleared after the call so the next LoadLocalPlayerData is accepted.
		if( loadLocalPlayerDataCallback != null ) {
			loadLocalPlayerDataCallback( true );
			loadLocalPlayerDataCallback = null;
		}

		yield break;
	}

	/// <summary>
	/// Clears progress and logs out, then saves; didPlayTutorial stays true for the new data.
	/// </summary>
	public void ResetAndSavePlayerDataLocally() {
		PlayerData = new PlayerData();
        
        // be sure to logout in case they were logged in
        Singleton<SocialNetworkWrapper>.Instance.LogoutOfAllNetworks();

        PlayerData.didPlayTutorial = true; // lets them keep their progress, since we're going to clear the tutorial later!

		// Writes only if no tutorial is active or pending, per the check in SavePlayerDataLocally.
		SavePlayerDataLocally();
	}

	IEnumerator LoadLocalDataSheetRoutine() {
		yield return null;

		// check saved vs initial datasheet
		int savedSheetVersion = 0; // if this is 0, we have no Saved version then!
		// Cleared by the load callback; the loop below yields until then.
		bool loadingSavedDatasheetVersion = true;
		IOUtil.LoadTextAsync("datasheetVersion", parsedDataSheetSubPath, (savedDataSheetVersionJSON) => {

			// The version file may hold a bare integer such as "12" or a SavedDataSheetVersion
			// JSON object; when both readings fail the version stays 0, meaning no saved sheet.
			if(!int.TryParse (savedDataSheetVersionJSON, out savedSheetVersion)) {
				// look for the versions in an object instead then!
				try {
					SavedDataSheetVersion saveDataCont = JsonUtility.FromJson<SavedDataSheetVersion>(savedDataSheetVersionJSON);
					if(saveDataCont != null) {
						savedSheetVersion = saveDataCont.SavedVersion;
					}
				} catch( Exception exc ) {
					Debug.LogException( exc );
				}
			}

			loadingSavedDatasheetVersion = false;
		});

		while( loadingSavedDatasheetVersion ) {
			yield return null;
		}

		// load RAW SavedDataSheetVersion
		int rawSheetVersion = 0;

		// Version of the sheet bundled with the build; a missing asset or bad JSON is caught and
		// leaves it at 0.
		ResourceRequest resourceLoad = URResources.LoadAsync( ResourceType.IP_SPECIFIC, "raw_SavedDataSheetVersion", typeof(TextAsset));
		while(!resourceLoad.isDone) {
			yield return null;
		}
		
		TextAsset rawJson = resourceLoad.asset as TextAsset;
		try {
			SavedDataSheetVersion rawSavedDataContainer = JsonUtility.FromJson<SavedDataSheetVersion>(rawJson.text);
			rawSheetVersion = rawSavedDataContainer.SavedVersion;
		} catch( Exception exc ) {
			Debug.LogException( exc );
		}

		// Example: raw 5 and saved 3 load the raw sheet; raw 5 and saved 5 load the parsed sheet;
		// with no saved version (0) any raw version above 0 wins.
		if(GameController.debugMessagesActive) {
			Debug.LogFormat("Doing local VersionCheck between raw ({0}) and saved ({1})", rawSheetVersion, savedSheetVersion);
		}

		// Found Saved Version, and raw version is more recent (probably due to an updated build)
		// OR no Saved version found, we should go off the raw version
		if(rawSheetVersion > savedSheetVersion) {
			// load up the raw datasheet instead
			yield return ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, LoadAndParseRawDatasheetRoutine());

			if(GameController.debugMessagesActive) {
				Debug.Log ("Using raw datasheet instead of saved datasheet because it is more recent!");
			}
		} else {
			// try and load parsed data
			yield return ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, LoadParsedDataSheetRoutine());
		}

		// Covers a missing or empty parsed file, which leaves DataSheet null, by parsing the
		// bundled raw sheet instead.
		if(DataSheet == null) {
			if(GameController.debugMessagesActive) {
				Debug.Log("Unable to find/load a parsed version of data sheet, loading initial data sheet.");
			}
			yield return ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, LoadAndParseRawDatasheetRoutine());
		}

		// Called once the load attempts finish, then cleared so a new load can start.
		if( loadLocalDataSheetCallback != null ) {
			loadLocalDataSheetCallback( true );
			loadLocalDataSheetCallback = null;
		}
		yield return null; 

		// only re-request if enough time has passed
		if(DateTime.UtcNow > latestDataSheetVersionCheck.AddHours(1)) {
			// The online version check runs at most about once an hour from here, gated by
			// latestDataSheetVersionCheck.
			Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
		}
		
		yield break;
	}

	/// <summary>
	/// Sets DataSheet from the raw sheet and persists the parsed form so the next start can read it
	/// directly; save failures are only logged.
	/// </summary>
	private void ParseDataSheet( RawDataSheet rawDataSheet ){
		DataSheet = new ParsedDataSheet(rawDataSheet);
		
		SaveParsedDataSheetLocally((succes) => {
			if(!succes) {
				Debug.LogError("Error parsing data sheet!");
			}
		});
	}

	/// <summary>
	/// Started through StartCoroutineAsync: it jumps to the main thread to load the resource, back
	/// to a background thread for the JSON parse, then to the main thread again to build DataSheet.
	/// </summary>
	IEnumerator LoadAndParseRawDatasheetRoutine () {
		RawDataSheet rawDataSheet = null;

		yield return Ninja.JumpToUnity; // Resource Loading is Unity Main Thread method only

		ResourceRequest resourceLoad = URResources.LoadAsync( ResourceType.IP_SPECIFIC, "datasheet_initial", typeof(TextAsset));
		while(!resourceLoad.isDone) {
			yield return null;
		}
		
		TextAsset rawJson = resourceLoad.asset as TextAsset;
		string rawJsonText = rawJson.text;

		// The JSON deserialization of the raw sheet runs off the main thread.
		yield return Ninja.JumpBack;
		try {
			rawDataSheet = JsonUtility.FromJson<RawDataSheet>(rawJsonText);
		} catch( Exception exc ) {
			Debug.LogException( exc );
		}
			// ParseDataSheet sets DataSheet and starts saves, so it runs after returning to the
			// main thread.
			yield return Ninja.JumpToUnity;
		try {
			ParseDataSheet(rawDataSheet);
		} catch( Exception exc ) {
			Debug.LogException( exc );
		}

		if(GameController.debugMessagesActive) {
			Debug.Log ("Loaded & Parsed raw datasheet!");
		}

		yield break;
	}

	/// <summary>
	/// Leaves DataSheet null when no parsed file text is found, which LoadLocalDataSheetRoutine
	/// treats as the cue to use the raw sheet.
	/// </summary>
	IEnumerator LoadParsedDataSheetRoutine() {
		yield return Ninja.JumpToUnity;

		string parsedSheetJson = string.Empty;
		bool isLoadingParsedSheet = true;
		// Started on the main thread; the callback stores the text and clears the waiting flag.
		IOUtil.LoadTextAsync(parsedDataSheetFileName, parsedDataSheetSubPath, (jsonResult) => {
			parsedSheetJson = jsonResult;
			isLoadingParsedSheet = false;
		});

		// The wait and the deserialization below happen after jumping back to the background
		// thread.
		yield return Ninja.JumpBack;

		while( isLoadingParsedSheet ) {
			yield return null;
		}

		// Empty text means no saved parsed sheet; returning leaves DataSheet unchanged.
		if( String.IsNullOrEmpty( parsedSheetJson ) == true ) {
			if(GameController.debugMessagesActive == true)
				Debug.LogWarning( "Failed to load text" );
			yield break;
		}

		DataSheet = JsonUtility.FromJson<ParsedDataSheet>(parsedSheetJson);
		yield break;
	}

	/// <summary>
	/// Writes the sheet JSON first and the version file only after that succeeds, so a failed sheet
	/// write never records a new version; callback receives the version save result, or false when
	/// the sheet write fails.
	/// </summary>
	public void SaveParsedDataSheetLocally( Action<bool> callback ) {
		if( DataSheet == null ) {
			Debug.LogError( "Parsed data sheet isn't loaded!" );
		}
		try {
			string dataSheetJSON = JsonUtility.ToJson( DataSheet );

			Singleton<IOUtil>.Instance.SaveTextAsync ( dataSheetJSON , parsedDataSheetFileName, parsedDataSheetSubPath, false, (succes) => {
				if(succes) {
					Singleton<IOUtil>.Instance.SaveTextAsync(DataSheet.versionNumber.ToString(), "datasheetVersion", parsedDataSheetSubPath, false, callback);
				} else { // busted I/O?
					if (callback != null) {		
						callback(false);
					}
				}
			});
		} catch( Exception exc ) {
			Debug.Log( "Exception saving data sheet. " + exc.Message );
		}
	}
    
    // return on if file I/O succeeds
    public bool SavePlayerDataLocally(bool saveAsync = false, Action<bool> asyncCallback = null) {
        try {
            // No save happens while a tutorial is active or pending; the call returns false and
            // the callback, if any, gets false.
            if( Tutorial.IsActive || Tutorial.ShouldPlay ) {
                if( asyncCallback != null ) {
					asyncCallback( false );
				}
                return false;
            } else {
                
				string PlayerDataJSON = JsonUtility.ToJson(PlayerData, false);

				// Synchronously returns IOUtil's result; asynchronously returns true at once and
				// the real result goes to asyncCallback, which may be null.
				if( !saveAsync ) {
					return IOUtil.SaveText(PlayerDataJSON, playerDataLocalFileName, playerDataLocalSubPath, false);
				} else {
					Singleton<IOUtil>.Instance.SaveTextAsync( PlayerDataJSON, playerDataLocalFileName, playerDataLocalSubPath, false, asyncCallback);
					return true;
				}
            }
        } catch( Exception e ) {
            Debug.LogError("Exception saving player data locally. " + e.Message );
            if( asyncCallback != null ) {
				asyncCallback( false );
			}
            return false;
        }
    }
    #endregion
				
	#region Online Loading

	/// <summary>
	/// A second call before the first finishes replaces the stored callback, so only the latest
	/// caller is answered.
	/// </summary>
	public Coroutine RequestOnlineDataSheetVersion(Action<int,string> callback) {
		onlineRequestDataSheetVersionAndIdentifierCallback = callback;
		return StartCoroutine(RequestOnlineDataSheetVersionRoutine());
	}

	/// <summary>
	/// An empty identifier makes the download use dataSheetIdentifier from the last version
	/// request.
	/// </summary>
	public Coroutine RequestOnlineDataSheetDownload(Action<bool> callback, string datasheetIdentifier = "") {
		onlineRequestDataSheetDownloadCallback = callback;
		return StartCoroutine(RequestOnlineDataSheetDownloadRoutine(datasheetIdentifier));
	}

	public Coroutine SyncOnlinePlayerData(Action<bool> callback) {
		if(GameController.debugMessagesActive) {
			Debug.Log("DataManager:SyncOnlinePlayerData");
		}
		onlineRequestPlayerDataSyncCallback = callback;
		return StartCoroutine(RequestDownloadAndSyncPlayerDataRoutine());
	}

	public Coroutine UploadPlayerData(Action<bool> callback) {
		onlineRequestPlayerDataUploadCallback = callback;
		return StartCoroutine(RequestUploadPlayerDataRoutine());
	}

	// return = -1 on fail
	IEnumerator RequestOnlineDataSheetVersionRoutine() {

		// Offline, the version is -1 and the timestamp is left alone, so the one-hour gate does
		// not delay the next try.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.LogWarning("Unable to get online datasheet version, the user is not connected!");
			onlineDataSheetVersion = -1;
		} else {
			dataSheetIdentifier = RemoteSettingsUtil.DataSheetIdentifier;
			if(GameController.debugMessagesActive) {
				Debug.Log("Comparing datasheet version using identifier " + dataSheetIdentifier);
			}
			DatasheetVersionRequest reqData = new DatasheetVersionRequest {
				AppVersion = Application.version,
				DatasheetIdentifier = dataSheetIdentifier
			};
			requestDataSheetVersion = new WebRequest<IntResponse>( "datasheet/versionwithidentifier", HttpRequestMethod.POST, reqData );

			while(!requestDataSheetVersion.IsDone()) {
				yield return null;
			}

			WebResponse<IntResponse> response = requestDataSheetVersion.GetResponse();

			// A null response, an error text or missing content all yield -1.
			if(response == null || !String.IsNullOrEmpty(response.Error) || response.content == null) {
				onlineDataSheetVersion = -1;
			} else {
				onlineDataSheetVersion = response.content.data;
			}
			latestDataSheetVersionCheck = DateTime.UtcNow;
		}
		// callback!
		if( onlineRequestDataSheetVersionAndIdentifierCallback != null ) {
			onlineRequestDataSheetVersionAndIdentifierCallback( onlineDataSheetVersion, dataSheetIdentifier );
		}
		// Cleared after the call so OnApplicationFocus does not restart a finished request.
		onlineRequestDataSheetVersionAndIdentifierCallback = null;
		yield break;
	}

	IEnumerator RequestOnlineDataSheetDownloadRoutine(string overridenDatasheetIdentifier = "") {
		bool succes = false;
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.LogWarning("Unable to get online datasheet, the user is not connected!");
		} else {
			// An explicit identifier wins; otherwise the one stored by the last version request is
			// used.
			string identifier = String.IsNullOrEmpty(overridenDatasheetIdentifier) ? dataSheetIdentifier : overridenDatasheetIdentifier;
			if(GameController.debugMessagesActive) {
				Debug.Log ("Downloading datasheet using datasheet identifier " + identifier);
			}
			SpecificDatasheetDownloadRequest reqData = new SpecificDatasheetDownloadRequest { 
				AppVersion = Application.version,
				Identifier = identifier
			};
			requestDataSheetDownload = new WebRequest<StringResponse>( "datasheet/getspecificsheet", HttpRequestMethod.POST, reqData );

			while( !requestDataSheetDownload.IsDone() ) {
				yield return null;
			}

			WebResponse<StringResponse> response = requestDataSheetDownload.GetResponse();

			bool isValidResponse = CheckDatasheetResponseValid(response);

			if(isValidResponse) {
				if(GameController.debugMessagesActive) {
					Debug.Log("Downloaded online data sheet, parsing...");
				}
				// The downloaded text becomes a RawDataSheet between the two jumps; a null result
				// counts as a failed download.
				yield return Ninja.JumpBack;
				RawDataSheet rawDataSheet = JsonUtility.FromJson<RawDataSheet>(response.content.data);
				yield return Ninja.JumpToUnity;

				if(rawDataSheet != null) {
					ParseDataSheet( rawDataSheet );
					succes = true;
				} else {
					Debug.LogError("Unable to load raw data sheet from json!");
					succes = false;
				}
			} else {
				Debug.LogError("An error occurred getting the online datasheet!");
			}
		}

		if( onlineRequestDataSheetDownloadCallback != null ) {
			onlineRequestDataSheetDownloadCallback( succes );
		}
		// Cleared whether the download succeeded or not.
		onlineRequestDataSheetDownloadCallback = null;
		yield break;
	}

	/// <summary>
	/// Valid means a response with no error and non-empty data that is not the literal "empty_data"
	/// marker.
	/// </summary>
	private bool CheckDatasheetResponseValid(WebResponse<StringResponse> datasheetResponse) {
		return datasheetResponse != null &&
			String.IsNullOrEmpty(datasheetResponse.Error) &&
			!String.IsNullOrEmpty(datasheetResponse.content.data) &&
			datasheetResponse.content.data != "empty_data";
	}

	/// <summary>
	/// Downloads the server copy, merges it with local data, installs, saves and uploads the merge;
	/// a "no_data" error uploads the local data instead.
	/// </summary>
	IEnumerator RequestDownloadAndSyncPlayerDataRoutine() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.LogWarning("DataManger:RequestDownloadAndSyncPlayerDataRoutine - Unable to get online playerdata, no internet connection available!");
			if( onlineRequestPlayerDataSyncCallback != null ) {
				onlineRequestPlayerDataSyncCallback( false );
			}
			onlineRequestPlayerDataSyncCallback = null;
			yield break;
		}

		Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Starting playerdataDownload Request");
		// The trailing true forces an authorized request.
		requestPlayerDataDownload = new WebRequest<StringResponse>("playerdata", HttpRequestMethod.GET, null, true); // force authorization!

		while(!requestPlayerDataDownload.IsDone()) {
			yield return null;
		}

		WebResponse<StringResponse> response = requestPlayerDataDownload.GetResponse();
		
		// no_data => We can straight on upload our current playerdata instead
		// This will only happen if the player wasn't connected for all of the other saves between the last TapJoy Login and Now
		
		bool responseIsValid = response != null 
									&& String.IsNullOrEmpty(response.Error)
									&& response.content != null
									&& !String.IsNullOrEmpty(response.content.data);

		Debug.LogFormat("DataManager:RequestDownloadAndSyncPlayerDataRoutine - playerdata download request completed responseIsValid{0}", responseIsValid);
		if(responseIsValid) {
			PlayerData serverPlayerData = null;
			try {
				serverPlayerData = JsonUtility.FromJson<PlayerData>(response.content.data);
			} catch(Exception e) {
				Debug.Log ("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Failed to FromJson server player data." + e.Message);
			}

			if(serverPlayerData != null) {
				Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Merging playerdata");
				// Merge takes the current in-memory data first and the server copy second.
				PlayerData mergedData = PlayerData.Merge(PlayerData, serverPlayerData);

				// Runs the load routine inline so default unlocks, skin defaults and listener
				// calls apply to the merged data.
				yield return LoadPlayerDataRoutine(mergedData); // force load this newer playerdata into memory

				yield return null;	
				
				Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Saving merged playerdata locally (async)");
				// take out asynccallback since we use the uploadplayerdata callback to make sure everything is gucci
				SavePlayerDataLocally(saveAsync: true);
				yield return null;

				Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Uploading merged playerdata");
				// The sync callback reports true once the upload finishes, whatever the upload
				// result is.
				yield return UploadPlayerData((success) => {
					if(GameController.debugMessagesActive) {
						Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine -- UploadPlayerData Callback - upload merged playerdata result = " + success);
					}
					if( onlineRequestPlayerDataSyncCallback != null ) {
							onlineRequestPlayerDataSyncCallback( true );
					}
					onlineRequestPlayerDataSyncCallback = null;
				});
			}
		} else if(response.Error == "no_data") {
			// The server has no record, so the local data is uploaded as the first copy.
			Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - Uploading new playerdata");
			yield return UploadPlayerData((success) => {
				Debug.Log("DataManager:RequestDownloadAndSyncPlayerDataRoutine - upload new playerdata result = " + success);
				if( onlineRequestPlayerDataSyncCallback != null ) {
					onlineRequestPlayerDataSyncCallback( true );
				}
				onlineRequestPlayerDataSyncCallback = null;
			});
		} else {
			// Any other failure reports false.
			Debug.LogError("DataManager:RequestDownloadAndSyncPlayerDataRoutine - An error occurred downloading the playerdata!");
			if( onlineRequestPlayerDataSyncCallback != null ) {
				onlineRequestPlayerDataSyncCallback( false );
			}
			onlineRequestPlayerDataSyncCallback = null;
		}

		yield break;
	}

	IEnumerator RequestUploadPlayerDataRoutine() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			if( onlineRequestPlayerDataUploadCallback != null ) {
				onlineRequestPlayerDataUploadCallback( false );
			}
			onlineRequestPlayerDataUploadCallback = null;
			Debug.LogWarning("DataManager:RequestUploadPlayerDataRoutine - Unable to upload playerdata, internet connection is not available!");
			yield break;
		}
		// If PlayerData is null an empty JSON string is sent and no currency snapshot is taken.
		string PlayerDataJson = string.Empty;

		if(PlayerData != null) {
			PlayerDataJson = JsonUtility.ToJson(PlayerData, false);
			// The currency object and its diffs are captured together with the JSON so success
			// subtracts exactly what was sent.
			uploadingCurrencies = PlayerData.Currencies;
			uploadingGoldDiff = uploadingCurrencies.currencyData.diffGoldSinceUpdate;
			uploadingDiamondsDiff = uploadingCurrencies.currencyData.diffDiamondsSinceUpdate;
		}
		PlayerDataUpdateRequest requestData = new PlayerDataUpdateRequest { json = PlayerDataJson};

		Debug.Log("DataManager:RequestUploadPlayerDataRoutine - Starting playerdataUpload Request");
		requestPlayerDataUpload = new WebRequest<BoolResponse>("playerdata/", HttpRequestMethod.POST, requestData, true);
		
		while(!requestPlayerDataUpload.IsDone()) {
			yield return null;
		}
		
		WebResponse<BoolResponse> response = requestPlayerDataUpload.GetResponse();
		
		if(response != null && String.IsNullOrEmpty(response.Error) && response.content != null) {
			Debug.Log("DataManager:RequestUploadPlayerDataRoutine - PlayerdataUpload Request completed successfully");
			// The server holds the uploaded changes now, so a later sync must not add them again.
			if(uploadingCurrencies != null) {
				// Subtracting the snapshot instead of zeroing keeps changes made during the
				// request, as in the 70 - 50 = 20 example on the diff fields.
				uploadingCurrencies.currencyData.diffGoldSinceUpdate -= uploadingGoldDiff;
				uploadingCurrencies.currencyData.diffDiamondsSinceUpdate -= uploadingDiamondsDiff;
				uploadingCurrencies = null;
				// Persists the reduced diffs so a restart does not resend changes the server
				// already holds.
				SavePlayerDataLocally(saveAsync: true);
			}
			if( onlineRequestPlayerDataUploadCallback != null ) {
				// Reports the server's boolean, not just that the request went through.
				onlineRequestPlayerDataUploadCallback( response.content.data );
			}
			onlineRequestPlayerDataUploadCallback = null;
		} else {
			Debug.LogError("DataManager:RequestUploadPlayerDataRoutine - An error occurred uploading the playerdata!");
			if( onlineRequestPlayerDataUploadCallback != null ) {
				onlineRequestPlayerDataUploadCallback( false );
			}
			onlineRequestPlayerDataUploadCallback = null;
		}
		
		yield break;
	}
#endregion
	
	/// <summary>
	/// On regaining focus, outside any tutorial, stops every coroutine and restarts the operations
	/// whose callbacks are still set.
	/// </summary>
	void OnApplicationFocus(bool isFocused) {
		if(!isFocused) {
			return;
		}
		// If we currently wanna play the tutorial, ignore it.
		if(Tutorial.IsActive || Tutorial.ShouldPlay) {
			return;
		}
		// in the editor, wait a few seconds before allowing a reload
		if (Constants.IS_EDITOR) {
			// In the editor, focus events within five seconds of the last handled one are ignored.
			if(DateTime.UtcNow < editorFocusTimestampHack + new TimeSpan(0, 0, 5)) {
				return;
			}
			editorFocusTimestampHack = DateTime.UtcNow;
		}

		// stop whatever's going on and resume it again, user experience is tarnished!
		StopAllCoroutines();
		
		// police local loading first
		if( loadLocalDataSheetCallback != null ) {
			// The callback is cleared before restarting, since LoadLocalDataSheet rejects calls
			// while it is set.
			var callbackSaved = loadLocalDataSheetCallback;
			loadLocalDataSheetCallback = null;
			LoadLocalDataSheet( callbackSaved );
		}
		
		if( loadLocalPlayerDataCallback != null ) {
			// Same clear-then-restart as the sheet load; here LoadLocalPlayerData also reads the
			// file again.
			var callbackSaved = loadLocalPlayerDataCallback;
			loadLocalPlayerDataCallback = null;
			LoadLocalPlayerData( callbackSaved );
		}
		
		// A pending version request restarts with its own callback; otherwise the hourly
		// out-of-date check runs.
		if(onlineRequestDataSheetVersionAndIdentifierCallback != null) {
			RequestOnlineDataSheetVersion( onlineRequestDataSheetVersionAndIdentifierCallback );
		} else if(DateTime.UtcNow > latestDataSheetVersionCheck.AddHours(1)) {
			Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
		}
		
		// The restarted download uses the stored identifier, not any override passed originally.
		if( onlineRequestDataSheetDownloadCallback != null ) {
			RequestOnlineDataSheetDownload( onlineRequestDataSheetDownloadCallback );
		}
	}

	

	// hmm, perhaps we don't need this, since we'll just call the functions each time
	// and they should call each other when requests are interrupted!
	public override void OnDestroy() {
		// Aborts any request handle still set before the base cleanup.
		if(requestDataSheetVersion != null) {
			requestDataSheetVersion.Abort();
		}

		if(requestDataSheetDownload != null) {
			requestDataSheetDownload.Abort();
		}
		
		if(requestPlayerDataUpload != null) {
			requestPlayerDataUpload.Abort();
		}
		
		if(requestPlayerDataDownload != null) {
			requestPlayerDataDownload.Abort();
		}

		base.OnDestroy();
	}

    /// <summary>
    /// Downloads the named sheet with no callback; success replaces DataSheet and saves it.
    /// </summary>
    internal void ConsoleCommand_ForceDownloadDataSheet(string identifier) {
        Debug.Log("Re-downloading online datasheet...");
        RequestOnlineDataSheetDownload(null, identifier);
    }
    
    /// <summary>
    /// Compares dot-separated numeric versions part by part: "1.9.3" vs "2.0" gives -1 at the first
    /// part; "2.0.1" vs "2.0" gives 1 once y runs out; "2" vs "2.0" gives -1 because y has more
    /// parts.
    /// </summary>
    public class VersionComparer : IComparer<string> {
        public int Compare(string x, string y){
            // int.Parse throws on any part that is not a plain integer, such as an empty part from
            // "2..0".
            var xVer = Array.ConvertAll(x.Split('.'), int.Parse);
            var yVer = Array.ConvertAll(y.Split('.'), int.Parse);

            for (var i = 0; i < xVer.Length; i++){
                if (yVer.Length == i) 
					return 1;
                if (xVer[i] != yVer[i])
                    return xVer[i].CompareTo(yVer[i]);
            }

            // All shared parts are equal here, so the version with more parts counts as newer.
            if (yVer.Length > xVer.Length) 
				return -1;
            return 0;
        }
    }
}
