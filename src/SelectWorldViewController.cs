using System.Collections.Generic;
using TSGUI;
using UnityEngine;

/// <summary>
/// Picks the world (its background and track look) of a user created level. From the menu's
/// create flow (Menu_Create) the chosen world opens the level editor on a new level; inside the
/// editor (Level_Editor) the level being edited is saved and reopened in the chosen world. World 1
/// is always open, another world once the player has opened one of its levels on the world map.
/// </summary>
public class SelectWorldViewController : TSViewController
{
	[SerializeField]
	private SelectWorldType selectWorldType = SelectWorldType.Menu_Create;

	[Tooltip("One lock icon a world, in world order (the first is world 1); shown while that world is closed.")]
	[SerializeField]
	private List<GameObject> worldLockIcons = new List<GameObject>();

	private bool ignoreButtons;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);

		ignoreButtons = false;
		RefreshWorldLocks();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		UREvents.SetCurrentScreen("Select World");
	}

	/// <summary>
	/// World 1 is always open. Another world is open when the data sheet has levels in it and the
	/// player has opened one of them.
	/// </summary>
	public bool IsWorldAvailable(int worldIndex)
	{
		if (worldIndex == 1)
		{
			return true;
		}

		if (worldIndex < 1 || DataSheet == null || PlayerData == null)
		{
			return false;
		}

		return DataSheet.Levels.GetLevelCountForWorld(worldIndex) > 0 && PlayerData.WorldmapUnlocks.HasUnlockedWorld(worldIndex);
	}

	/// <summary>
	/// A world button: worldIndex is 1 for the first world. A closed world tells the player to play
	/// on; an open one is taken.
	/// </summary>
	public void OnWorldButtonClick(int worldIndex)
	{
		if (ignoreButtons)
		{
			return;
		}

		if (NavigationController != null && NavigationController.IsInTransition)
		{
			return;
		}

		if (!IsWorldAvailable(worldIndex))
		{
			PopupUtil.Show(PopupUtil.POPUP_PLAY_LEVEL);
			return;
		}

		ignoreButtons = true;
		PlayerData.SelectedWorldIndex = worldIndex;

		switch (selectWorldType)
		{
			case SelectWorldType.Menu_Create:
				// A new level: the editor starts from the template track.
				PlayerData.selectedLocalTrackName = null;
				PlayerData.userCreatedSource = NavigateToType.LevelCreator_Create;
				break;

			case SelectWorldType.Level_Editor:
				LevelEditorViewController editor = FindObjectOfType<LevelEditorViewController>();
				if (editor != null)
				{
					// Saved under its name, which the reopened editor loads.
					editor.SaveTrack();
				}
				break;
		}

		Singleton<GameController>.Instance.SavePlayerData();
		Singleton<GameController>.Instance.LoadGameEditorScene(true, true);
	}

	private void RefreshWorldLocks()
	{
		for (int i = 0; i < worldLockIcons.Count; i++)
		{
			if (worldLockIcons[i] != null)
			{
				worldLockIcons[i].SetActive(!IsWorldAvailable(i + 1));
			}
		}
	}
}
