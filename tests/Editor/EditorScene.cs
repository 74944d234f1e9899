using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tests.Editor
{
	/// <summary>
	/// The level editor's scene as its file would hold it, opened the way the game opens it
	/// (GameController.LoadGameEditorScene on the player's selected local track): the main and
	/// editor cameras, the bounds, the track and level managers, the editor with its manipulator
	/// handles, the screen with its controls, the tap area, the piece palette, the delete and
	/// clear buttons and the popups. The player taps and drags through the helpers below, at
	/// screen points of the editor's camera.
	/// </summary>
	public sealed class EditorScene
	{
		public Camera MainCameraComponent;
		public MainCamera MainCamera;
		public Camera EditorCamera;
		public LevelEditorBounds Bounds;
		public TrackManager TrackManager;
		public LevelManager LevelManager;
		public PopupController Popups;
		public LevelEditorViewController View;
		public LevelEditor Editor;
		public Manipulator Manipulator;
		public ManipulatorHandle MoveHandle;
		public ManipulatorHandle RotateHandle;
		public GameObject HandlesRoot;
		public LevelEditorInput Input;
		public PiecePalette Palette;
		public DeleteButton DeleteButton;
		public ClearButton ClearButton;
		public GameObject EditingControls;
		public GameObject TestingControls;
		public Text ShareCode;
		public Player Player;

		/// <summary>
		/// Opens the editor on the given local track (null: a new level from the template) and runs
		/// until the track is built; the player then zooms once, which sets the editor camera back
		/// from the track plane.
		/// </summary>
		public static EditorScene Open(string localTrackName)
		{
			PiecePrefabs.Ensure();
			GameController.PlayerData.selectedLocalTrackName = localTrackName;
			GameController.Instance.LoadGameEditorScene(false, true);
			EngineLoop.Step();

			EditorScene scene = new EditorScene();
			scene.Build();
			if (!EngineLoop.RunUntil(() => scene.LevelManager.IsLevelLoaded, 500))
			{
				throw new System.InvalidOperationException("The editor's track was not built");
			}
			scene.Input.OnScroll(PointerEventData.StandInCreate(scrollDelta: new Vector2(0f, 1f)));
			EngineLoop.StandInRun(60);
			return scene;
		}

		private void Build()
		{
			List<GameObject> objects = new List<GameObject>();

			MainCameraComponent = Make<Camera>("Main Camera", objects);
			Scene.Set(MainCameraComponent.gameObject, "m_TagString", "MainCamera");
			MainCamera = MainCameraComponent.gameObject.AddComponent<MainCamera>();

			EditorCamera = Make<Camera>("Editor Camera", objects);
			EditorCamera.gameObject.AddComponent<LevelEditorCamera>();

			Bounds = Make<LevelEditorBounds>("Bounds", objects);

			TrackManager = Make<TrackManager>("TrackManager", objects);
			Scene.Set(TrackManager, "segmentSets", new List<TrackSegmentSet> { PiecePrefabs.SegmentSet });

			Player = Make<Player>("Player", objects);
			GameObject body = new GameObject("Body");
			body.transform.SetParent(Player.transform, false);
			Player.PhysicalPlayer = body.AddComponent<PhysicalPlayer>();

			LevelManager = Make<LevelManager>("LevelManager", objects);
			Scene.Set(LevelManager, "player", Player);
			Scene.Set(LevelManager, "isLevelEditorScene", true);
			Scene.Set(LevelManager, "mainCamera", MainCamera);

			Popups = Make<PopupController>("Popups", objects);

			Button deleteButton = Make<Button>("Delete Button", objects);
			DeleteButton = deleteButton.gameObject.AddComponent<DeleteButton>();
			ClearButton = Make<ClearButton>("Clear Button", objects);
			EditingControls = new GameObject("Editing Controls");
			TestingControls = new GameObject("Testing Controls");
			ShareCode = new GameObject("Share Code").AddComponent<Text>();

			View = Make<LevelEditorViewController>("Level Editor View", objects);
			Scene.Set(View, "editorCamera", EditorCamera);
			Scene.Set(View, "deleteButton", deleteButton.gameObject);
			Scene.Set(View, "editingControls", EditingControls);
			Scene.Set(View, "testingControls", TestingControls);
			Scene.Set(View, "shareCodeText", ShareCode);

			Manipulator = Make<Manipulator>("Manipulator", objects);
			HandlesRoot = new GameObject("Handles");
			HandlesRoot.transform.SetParent(Manipulator.transform, false);
			MoveHandle = Handle(ManipulatorHandle.HandleType.Move);
			RotateHandle = Handle(ManipulatorHandle.HandleType.Rotate);
			Manipulator.MoveHandle = MoveHandle;
			Manipulator.RotateHandle = RotateHandle;
			Scene.Set(Manipulator, "handlesRoot", HandlesRoot);

			Editor = Make<LevelEditor>("Level Editor", objects);
			Editor.Camera = EditorCamera;
			Editor.Manipulator = Manipulator;
			Scene.Set(Editor, "deleteButton", deleteButton);

			Input = Make<LevelEditorInput>("Input Area", objects);
			Scene.Set(Input, "viewController", View);
			Editor.InputArea = Input;

			Palette = Make<PiecePalette>("Palette", objects);
			Palette.ButtonPrefab = PiecePrefabs.PaletteButton;

			foreach (GameObject go in objects)
			{
				go.SetActive(true);
			}
		}

		private ManipulatorHandle Handle(ManipulatorHandle.HandleType type)
		{
			GameObject go = new GameObject(type + " Handle");
			go.transform.SetParent(HandlesRoot.transform, false);
			ManipulatorHandle handle = go.AddComponent<ManipulatorHandle>();
			Scene.Set(handle, "type", type);
			return handle;
		}

		private static T Make<T>(string name, List<GameObject> objects) where T : Component
		{
			T component = Scene.Create<T>(name);
			objects.Add(component.gameObject);
			return component;
		}

		/// <summary>
		/// The pieces of the edited track (its container's), by source.
		/// </summary>
		public List<Piece> Pieces(string source = null)
		{
			List<Piece> result = new List<Piece>();
			foreach (Piece piece in Piece.Blocks)
			{
				if (piece != null && piece.trackContainer == TrackManager.trackContainers[0] && (source == null || piece.Data.Source == source))
				{
					result.Add(piece);
				}
			}
			return result;
		}

		public Transform Container
		{
			get { return TrackManager.trackContainers[0].transform; }
		}

		/// <summary>
		/// A point of the track in world space, from the track's own (container) space.
		/// </summary>
		public Vector3 World(float x, float y)
		{
			return Container.TransformPoint(new Vector3(x, y, 0f));
		}

		public Vector2 ScreenOf(Vector3 world)
		{
			Vector3 screen = EditorCamera.WorldToScreenPoint(world);
			return new Vector2(screen.x, screen.y);
		}

		public static PointerEventData Pointer(Vector2 press, Vector2 position)
		{
			return PointerEventData.StandInCreate(position, pressPosition: press);
		}

		/// <summary>
		/// A tap of the palette's button for the piece.
		/// </summary>
		public Piece TapPalette(string source)
		{
			foreach (PiecePaletteButton button in Palette.GetComponentsInChildren<PiecePaletteButton>())
			{
				if (button.Source.name == source)
				{
					button.OnPointerClick(Pointer(Vector2.zero, Vector2.zero));
					EngineLoop.Step();
					return Piece.Selected;
				}
			}
			throw new System.ArgumentException("No palette button for " + source);
		}

		/// <summary>
		/// A tap on the track at a world point.
		/// </summary>
		public void Tap(Vector3 world)
		{
			Vector2 screen = ScreenOf(world);
			Input.OnPointerClick(Pointer(screen, screen));
			EngineLoop.Step();
		}

		/// <summary>
		/// Drags a handle of the selected piece from one world point to another.
		/// </summary>
		public void Drag(ManipulatorHandle handle, Vector3 from, Vector3 to)
		{
			PointerEventData pointer = Pointer(ScreenOf(from), ScreenOf(from));
			handle.OnBeginDrag(pointer);
			pointer.position = ScreenOf(to);
			pointer.dragging = true;
			handle.OnDrag(pointer);
			handle.OnEndDrag(pointer);
			EngineLoop.Step();
		}

		/// <summary>
		/// The piece's place in the track's space and its turn about z, as the editor shows it.
		/// </summary>
		public static Vector3 PlaceOf(Piece piece)
		{
			Vector3 position = piece.transform.localPosition;
			return new Vector3(position.x, position.y, piece.transform.localRotation.eulerAngles.z);
		}
	}
}
