/*
 * Additively loads a set of scenes, chosen by the game type constant, when the level selection
 * starts, unless the tutorial is about to take over. A coroutine walks the scene list, skips empty
 * names and scenes that are already open, and loads the rest one at a time. A flag is set before
 * each load and cleared in the load callback, and it holds the loop until the previous load
 * finishes. When a scene initializer is assigned, each load is registered with it under this
 * object's name plus the scene name and marked complete in the same callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

public class LevelSelectionLoader : MonoBehaviour {
    [Serializable]
    public class IPSpecificScenes {
        public GameType GameType;
        public List<string> sceneNames;
    }

    [SerializeField]
    IPSpecificScenes scenesForOG;
    [SerializeField]
    IPSpecificScenes scenesForUSA;
    [SerializeField]
    IPSpecificScenes scenesForTR;
    [SerializeField]
    SceneInitializer sceneInitializer;

    bool waitingForSceneToLoad;

    /// <summary>
    /// Any game type other than the three listed falls through to the exception, so a new enum
    /// value needs its own case here.
    /// </summary>
    List<string> sceneNames {
        get {
            switch(Constants.GAME_TYPE) {
                case GameType.OG: {
                    return this.scenesForOG.sceneNames;
                }

                case GameType.USA: {
                    return this.scenesForUSA.sceneNames;
                }

                case GameType.ThrillRush: {
                    return this.scenesForTR.sceneNames;
                }
            }

            throw new Exception("Invalid game type selected!");
        }
    }

    void Awake() {
        if(Tutorial.ShouldPlay || (Tutorial.IsActive && Tutorial.Step < 4)) {
            // Do not load additional scenes, as we are about to load our own scene by navigating to the tutorial.
            return;
        }

        StartCoroutine(LoadScenes());
    }

    IEnumerator LoadScenes() {
        // Start loading needed scenes if not yet loaded.
        for(int i = 0; i < this.sceneNames.Count; i++) {
            string sceneToLoad = this.sceneNames[i];
            if(string.IsNullOrEmpty(sceneToLoad)) {
                continue;
            }

            bool alreadyLoaded = false;
            for(int j = 0; j < SceneManager.sceneCount; j++) {
                Scene scene = SceneManager.GetSceneAt(j);
                if(scene.name != sceneToLoad) {
                    continue;
                }

                // Base scene already loaded.
                alreadyLoaded = true;
                break;
            }

            if(alreadyLoaded) {
                continue;
            }

            if(this.sceneInitializer != null) {
                this.sceneInitializer.WaitForCompletion(this.name + sceneToLoad);
            }

            // Only one load runs at a time: this loop yields frames until the previous load's
            // callback clears the flag.
            while(this.waitingForSceneToLoad) {
                yield return null;
            }

            this.waitingForSceneToLoad = true;
            TSSceneManager.LoadScene(sceneToLoad, true, LoadSceneMode.Additive, onSceneLoaded: () => {
                if(this.sceneInitializer != null) {
                    this.sceneInitializer.Complete(this.name + sceneToLoad);
                }

                this.waitingForSceneToLoad = false;
            });
        }
    }
}
