/*
 * Initializes each assigned TSEffectsGroup at start, skipping null entries. When a
 * SceneInitializer is set, Awake registers a wait under a fixed identifier. Start completes that
 * wait after the Init calls, holding scene initialization open until then.
 */
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;

public class EffectsgroupLoader : MonoBehaviour
{
    [SerializeField]
    private SceneInitializer sceneInitializer;

    private const string C_sceneInitializerIdentifier = "EffectsgroupLoader";

    [SerializeField]
    private List<TSEffectsGroup> effectGroups = new List<TSEffectsGroup>();

    private void Awake()
    {
        if (this.sceneInitializer != null)
        {
            this.sceneInitializer.WaitForCompletion("EffectsgroupLoader");
        }
    }

    private IEnumerator Start()
    {
        int nrOfEffectGroups = this.effectGroups.Count;
        for (int i = 0; i < nrOfEffectGroups; i++)
        {
            TSEffectsGroup effectsGroup = this.effectGroups[i];
            if (effectsGroup != null)
            {
                effectsGroup.Init();
            }
        }
        // Yields one frame after the Init calls before reporting completion.
        yield return null;
        if (this.sceneInitializer != null)
        {
            this.sceneInitializer.Complete("EffectsgroupLoader");
        }
        yield break;
    }
}
