/*
 * Base for a UI panel that plays effect groups as it appears and disappears. ShowRoutine waits one
 * frame, then marks the view as showing and plays its in effects; Hide clears the flag and plays
 * the out effects; each does nothing if the view is already in that state. DisableGameObject
 * clears the flag and deactivates the object without playing any effects. The nested description
 * pairs a stat title with its current value and increase, for subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public abstract class BoostView : MonoBehaviour
{
    [System.Serializable]
    protected class StatUpgradeDescription
    {
        public GameObject container;
        public Text textTitle;
        public Text textCurrentValue;
        public Text textAddedValue;

        public void SetTitle(string newTitle)
        {
            if (container != null)
            {
                // The row is shown only for a non-empty title, so passing null or "" hides the
                // whole stat.
                container.SetActive(!string.IsNullOrEmpty(newTitle));
            }
            if (textTitle != null)
            {
                textTitle.text = newTitle;
            }
        }

        public void SetValues(float currentValue, float newValue)
        {
            // Example: current 3 and new 5 show "3" and "+2"; equal values leave the added text
            // blank.
            float addedValue = newValue - currentValue;
            if (textCurrentValue != null)
            {
                textCurrentValue.text = currentValue.ToString();
            }
            if (textAddedValue != null)
            {
                if (addedValue != 0)
                {
                     textAddedValue.text = "+" + addedValue.ToString();
                }
                else
                {
                    textAddedValue.text = string.Empty;
                }
            }
        }
    }

    protected PlayerData PlayerData { get { return GameController.PlayerData; } }
    protected ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    protected ResourceLoader ResourceLoader { get { return Singleton<ResourceLoader>.Instance; } }

    [SerializeField]
    protected List<TSEffectsGroup> inEffects;
    [SerializeField]
    protected List<TSEffectsGroup> outEffects;

    public bool IsShowing { get; protected set; }

    protected virtual IEnumerator ShowRoutine()
    {
        if (!IsShowing)
        {
            // The flag flips only after this one-frame wait, so a Hide called within that frame
            // still sees the view as hidden and does nothing.
            yield return null;
            IsShowing = true;
            for (int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].Play();
            }
        }
        yield break;
    }

	public virtual void Hide ()
	{
		if (IsShowing)
		{
			IsShowing = false;
            for (int i = 0; i < outEffects.Count; i++)
            {
                outEffects[i].Play();
            }
		}
	}

    public void DisableGameObject()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }
}
