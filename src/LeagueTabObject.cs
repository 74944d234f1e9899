using UnityEngine;

/// <summary>
/// A league's tab or icon in the daily challenge screen: the object shown while its league is the
/// selected (or highlighted) one, and the object shown otherwise.
/// </summary>
public class LeagueTabObject : MonoBehaviour
{
	[SerializeField]
	private DailyChallengeLeague league;

	[SerializeField]
	private GameObject activeTab;

	[SerializeField]
	private GameObject inactiveTab;

	public DailyChallengeLeague League
	{
		get { return league; }
	}

	public GameObject ActiveTab
	{
		get { return activeTab; }
	}

	public GameObject InactiveTab
	{
		get { return inactiveTab; }
	}
}
