using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Tests.Support;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Editor
{
	/// <summary>
	/// The level creator's screens of the main menu as the scene holds them, opened the way the
	/// game leaves the editor for the menu: the top rated and new lists (each a screen with its list
	/// handler, scroller and cell prefab), the download-by-code screen with its input field, the tab
	/// bar and the popups, in the menu's navigation with the chosen screen shown. The ride
	/// selection the screens hand a level on to belongs to another part of the menu: it stands here
	/// in a holder that is not shown, so only its place in the navigation counts.
	/// </summary>
	public sealed class LevelCreatorMenu
	{
		public TSNavigationController Navigation;
		public PopupController Popups;
		public TabBarMenuHandler TabBar;
		public LevelCreatorViewController TopRated;
		public LevelCreatorViewController New;
		public DownloadLevelCreatorViewController Download;
		public LCTopRatedTableViewHandler TopRatedList;
		public LCNewTableViewHandler NewList;
		public EnhancedScroller TopRatedScroller;
		public EnhancedScroller NewScroller;
		public InputField CodeField;
		public SelectionViewController RideSelection;

		private static LCTableViewCell cellPrefab;

		public static LevelCreatorMenu Open(LevelCreatorViewController.LevelCreatorType shown)
		{
			GameController.Instance.LoadMainMenuScene(false, true);
			EngineLoop.Step();

			LevelCreatorMenu menu = new LevelCreatorMenu();
			menu.Build(shown);
			EngineLoop.RunUntil(() => menu.Navigation.TopViewController != null && !menu.Navigation.IsInTransition
				&& !ShowsLoading(menu.TopRatedList) && !ShowsLoading(menu.NewList), 300);
			return menu;
		}

		private void Build(LevelCreatorViewController.LevelCreatorType shown)
		{
			List<GameObject> objects = new List<GameObject>();

			Popups = Scene.Create<PopupController>("Popups");
			objects.Add(Popups.gameObject);
			TabBar = Scene.Create<TabBarMenuHandler>("Level Creator Tab Bar");
			objects.Add(TabBar.gameObject);

			GameObject selectionHolder = new GameObject("Selection (not shown)");
			selectionHolder.SetActive(false);
			RideSelection = Scene.Child<SelectionViewController>(selectionHolder, "Selection");
			PlayerStatsViewController stats = Scene.Child<PlayerStatsViewController>(selectionHolder, "Player Stats");
			stats.gameObject.SetActive(false);
			CanvasGroup backButton = stats.gameObject.AddComponent<CanvasGroup>();
			backButton.blocksRaycasts = true;
			Scene.Set(stats, "buttonBack", backButton);
			Scene.Set(RideSelection, "playerStatsViewController", stats);

			TopRated = Screen<LevelCreatorViewController>("Top Rated", LevelCreatorViewController.LevelCreatorType.TopRated, objects);
			TopRatedList = List<LCTopRatedTableViewHandler>(TopRated, out TopRatedScroller);
			New = Screen<LevelCreatorViewController>("New", LevelCreatorViewController.LevelCreatorType.New, objects);
			NewList = List<LCNewTableViewHandler>(New, out NewScroller);
			Download = Screen<DownloadLevelCreatorViewController>("Download", LevelCreatorViewController.LevelCreatorType.Download, objects);
			CodeField = new GameObject("Code").AddComponent<InputField>();
			Scene.Set(Download, "inputField", CodeField);

			LevelCreatorViewController[] screens = { TopRated, New, Download };
			foreach (LevelCreatorViewController screen in screens)
			{
				Scene.Set(screen, "levelCreatorTopRatedViewController", TopRated);
				Scene.Set(screen, "levelCreatorNewViewController", New);
				Scene.Set(screen, "levelCreatorDownloadViewController", Download);
			}

			Navigation = Scene.Create<TSNavigationController>("Menu Navigation");
			Scene.Set(Navigation, "rootViewController", screens[(int)shown]);
			objects.Add(Navigation.gameObject);

			foreach (GameObject go in objects)
			{
				go.SetActive(true);
			}
		}

		/// <summary>
		/// A screen, not shown until the navigation shows it.
		/// </summary>
		private T Screen<T>(string name, LevelCreatorViewController.LevelCreatorType type, List<GameObject> objects) where T : LevelCreatorViewController
		{
			T screen = Scene.Create<T>(name);
			screen.levelCreatorType = type;
			Scene.Set(screen, "tabBarMenuHandler", TabBar);
			Scene.Set(screen, "selectionViewController", RideSelection);
			return screen;
		}

		private static T List<T>(LevelCreatorViewController screen, out EnhancedScroller scroller) where T : LCTableViewHandler
		{
			T list = screen.gameObject.AddComponent<T>();
			scroller = new GameObject(screen.name + " Scroller").AddComponent<EnhancedScroller>();
			scroller.transform.SetParent(screen.transform, false);
			Scene.Set(list, "enhancedScroller", scroller);
			Scene.Set(list, "cellPrefab", CellPrefab());
			return Prefab.Complete(list);
		}

		private static bool ShowsLoading(LCTableViewHandler list)
		{
			return Scene.Get<GameObject>(list, "loadingObject").activeInHierarchy;
		}

		/// <summary>
		/// The list cell prefab: code, rating and date texts and a rate button.
		/// </summary>
		private static LCTableViewCell CellPrefab()
		{
			if (cellPrefab != null)
			{
				return cellPrefab;
			}
			GameObject holder = new GameObject("Cell Prefab Holder");
			holder.SetActive(false);
			Object.DontDestroyOnLoad(holder);
			GameObject cell = new GameObject("Level Cell");
			cell.transform.SetParent(holder.transform, false);
			cellPrefab = cell.AddComponent<LCTableViewCell>();
			Scene.Set(cellPrefab, "codeText", Scene.Child<Text>(cell, "Code"));
			Scene.Set(cellPrefab, "ratingText", Scene.Child<Text>(cell, "Rating"));
			Scene.Set(cellPrefab, "dateText", Scene.Child<Text>(cell, "Date"));
			Scene.Set(cellPrefab, "rateButton", Scene.Child<Button>(cell, "Rate"));
			return cellPrefab;
		}

		/// <summary>
		/// The list's cell of a place: its code, rating and whether it can be rated.
		/// </summary>
		public static LCTableViewCell Cell(EnhancedScroller scroller, int index)
		{
			return scroller.GetComponentsInChildren<LCTableViewCell>()[index];
		}

		public static string CodeOf(LCTableViewCell cell)
		{
			return Scene.Get<Text>(cell, "codeText").text;
		}

		public static string RatingOf(LCTableViewCell cell)
		{
			return Scene.Get<Text>(cell, "ratingText").text;
		}

		public static bool CanRate(LCTableViewCell cell)
		{
			return Scene.Get<Button>(cell, "rateButton").interactable;
		}
	}
}
