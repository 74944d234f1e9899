/*
 * Animates one stat row's bars and number toward a new upgrade level and recommended value, and
 * can update the upgrade buttons. UpdateBlocks sets the labels and buttons, then restarts
 * StartBlockFillRoutine. That routine stops earlier animations and runs three bar fills plus a
 * counting text, each stepping one unit per blockFillrateDelay of real time. currentStatvalue and
 * currentRecommendedValue hold where the last completed animation ended, so the next animation
 * starts from there.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StatBlocksContainer : MonoBehaviour
{
	private enum ValueState
	{
		BELOW_TARGET = -1,
		EQUAL,
		ABOVE_TARGET
	}

	[Header("Texts")]
	[SerializeField]
	private Text textStatName;

	[SerializeField]
	private Text textExtraValue;

	[SerializeField]
	private Text textUpgradePrice;

	[SerializeField]
	private Text textEnoughValue;

	[SerializeField]
	private Text textMissingValue;

	[Header("Images")]
	[SerializeField]
	private Image enoughStat;

	[SerializeField]
	private Image extraStat;

	[SerializeField]
	private Image missingStat;

	[Header("Settings")]
	[SerializeField]
	private bool hasButtonsToUpdate;

	[Header("Gameobjects")]
	[SerializeField]
	private GameObject objectUpgradeNotOwned;

	[SerializeField]
	private GameObject objectUpgradeOwned;

	[SerializeField]
	private GameObject objectUpgradeMax;

	[SerializeField]
	private GameObject objectUpgradeNotMax;

	[SerializeField]
	private GameObject objectUpgradeFree;

	[SerializeField]
	private GameObject objectRecommendedAlert;

	[SerializeField]
	private GameObject objectGoldPrizeContainer;

	[SerializeField]
	private GameObject coinIcon;

	private Coroutine fillingBlocksRoutine;

	private Coroutine enoughFillRoutine;

	private Coroutine missingFillRoutine;

	private Coroutine extraFillRoutine;

	private Coroutine textUpdateRoutine;

	private int currentStatvalue;

	private int currentRecommendedValue;

	private float blockFillrateDelay = 0.03f;

	public void UpdateBlocks(string statName, int currentUpgradeLevel, int goldUpgradeCost, int recommendedStatValue, bool playerOwned, bool isAdUpgradeable)
	{
		// Coroutines cannot start on an inactive object, so updates made while the object is
		// hidden are dropped.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		bool active = isAdUpgradeable;
		// During the tutorial the ad option is hidden, so the price shows as gold.
		if (Tutorial.IsActive)
		{
			active = false;
		}
		textStatName.text = statName;
		if (hasButtonsToUpdate)
		{
			int goldCost = goldUpgradeCost;
			if (objectGoldPrizeContainer != null)
			{
				objectGoldPrizeContainer.SetActive(goldCost != 0);
			}
			coinIcon.SetActive(!active);
			// The gold cost is shown only when it is positive and no ad option is available.
			// Otherwise the translated earn label is shown; for example, a cost of 0 shows the
			// label.
			textUpgradePrice.text = ((goldCost > 0 && !active) ? goldCost.ToString() : TSLocalization.GetTranslation("common_monotize_earn_btn"));
			objectUpgradeNotOwned.SetActive(!playerOwned);
			objectUpgradeOwned.SetActive(playerOwned);
			bool hasMaxStats = currentUpgradeLevel >= Constants.C_TotalStatCount;
			UpdateButtons(hasMaxStats, active);
		}
		if (fillingBlocksRoutine != null)
		{
			StopCoroutine(fillingBlocksRoutine);
			fillingBlocksRoutine = null;
		}
		fillingBlocksRoutine = StartCoroutine(StartBlockFillRoutine(currentUpgradeLevel, recommendedStatValue));
	}

	private void UpdateButtons(bool hasMaxStats, bool adIsAvailable)
	{
		objectUpgradeMax.SetActive(hasMaxStats);
		// Max level takes priority; below max, ad availability decides between the free and paid
		// objects. This also hides the gold container at max, overriding the cost check above.
		objectUpgradeNotMax.SetActive(!adIsAvailable && !hasMaxStats);
		objectUpgradeFree.SetActive(adIsAvailable && !hasMaxStats);
		if (objectGoldPrizeContainer != null)
		{
			objectGoldPrizeContainer.SetActive(!hasMaxStats);
		}
	}

	private IEnumerator StartBlockFillRoutine(int targetStatValue, int recommendedStatValue)
	{
		// The enough bar goes to the smaller of level and recommendation, the missing bar to the
		// recommendation and the extra bar to the level. For example, level 7 with recommendation
		// 5 fills enough to 5, missing to 5 and extra to 7.
		int targetYellow = Mathf.Min(targetStatValue, recommendedStatValue);
		int currentYellow = Mathf.Min(currentStatvalue, currentRecommendedValue);
		int currentRed = currentRecommendedValue;
		int currentGreen = currentStatvalue;
		// Each unit fills 5% of a bar, so level 7 gives fillAmount 0.35 and 20 units fill a bar.
		float stepFill = 0.05f;
		if (enoughFillRoutine != null)
		{
			StopCoroutine(enoughFillRoutine);
		}
		if (missingFillRoutine != null)
		{
			StopCoroutine(missingFillRoutine);
		}
		if (extraFillRoutine != null)
		{
			StopCoroutine(extraFillRoutine);
		}
		if (textUpdateRoutine != null)
		{
			StopCoroutine(textUpdateRoutine);
		}
		enoughFillRoutine = StartCoroutine(FillRoutine(enoughStat, currentYellow, targetYellow, stepFill, blockFillrateDelay));
		missingFillRoutine = StartCoroutine(FillRoutine(missingStat, currentRed, recommendedStatValue, stepFill, blockFillrateDelay));
		extraFillRoutine = StartCoroutine(FillRoutine(extraStat, currentGreen, targetStatValue, stepFill, blockFillrateDelay));
		textUpdateRoutine = StartCoroutine(UpdateTextRoutine(currentGreen, targetStatValue, recommendedStatValue, blockFillrateDelay));
		// Yielding a Coroutine waits until it finishes, so the stored values change only after all
		// four animations end. All four step at the same rate, so the longest distance sets the
		// total time.
		yield return enoughFillRoutine;
		yield return missingFillRoutine;
		yield return extraFillRoutine;
		yield return textUpdateRoutine;
		currentStatvalue = targetStatValue;
		currentRecommendedValue = recommendedStatValue;
		if (hasButtonsToUpdate)
		{
			// The alert shows while the recommendation exceeds the current level.
			bool active = recommendedStatValue > targetStatValue;
			objectRecommendedAlert.SetActive(active);
		}
	}

	private void SetTextValue(string val, ValueState state)
	{
		// Nothing happens unless all three value texts are assigned. When they are, exactly one of
		// them is shown, matching the state.
		if (!(textEnoughValue == null) && !(textExtraValue == null) && !(textMissingValue == null))
		{
			textEnoughValue.gameObject.SetActive(state == ValueState.EQUAL);
			textExtraValue.gameObject.SetActive(state == ValueState.ABOVE_TARGET);
			textMissingValue.gameObject.SetActive(state == ValueState.BELOW_TARGET);
			if (state == ValueState.EQUAL)
			{
				textEnoughValue.text = val;
			}
			else if (state == ValueState.ABOVE_TARGET)
			{
				textExtraValue.text = val;
			}
			else if (state == ValueState.BELOW_TARGET)
			{
				textMissingValue.text = val;
			}
		}
	}

	private IEnumerator FillRoutine(Image bar, int startValue, int endValue, float stepFill, float delay)
	{
		// Moves one unit per step toward endValue. When start equals end the bar is not touched.
		// For example, 3 to 5 sets 0.20 and then 0.25.
		while (startValue != endValue)
		{
			if (endValue > startValue)
			{
				startValue++;
			}
			else
			{
				startValue--;
			}
			bar.fillAmount = startValue * stepFill;
			// Real-time waits keep the animation running while timeScale is 0.
			yield return CoroutineUtil.WaitForSecondsRealtime(delay);
		}
	}

	private IEnumerator UpdateTextRoutine(int currentValue, int targetValue, int recommendedValue, float delay)
	{
		while (currentValue != targetValue)
		{
			if (targetValue > currentValue)
			{
				currentValue++;
			}
			else
			{
				currentValue--;
			}
			// The first value shown is one step past the start. For example, 4 to 6 with
			// recommendation 5 shows 5 as enough and then 6 as extra.
			SetTextValue(currentValue.ToString(), GetValueStateForValues(currentValue, recommendedValue));
			yield return CoroutineUtil.WaitForSecondsRealtime(delay);
		}
	}

	/// <summary>
	/// Compares current against the recommendation: below it is BELOW_TARGET, above it is
	/// ABOVE_TARGET and equal is EQUAL.
	/// </summary>
	private static ValueState GetValueStateForValues(int current, int target)
	{
		if (target > current)
		{
			return ValueState.BELOW_TARGET;
		}
		if (target < current)
		{
			return ValueState.ABOVE_TARGET;
		}
		return ValueState.EQUAL;
	}
}
