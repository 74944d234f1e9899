using System;
using System.Collections.Generic;

/// <summary>
/// The data sheet in the form the game reads it: one model per sheet tab, built from a
/// RawDataSheet. It is saved and loaded whole with JsonUtility, so every model is a public field.
/// </summary>
[Serializable]
public class ParsedDataSheet
{
	public int versionNumber;

	public string gameVersion;

	public string identifier;

	public DataLevelModel Levels = new DataLevelModel();

	public DataCharacterModel Characters = new DataCharacterModel();

	public DataRideModel Rides = new DataRideModel();

	public DataTrackPieceModel TrackPieces = new DataTrackPieceModel();

	public DataRewardsModel Rewards = new DataRewardsModel();

	public DataDestructableModel Destructables = new DataDestructableModel();

	public DataSettingsModel Settings = new DataSettingsModel();

	public DataCooldownTimeModel CooldownTimes = new DataCooldownTimeModel();

	public DataPrizeWheelModel PrizeWheel = new DataPrizeWheelModel();

	public DataUserLevelModel UserLevels = new DataUserLevelModel();

	public DataPowerupsModel Powerups = new DataPowerupsModel();

	public DataStoreItemModel StoreItems = new DataStoreItemModel();

	public DataIAPPackModel IAPPacks = new DataIAPPackModel();

	public DataDailyQuestGrandPrizeModel DailyQuestGrandPrize = new DataDailyQuestGrandPrizeModel();

	public DataDailyChallengeRewardModel DailyChallengeRewards = new DataDailyChallengeRewardModel();

	public DataQuestModel QuestModel = new DataQuestModel();

	public DataSpecialOfferModel SpecialOfferModel = new DataSpecialOfferModel();

	public ParsedDataSheet()
	{
	}

	/// <summary>
	/// A tab missing from the raw sheet gives an empty model.
	/// </summary>
	public ParsedDataSheet(RawDataSheet raw)
	{
		versionNumber = raw.SheetVersionValue;
		gameVersion = raw.GameVersionValue;
		identifier = raw.IdentifierValue;
		Levels = new DataLevelModel(Convert(raw.Levels, r => new DataLevel(r)));
		Characters = new DataCharacterModel(Convert(raw.Characters, r => new DataCharacter(r)));
		Rides = new DataRideModel(Convert(raw.Rides, r => new DataRide(r)));
		TrackPieces = new DataTrackPieceModel(Convert(raw.TrackPieces, r => new DataTrackPiece(r)));
		Rewards = new DataRewardsModel(Convert(raw.Rewards, r => new DataRewards(r)));
		Destructables = new DataDestructableModel(Convert(raw.Destructables, r => new DataDestructable(r)));
		Settings = new DataSettingsModel(Convert(raw.Settings, r => new DataSetting(r)));
		CooldownTimes = new DataCooldownTimeModel(Convert(raw.CooldownTimes, r => new DataCooldownTime(r)));
		PrizeWheel = new DataPrizeWheelModel(Convert(raw.PrizeWheel, r => new DataPrizeWheel(r)));
		UserLevels = new DataUserLevelModel(Convert(raw.UserLevels, r => new DataUserLevel(r)));
		Powerups = new DataPowerupsModel(Convert(raw.Powerups, r => new DataPowerup(r)));
		StoreItems = new DataStoreItemModel(Convert(raw.StoreItems, r => new DataStoreItem(r)));
		IAPPacks = new DataIAPPackModel(Convert(raw.Packs, r => new DataIAPPack(r)));
		DailyQuestGrandPrize = new DataDailyQuestGrandPrizeModel(Convert(raw.DailyQuestGrandPrize, r => new DataDailyQuestGrandPrize(r)));
		DailyChallengeRewards = new DataDailyChallengeRewardModel(Convert(raw.DailyChallengeRewards, r => new DataDailyChallengeReward(r)));
		QuestModel = new DataQuestModel(Convert(raw.DailyQuests, r => new DataQuest(r)));
		SpecialOfferModel = new DataSpecialOfferModel(Convert(raw.SpecialOfferItems, r => new DataSpecialOfferRow(r)));
	}

	private static List<TParsed> Convert<TRaw, TParsed>(List<TRaw> rows, Func<TRaw, TParsed> parse)
	{
		List<TParsed> parsed = new List<TParsed>();
		if (rows != null)
		{
			foreach (TRaw row in rows)
			{
				parsed.Add(parse(row));
			}
		}
		return parsed;
	}
}
