using UnityEngine;

/// <summary>
/// A racer in a multiplayer race: the ids of the player and of the character and ride raced with,
/// the shown name and, for Facebook users, the Facebook id and profile picture.
/// </summary>
public class MPPlayerObject
{
	public string PlayerId = string.Empty;
	public string PlayerName = string.Empty;
	public string CharId = string.Empty;
	public string RideId = string.Empty;

	/// <summary>
	/// Empty for players who are not Facebook users.
	/// </summary>
	public string FacebookId = string.Empty;

	/// <summary>
	/// Null until ReloadFacebookData found a picture.
	/// </summary>
	public Texture2D ProfilePicture { get; private set; }

	/// <summary>
	/// Takes the profile picture of this player's Facebook account. Only the account logged in on
	/// this device has its picture here (from the social network wrapper); other players keep
	/// theirs null, and the callers fall back to their default avatar.
	/// </summary>
	public void ReloadFacebookData()
	{
		if (string.IsNullOrEmpty(FacebookId))
		{
			ProfilePicture = null;
			return;
		}
		SocialNetworkWrapper socialWrapper = Singleton<SocialNetworkWrapper>.Instance;
		if (socialWrapper == null || !socialWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
		{
			return;
		}
		if (socialWrapper.GetIdentifierFromNetwork(TSSocialNetwork.Facebook) == FacebookId)
		{
			ProfilePicture = socialWrapper.GetProfilePictureFromNetwork(TSSocialNetwork.Facebook);
		}
	}
}
