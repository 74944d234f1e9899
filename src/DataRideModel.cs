/*
 * Holds every ride row and answers lookups against the rides flagged available, which are gathered
 * lazily into a cached list. Most lookups go through GetRideByIdentifier and give a neutral value
 * (0, empty string, Default, false) when the identifier is unknown. The reward helpers combine the
 * sheet with player unlock data from GameController. They skip rides that are excluded from
 * rewards, sold through an in-app purchase, part of a pack or already owned. Several of them read
 * GameController.DataSheet.Rides rather than this instance, so they follow whatever model the game
 * controller holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using static RawDataSheet;
using UnityEngine;

[Serializable]
public class DataRideModel
{
	/// <summary>
	/// Cache filled by AvailableRides in the same order as rides.
	/// </summary>
	private List<DataRide> availableRides = new List<DataRide>();

	public List<DataRide> rides = new List<DataRide>();

	public DataRideModel()
	{
	}

	public DataRideModel(List<DataRide> data)
	{
		rides = data;
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	/// <summary>
	/// Fills the cache only while it is empty, so edits to rides are not picked up once it holds
	/// anything. With no available ride it stays empty and the scan repeats on every call.
	/// </summary>
	public List<DataRide> AvailableRides
	{
		get
		{
			if (availableRides.Count == 0)
			{
				for (int i = 0; i < rides.Count; i++)
				{
					DataRide dataRide = rides[i];
					if (dataRide.available)
					{
						availableRides.Add(dataRide);
					}
				}
			}
			return availableRides;
		}
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException when no ride is available.
	/// </summary>
	public DataRide First
	{
		get
		{
			return AvailableRides[0];
		}
	}

	public DataRide GetRideByIdentifier(string identifier)
	{
		return AvailableRides.FindSafe((DataRide i) => i.identifier == identifier);
	}

	public bool IsRide(string identifier)
	{
		return AvailableRides.AnySafe((DataRide i) => i.identifier == identifier);
	}

	/// <summary>
	/// List.Find returns null when nothing matches, which makes the result false.
	/// </summary>
	public bool TryGetRide(string identifier, out DataRide dataRide)
	{
		dataRide = AvailableRides.Find((DataRide i) => i.identifier == identifier);
		return dataRide != null;
	}

	public int GetDiamondCost(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		if (rideByIdentifier == null)
		{
			return 0;
		}
		return rideByIdentifier.diamondCost;
	}

	public string GetSmallImagePath(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		if (rideByIdentifier == null)
		{
			return string.Empty;
		}
		return rideByIdentifier.GetSmallImagePath();
	}

	public string GetLargeImagePath(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		if (rideByIdentifier == null)
		{
			return string.Empty;
		}
		return rideByIdentifier.GetLargeImagePath();
	}

	public bool HasRide(string identifier)
	{
		return GetRideByIdentifier(identifier) != null;
	}

	/// <summary>
	/// Adds one entry per identifier, in order, keeping misses as whatever the lookup returned, so
	/// the result length always equals identifiers.Length.
	/// </summary>
	public List<DataRide> GetRidesById(string[] identifiers)
	{
		if (identifiers == null)
		{
			return new List<DataRide>();
		}
		List<DataRide> list = new List<DataRide>(identifiers.Length);
		for (int i = 0; i < identifiers.Length; i++)
		{
			list.Add(GetRideByIdentifier(identifiers[i]));
		}
		return list;
	}

	public ShadingType GetOverrideMaterialForIdentfier(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		if (rideByIdentifier == null)
		{
			return ShadingType.Default;
		}
		return rideByIdentifier.shadingType;
	}

	/// <summary>
	/// A gold unlock level of zero marks rides that start unlocked.
	/// </summary>
	public List<DataRide> GetUnlockedByDefault()
	{
		List<DataRide> list = new List<DataRide>();
		int count = AvailableRides.Count;
		for (int i = 0; i < count; i++)
		{
			DataRide dataRide = AvailableRides[i];
			if (dataRide.goldUnlockLevel == 0)
			{
				list.Add(dataRide);
			}
		}
		return list;
	}

	public bool IsCompatibleWithGhostShader(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		return rideByIdentifier != null && !rideByIdentifier.incompatibleGhost;
	}

	public string GetLocalizedNameForRide(string identifier)
	{
		DataRide rideByIdentifier = GetRideByIdentifier(identifier);
		if (rideByIdentifier == null)
		{
			return string.Empty;
		}
		return TSLocalization.GetTranslation(rideByIdentifier.GetTranslationKey(), true);
	}

	public List<DataRide> GetRidesByIAP(string iap)
	{
		List<DataRide> list = new List<DataRide>();
		int count = AvailableRides.Count;
		for (int i = 0; i < count; i++)
		{
			DataRide dataRide = AvailableRides[i];
			// The argument is wrapped in ObscuredString before being compared with the stored
			// value.
			if (dataRide.iap == (ObscuredString)iap)
			{
				list.Add(dataRide);
			}
		}
		return list;
	}

	public DataRide GetFirstRideByIAP(string iap)
	{
		int count = AvailableRides.Count;
		for (int i = 0; i < count; i++)
		{
			DataRide dataRide = AvailableRides[i];
			if (dataRide.iap == (ObscuredString)iap)
			{
				return dataRide;
			}
		}
		return null;
	}

	/// <summary>
	/// Candidates are rides not excluded from rewards and not yet unlocked by the player, plus the
	/// current one. Once the current ride is found at index i, a random index from i+1 to the end
	/// is drawn: with five candidates and the current at 1, Random.Range(2, 5) gives 2, 3 or 4. If
	/// the current ride is last, the draw returns Count and the current ride is kept. If it is not
	/// in the list, the last candidate is returned, or null when the list is empty.
	/// </summary>
	public DataRide GetRecommendedRideForDailyChallenge(string currentIdentifier)
	{
		DataRide dataRide = null;
		List<DataRide> list = DataSheet.Rides.AvailableRides.Where((DataRide ride) => (!ride.excludeReward && !PlayerData.RideUnlocks.HasUnlocked(ride.identifier)) || ride.identifier == currentIdentifier).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			dataRide = list[i];
			if (!dataRide.identifier.Equals(currentIdentifier))
			{
				continue;
			}
			int max = UnityEngine.Random.Range(i + 1, list.Count);
			if (max < list.Count)
			{
				dataRide = list[max];
			}
			break;
		}
		return dataRide;
	}

	/// <summary>
	/// Starts from the ride recommended for the player's last unlocked level and walks forward to
	/// the first ride that can still be given away.
	/// </summary>
	public DataRide GetNextAvailableFreeRideReward()
	{
		int lastUnlockedLevelBasedOnPlayerLevelAndScores = PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores();
		string recommendedRideById = DataSheet.Levels.GetRecommendedRideById(lastUnlockedLevelBasedOnPlayerLevelAndScores);
		string nextRideUnlockRecursive = GetNextRideUnlockRecursive(recommendedRideById);
		if (string.IsNullOrEmpty(nextRideUnlockRecursive))
		{
			return null;
		}
		return GetRideByIdentifier(nextRideUnlockRecursive);
	}

	/// <summary>
	/// Scans the available rides only up to the second last, so the final ride is never matched and
	/// reaching it gives null. When the matched ride is owned, excluded, sold by in-app purchase or
	/// in a pack, the search restarts from the top with the next ride's identifier. Example with
	/// rides a, b, c, d, starting at b: b is owned and c has an in-app purchase, so the call for d
	/// ends with i at 3, equal to Count - 1, and returns null.
	/// </summary>
	private string GetNextRideUnlockRecursive(string rideIdentifier)
	{
		int i = 0;
		while (i < DataSheet.Rides.AvailableRides.Count - 1)
		{
			DataRide dataRide = DataSheet.Rides.AvailableRides[i];
			if (!(dataRide.identifier == rideIdentifier))
			{
				i++;
				continue;
			}
			PlayerRideUnlock rideById = PlayerData.RideUnlocks.GetRideById(rideIdentifier);
			if (rideById != null)
			{
				return GetNextRideUnlockRecursive(DataSheet.Rides.AvailableRides[i + 1].identifier);
			}
			if (dataRide.excludeReward)
			{
				return GetNextRideUnlockRecursive(DataSheet.Rides.AvailableRides[i + 1].identifier);
			}
			if (!string.IsNullOrEmpty(dataRide.iap))
			{
				return GetNextRideUnlockRecursive(DataSheet.Rides.AvailableRides[i + 1].identifier);
			}
			if (DataSheet.IAPPacks.IsPartOfPack(rideIdentifier))
			{
				return GetNextRideUnlockRecursive(DataSheet.Rides.AvailableRides[i + 1].identifier);
			}
			return rideIdentifier;
		}
		// With no available rides at all, i stays 0, which differs from -1, so the given
		// identifier comes back unchanged.
		if (i == DataSheet.Rides.AvailableRides.Count - 1)
		{
			return null;
		}
		return rideIdentifier;
	}

	/// <summary>
	/// Compares the player's upgrade level for each stat of this ride with the level's
	/// recommendation, and all three must pass.
	/// </summary>
	public bool CheckRecommendedStats(string identifier, int levelIndex)
	{
		int accelerationLevel = PlayerData.RideUnlocks.GetAccelerationRecord(identifier).upgradeLevel;
		int speedLevel = PlayerData.RideUnlocks.GetSpeedRecord(identifier).upgradeLevel;
		int strengthLevel = PlayerData.RideUnlocks.GetStrengthRecord(identifier).upgradeLevel;
		int recommendedAccelerationById = DataSheet.Levels.GetRecommendedAccelerationById(levelIndex);
		int recommendedSpeedById = DataSheet.Levels.GetRecommendedSpeedById(levelIndex);
		int recommendedStrengthById = DataSheet.Levels.GetRecommendedStrengthById(levelIndex);
		bool hasAcceleration = HasEnough(accelerationLevel, recommendedAccelerationById);
		bool hasSpeed = HasEnough(speedLevel, recommendedSpeedById);
		bool hasStrength = HasEnough(strengthLevel, recommendedStrengthById);
		if (!hasAcceleration || !hasStrength)
		{
			return false;
		}
		return hasSpeed;
	}

	/// <summary>
	/// Fails when some i below both recommendedValue and Constants.C_TotalStatCount has rideValue -
	/// i &lt;= 0. So it passes once rideValue reaches the smaller of the two. Ride 2 against 3
	/// fails at i = 2, while ride 3 against 3 passes. A recommendation of 0 or less always passes.
	/// </summary>
	private static bool HasEnough(int rideValue, int recommendedValue)
	{
		bool result = true;
		for (int i = 0; i < Constants.C_TotalStatCount; i++)
		{
			bool isMissing = false;
			int levelsLeft = rideValue - i;
			if (levelsLeft <= 0 && i < recommendedValue)
			{
				isMissing = true;
			}
			if (isMissing)
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns -1 when the identifier is not among the available rides.
	/// </summary>
	public int GetRideIndexById(string identifier)
	{
		int count = AvailableRides.Count;
		for (int i = 0; i < count; i++)
		{
			if (AvailableRides[i].identifier == identifier)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// An index past the end gives null; a negative index throws.
	/// </summary>
	public string GetRideIdByIndex(int index)
	{
		if (index < AvailableRides.Count)
		{
			return AvailableRides[index].identifier;
		}
		return null;
	}

	/// <summary>
	/// Picks the first ride in list order that is free to give (not excluded, no in-app purchase,
	/// not in a pack) and has no player unlock record. Returns null when none is left.
	/// </summary>
	public string GetNextLockedRideIdentifierForChestReward()
	{
		int count = AvailableRides.Count;
		for (int i = 0; i < count; i++)
		{
			DataRide dataRide = AvailableRides[i];
			if (dataRide.available && !dataRide.excludeReward && string.IsNullOrEmpty(dataRide.iap) && !DataSheet.IAPPacks.IsPartOfPack(dataRide.identifier))
			{
				PlayerRideUnlock rideById = PlayerData.RideUnlocks.GetRideById(dataRide.identifier);
				if (rideById == null)
				{
					return dataRide.identifier;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Anything not recognised as a ride identifier, or missing from the sheet, counts as excluded,
	/// as do rides sold by in-app purchase.
	/// </summary>
	internal bool RideIsExcludedFromReward(string rideIdentifier)
	{
		if (!IdentifierUtil.IsRideId(rideIdentifier))
		{
			return true;
		}
		DataRide rideByIdentifier = DataSheet.Rides.GetRideByIdentifier(rideIdentifier);
		return rideByIdentifier == null || rideByIdentifier.excludeReward || !string.IsNullOrEmpty(rideByIdentifier.iap);
	}

	public bool RideHasSuperTurboEffects(string rideIdentifier)
	{
		if (!IdentifierUtil.IsRideId(rideIdentifier))
		{
			return false;
		}
		DataRide rideByIdentifier = DataSheet.Rides.GetRideByIdentifier(rideIdentifier);
		return rideByIdentifier != null && rideByIdentifier.superTurboEffect;
	}
}
