/*
 * Builds an offer from a sheet row as its reward data plus a no-ads price; the parameterless
 * constructor leaves both at their defaults.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class DataSpecialOffer
{
	public DataReward RewardData;

	public URCurrency NoAdsCost;

	public DataSpecialOffer()
	{
	}

	public DataSpecialOffer(DataSpecialOfferRow datasheetRow)
	{
		RewardData = new DataReward(datasheetRow);
		NoAdsCost = datasheetRow.noAdsCost;
	}
}
