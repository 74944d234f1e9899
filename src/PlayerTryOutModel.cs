using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Try-outs: a locked character or ride may be raced once. CurrentTryingOutIdentifier is the one
/// being tried in the current run; LatestTryingOutIdentifier stays until the offer to buy it has
/// been handled.
/// </summary>
[Serializable]
public class PlayerTryOutModel
{
	public List<PlayerTryOutData> triedOut = new List<PlayerTryOutData>();

	public ObscuredString CurrentTryingOutIdentifier = string.Empty;

	public string LatestTryingOutIdentifier;

	public bool IsComingBackFromTryoutSession;

	/// <summary>
	/// The selection that was active before the try-out.
	/// </summary>
	public ObscuredString previousIdentifier = string.Empty;

	public bool DidTryOutId(string identifier)
	{
		return triedOut.AnySafe(i => i.identifier == (ObscuredString)identifier);
	}

	/// <summary>
	/// Whether any item of the pack that holds this ride was tried out.
	/// </summary>
	public bool DidTryOutPackFromRideId(string rideIdentifier)
	{
		DataIAPPack pack;
		if (!GameController.DataSheet.IAPPacks.TryGetPackWithContent(rideIdentifier, out pack))
		{
			return false;
		}
		return triedOut.AnySafe(i => pack.ContainsContent(i.identifier));
	}

	/// <summary>
	/// Starts trying out tryOutIdentifier in place of selectedIdentifier. Refused (false) when it
	/// was tried out before.
	/// </summary>
	public bool TryOutIdentifier(string selectedIdentifier, string tryOutIdentifier)
	{
		if (string.IsNullOrEmpty(tryOutIdentifier) || DidTryOutId(tryOutIdentifier))
		{
			return false;
		}
		triedOut.Add(new PlayerTryOutData(tryOutIdentifier));
		previousIdentifier = selectedIdentifier;
		CurrentTryingOutIdentifier = tryOutIdentifier;
		LatestTryingOutIdentifier = tryOutIdentifier;
		IsComingBackFromTryoutSession = true;
		return true;
	}

	/// <summary>
	/// Ends the running try-out, if any: the selection it replaced is the main one again.
	/// </summary>
	public void EndTryOut()
	{
		if (string.IsNullOrEmpty(CurrentTryingOutIdentifier))
		{
			return;
		}
		if (!string.IsNullOrEmpty(previousIdentifier))
		{
			PlayerSkinSelectionModel selections = IdentifierUtil.IsRideId(CurrentTryingOutIdentifier) ? GameController.PlayerData.RideSkinSelections : GameController.PlayerData.CharacterSkinSelections;
			selections.SelectSkin(previousIdentifier);
		}
		CurrentTryingOutIdentifier = string.Empty;
		previousIdentifier = string.Empty;
	}

	/// <summary>
	/// Tried-out items of both; the state of the running try-out comes from primary.
	/// </summary>
	public static PlayerTryOutModel Merge(PlayerTryOutModel primary, PlayerTryOutModel secondary)
	{
		PlayerTryOutModel merged = new PlayerTryOutModel();
		merged.triedOut.AddRange(primary.triedOut);
		foreach (PlayerTryOutData data in secondary.triedOut)
		{
			if (!merged.DidTryOutId(data.identifier))
			{
				merged.triedOut.Add(data);
			}
		}
		merged.CurrentTryingOutIdentifier = primary.CurrentTryingOutIdentifier;
		merged.LatestTryingOutIdentifier = primary.LatestTryingOutIdentifier;
		merged.IsComingBackFromTryoutSession = primary.IsComingBackFromTryoutSession;
		merged.previousIdentifier = primary.previousIdentifier;
		return merged;
	}
}
