/*
 * Keeps one persistent manager object that owns the sheet models and exposes typed models through
 * static properties. The first access to Instance loads the manager prefab from Resources and
 * instantiates it. Its Awake registers the singleton, keeps it across scene loads and loads every
 * model in two passes. The loading passes use the serialized models list, while the static
 * properties return separately serialized references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataSheetManager : MonoBehaviour
{
	private static DataSheetManager instance;

	public List<BaseDataSheetModel> models;

	[SerializeField]
	private DailyBonusModel DailyBonusModelInternal;

	[SerializeField]
	private AchievementModel AchievementModelInternal;

	[SerializeField]
	private RewardDataModel RewardDataModelInternal;

	[SerializeField]
	private DailyDistanceChallengeModel DailyDistanceChallengeModelInternal;

	[SerializeField]
	private DailyScoreChallengeModel DailyScoreChallengeModelInternal;

	[SerializeField]
	private SpecialUpgradeModel SpecialUpgradeModelInternal;

	[SerializeField]
	private SpeedUpgradeModel SpeedUpgradeModelInternal;

	[SerializeField]
	private AccelerationUpgradeModel AccelerationUpgradeModelInternal;

	[SerializeField]
	private BalanceUpgradeModel BalanceUpgradeModelInternal;

	[SerializeField]
	private BoostUpgradeModel BoostUpgradeModelInternal;

	[SerializeField]
	private StrengthUpgradeModel StrengthUpgradeModelInternal;

	/// <summary>
	/// Goes through Instance, so checking it creates the manager when none exists yet.
	/// </summary>
	public static bool Exists
	{
		get
		{
			return Instance != null;
		}
	}

	/// <summary>
	/// After instantiating, returns whatever the new copy's Awake stored in instance.
	/// </summary>
	public static DataSheetManager Instance
	{
		get
		{
			if (instance == null)
			{
				UnityEngine.Object.Instantiate(Resources.Load<DataSheetManager>("DataSheetObjects/DataSheetManager"));
			}
			return instance;
		}
	}

	private void Awake()
	{
		// A second copy removes only this component and leaves its game object in place.
		if (instance != null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// Every model builds its record dictionary before any model parses, so parsing may look up
		// records in any model.
		for (int i = 0; i < models.Count; i++)
		{
			models[i].LoadBaseRawData();
		}
		for (int j = 0; j < models.Count; j++)
		{
			models[j].LoadRawData();
		}
	}

	/// <summary>
	/// Rebuilds each model, validates it, then clears the parsed records, so afterwards the models
	/// hold no records until loaded again.
	/// </summary>
	public void ValidateDatasheetValues()
	{
		for (int i = 0; i < models.Count; i++)
		{
			models[i].LoadBaseRawData();
		}
		for (int j = 0; j < models.Count; j++)
		{
			models[j].ValidateValues();
		}
		for (int k = 0; k < models.Count; k++)
		{
			models[k].ClearData();
		}
	}

	public static DailyBonusModel DailyBonusModel
	{
		get
		{
			return Instance.DailyBonusModelInternal;
		}
	}

	public static AchievementModel AchievementModel
	{
		get
		{
			return Instance.AchievementModelInternal;
		}
	}

	public static RewardDataModel RewardDataModel
	{
		get
		{
			return Instance.RewardDataModelInternal;
		}
	}

	public static DailyDistanceChallengeModel DailyDistanceChallengeModel
	{
		get
		{
			return Instance.DailyDistanceChallengeModelInternal;
		}
	}

	public static DailyScoreChallengeModel DailyScoreChallengeModel
	{
		get
		{
			return Instance.DailyScoreChallengeModelInternal;
		}
	}

	public static SpecialUpgradeModel SpecialUpgradeModel
	{
		get
		{
			return Instance.SpecialUpgradeModelInternal;
		}
	}

	public static SpeedUpgradeModel SpeedUpgradeModel
	{
		get
		{
			return Instance.SpeedUpgradeModelInternal;
		}
	}

	public static AccelerationUpgradeModel AccelerationUpgradeModel
	{
		get
		{
			return Instance.AccelerationUpgradeModelInternal;
		}
	}

	public static BalanceUpgradeModel BalanceUpgradeModel
	{
		get
		{
			return Instance.BalanceUpgradeModelInternal;
		}
	}

	public static BoostUpgradeModel BoostUpgradeModel
	{
		get
		{
			return Instance.BoostUpgradeModelInternal;
		}
	}

	public static StrengthUpgradeModel StrengthUpgradeModel
	{
		get
		{
			return Instance.StrengthUpgradeModelInternal;
		}
	}
}
