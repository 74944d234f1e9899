using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IngameBackgroundLoader : MonoBehaviour
{
    [SerializeField]
    private SceneInitializer sceneInitializer;
    [SerializeField]
    private LoadSceneMode LoadSceneMode;
    [SerializeField]
    private string startingSceneName;
    [SerializeField]
    private bool onlyWhenStartingFromCurrentScene;
    private string sceneToLoad;
    [Tooltip("World to load by default, if set to 0 will pick random world.")]
    [SerializeField]
    private int DefaultWorldIndex = 1;
    [SerializeField]
    private bool LoadAsync = true;

    private int availableWorlds = 3;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    private PlayerData PlayerData => GameController.PlayerData;

    private IEnumerator Start ( )
    {
        while ( DataSheet == null || PlayerData == null )
        {
            yield return null;
        }

        Initialize ( );
    }

    private void Initialize ( )
    {

        int worldToUse = DefaultWorldIndex;
        if ( GameController.PlayerData != null ) { worldToUse = ( int ) GameController.PlayerData.SelectedWorldIndex; }
        if ( Constants.IS_EDITOR )
        {
            if ( base.gameObject.scene.name == "LevelEditor" || base.gameObject.scene.name == "GameUserCreated" )
            {
                worldToUse = DefaultWorldIndex;
            }
        }

        if ( worldToUse == 0 )
        {
            if ( base.gameObject.scene.name == "LevelEditor" || base.gameObject.scene.name == "GameUserCreated" )
            {
                worldToUse = 1;
            }
            else
            {
                worldToUse = UnityEngine.Random.Range ( 1, availableWorlds + 1 );
            }
            if ( GameController.PlayerData != null )
            {
                GameController.PlayerData.SelectedWorldIndex = worldToUse;
            }
        }


        sceneToLoad = string.Format ( "GameBackground_World_{0}{1}", worldToUse, GameController.IsLowEndDevice ? "_lowend" : "" );

        //Check if its already loaded
        var scenesLoaded = SceneManager.sceneCount;
        for ( int i = 0; i < scenesLoaded; i++ )
        {
            if ( SceneManager.GetSceneAt ( i ).name == sceneToLoad )
            {
                return;
            }
        }

        if ( onlyWhenStartingFromCurrentScene )
        {
            if ( !LoadSceneLoader.IsLoadingFromOtherScene && TSSceneManager.IsActiveScene ( startingSceneName ) )
            {
                LoadScene ( );
            }
        }
        else
        {
            LoadScene ( );
        }
    }

    private void LoadScene ( )
    {
        if ( sceneInitializer != null )
        {
            sceneInitializer.WaitForCompletion ( name + sceneToLoad );
        }

        TSSceneManager.LoadScene ( sceneToLoad, LoadAsync, LoadSceneMode, OnSceneLoaded );
    }

    void OnSceneLoaded ( )
    {
        if ( sceneInitializer != null )
        {
            sceneInitializer.Complete ( name + sceneToLoad );
        }
    }
}
