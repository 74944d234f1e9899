/*
 * Fills a scrolling list with the selectable characters, rides or purchase packs that match the
 * selection controller's current mode, and serves as the scroller's delegate for cell counts,
 * sizes and views. ReloadTable rebuilds the backing list at once, then a coroutine plays the out
 * and in transitions and reloads the scroller one frame later. One frame after that, it reselects
 * the current item through the controller and centres the list on it. The selected item's
 * identifier is cached for IsSelected. Cell clicks feed the purchase panel, the jump logic and the
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using ExtensionMethods;
using RoadPass;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public sealed class SelectableTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate 
{
	[SerializeField]
	private TSEffectsGroup transitionInEffect;

	[SerializeField]
	private TSEffectsGroup transitionOutEffect;

	[SerializeField]
	private PackPurchasePanel packPurchasePanel;

	[SerializeField]
	private SelectionViewController selectionViewController;

	[SerializeField]
	private SelectableTableViewCell characterCellPrefab;

	[SerializeField]
	private SelectableTableViewCell rideCellPrefab;

	[SerializeField]
	private EnhancedScroller enhancedScroller;

	[SerializeField]
	private PackCell packCellPrefab;

	[SerializeField]
	private float characterCellViewSize = 100;

	[SerializeField]
	private float rideCellViewSize = 100;

	[SerializeField]
	private float packCellViewSize = 100;

	/// <summary>
	/// Backing data for the scroller: each data index the scroller passes in is an index into this
	/// list. ReloadTable rebuilds it wholesale before the delayed scroller reload.
	/// </summary>
	private List<DataSelectable> selectables = new List<DataSelectable>();

	/// <summary>
	/// Cached identifier that IsSelected compares against; refreshed by ReloadTable from the
	/// current selection and by UpdateSelectedIcon from the main selection.
	/// </summary>
	private string playerSelectedCellIdentifier;

	/// <summary>
	/// Set once a reload starts showing content, and decides whether the next reload plays the out
	/// transition first. It is cleared on disable, so a re-enabled view resets the in transition
	/// instead.
	/// </summary>
	private bool isShowingView;

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private readonly List<PackType> characterFilter = new List<PackType>
	{
		PackType.Character,
		PackType.CharacterRide
	};

	private readonly List<PackType> rideFilter = new List<PackType>
	{
		PackType.Ride,
		PackType.CharacterRide
	};

	/// <summary>
	/// Pack types requested when the selection mode is neither Ride nor Character.
	/// </summary>
	private readonly List<PackType> allFilter = new List<PackType>
	{
		PackType.Character,
		PackType.Ride,
		PackType.CharacterRide
	};

	/// <summary>
	/// Prefers the scroller's own ScrollRect reference and falls back to the component on the same
	/// object. It then toggles both that and the scroller, so dragging and scroller updates stop
	/// together.
	/// </summary>
	public void SetScrolling(bool enabled)
	{
		ScrollRect scrollRect;
		if (this.enhancedScroller.ScrollRect != null)
		{
			scrollRect = this.enhancedScroller.ScrollRect;
		}
		else
		{
			scrollRect = this.enhancedScroller.GetComponent<ScrollRect>();
		}
		scrollRect.enabled = enabled;
		this.enhancedScroller.enabled = enabled;
	}

	/// <summary>
	/// Does nothing until a reload has shown content, so a first show never plays an exit
	/// transition.
	/// </summary>
	public void PlayOutEffect()
	{
		if (this.isShowingView)
		{
			this.transitionOutEffect.Play(true);
		}
	}

	public void PlayShowEffect()
	{
		this.transitionInEffect.Play(true);
	}

	private void OnEnable()
	{
		// Registers this handler as the scroller's data source each time it is enabled; the
		// scroller calls GetNumberOfCells, GetCellViewSize and GetCellView through it.
		this.enhancedScroller.Delegate = this;
	}

	private void OnDisable()
	{
		this.isShowingView = false;
	}

	public void ReloadTable(Action onTableReloaded = null)
	{
		// Ride mode yields only rides and Character mode only characters. Any other mode yields an
		// optional VIP entry followed by the active pack ids; in the first two modes packIds and
		// showVIP keep their empty defaults.
		this.selectables.Clear();
		List<int> packIds = new List<int>();
		bool showVIP = false;
		SelectionType selectionType = this.selectionViewController.SelectionType;
		if (selectionType != SelectionType.Ride)
		{
			if (selectionType != SelectionType.Character)
			{

				{
					packIds = GameController.DataSheet.IAPPacks.GetActivePacksIdsForTypes(allFilter);
					showVIP = this.PlayerData.ShouldShowVIP;
					
				}
			}
			else
			{
				List<DataCharacter> characters = GameController.DataSheet.Characters.AvailableCharacters;
				// Keeps items flagged to show while unpurchased or already unlocked; for example,
				// a character that is locked and not flagged is dropped from the list.
				characters = (from i in characters
					where i.showIfNotPurchased || this.IsUnlocked(i.identifier)
					select i).ToList<DataCharacter>();
				using (List<DataCharacter>.Enumerator characterEnumerator = characters.GetEnumerator())
				{
					while (characterEnumerator.MoveNext())
					{
						DataCharacter character = characterEnumerator.Current;
						this.selectables.Add(character);
					}
				}
			}
		}
		else
		{
			List<DataRide> rides = GameController.DataSheet.Rides.AvailableRides;
			rides = (from i in rides
				where i.showIfNotPurchased || this.IsUnlocked(i.identifier)
				select i).ToList<DataRide>();
			using (List<DataRide>.Enumerator rideEnumerator = rides.GetEnumerator())
			{
				while (rideEnumerator.MoveNext())
				{
					DataRide ride = rideEnumerator.Current;
					this.selectables.Add(ride);
				}
			}
		}
		if (showVIP)
		{
			this.selectables.Add(new DataSelectableVIP());
		}
		for (int i = 0; i < packIds.Count; i++)
		{
			this.selectables.Add(new DataSelectablePack(packIds[i]));
		}
		// Taken from the current selection, so the purchase panel and the selected marker match it
		// before the delayed reload runs.
		this.playerSelectedCellIdentifier = this.selectionViewController.GetCurrentSelectedSkinIdentifier();
		this.packPurchasePanel.SetData(this.playerSelectedCellIdentifier);
		base.StartCoroutine(this.ReloadDelayed(onTableReloaded));
	}

	private IEnumerator ReloadDelayed(Action onTableReloaded)
	{
		// When content is already on screen, the out transition plays and the reload waits 0.2
		// seconds for it. Otherwise the in transition's tweens are reset so it starts from the
		// beginning.
		if (this.isShowingView)
		{
			this.transitionOutEffect.Play(true);
			yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);
		}
		else
		{
			this.transitionInEffect.ResetTweensManual();
		}
		this.isShowingView = true;
		yield return null;
		// Reloads at scroll position 0 and refreshes the active cells; selecting and jumping
		// happen one frame later.
		this.enhancedScroller.ReloadData(0f);
		this.enhancedScroller.RefreshActiveCellViews();
		yield return null;
		string id = this.selectionViewController.GetCurrentSelectedSkinIdentifier();
		// Falls back to the main selected identifier when there is no current one; if the
		// identifier is absent from the list, JumpToCell lands on index 0.
		if (string.IsNullOrEmpty(id))
		{
			id = this.selectionViewController.GetMainSelectedSkinIdentifier();
		}
		DataSelectable selectable = this.selectionViewController.GetDataSelectable(id);
		this.selectionViewController.DidSelect(selectable, false);
		this.JumpToCell(id, true);
		this.transitionInEffect.Play(true);
		if (onTableReloaded != null)
		{
			onTableReloaded();
		}
		yield break;
	}

	public void UpdateSelectedIcon()
	{
		this.playerSelectedCellIdentifier = this.selectionViewController.GetMainSelectedSkinIdentifier();
		this.enhancedScroller.RefreshActiveCellViews();
	}

	private int GetCellIndexByIdentifier(string identifier)
	{
		// Unknown identifiers map to index 0; for example, with [a, b, c] and "x", FindIndex gives
		// -1 and the jump targets a.
		int index = this.selectables.FindIndex((DataSelectable i) => i.identifier == identifier);
		if (index == -1)
		{
			index = 0;
		}
		return index;
	}

	private void JumpToCell(string identifier, bool instant)
	{
		int cellIndexByIdentifier = this.GetCellIndexByIdentifier(identifier);
		// The 0.5 scroller and cell offsets line up the cell's centre with the scroller's centre.
		// Instant jumps use zero tween time; click jumps use a 0.5 second linear tween.
		float jumpDuration = instant ? 0f : 0.5f;
		this.enhancedScroller.JumpToDataIndex(cellIndexByIdentifier, 0.5f, 0.5f, true, EnhancedScroller.TweenType.linear, jumpDuration, null);
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return this.selectables.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Out-of-range indices get zero size. Anything that is neither a character nor a ride,
		// which covers the VIP entry and packs, takes the pack size.
		if (!this.selectables.IsInRange(dataIndex))
		{
			return 0f;
		}
		DataSelectable dataSelectable = this.selectables[dataIndex];
		if (dataSelectable is DataCharacter)
		{
			return this.characterCellViewSize;
		}
		if (dataSelectable is DataRide)
		{
			return this.rideCellViewSize;
		}
		return this.packCellViewSize;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		DataSelectable dataSelectable = this.selectables[dataIndex];
		if (dataSelectable.iap == "com.thrillrush.alloutfitsvehiclespack")
		{
			// Hide All Outfits Pack
			return null;
		}
		if (dataSelectable is DataCharacter)
		{
			SelectableTableViewCell selectableTableViewCell = scroller.GetCellView(this.characterCellPrefab) as SelectableTableViewCell;
			selectableTableViewCell.SetData(this, dataSelectable);
			return selectableTableViewCell;
		}
		if (dataSelectable is DataRide)
		{
			SelectableTableViewCell selectableTableViewCell2 = scroller.GetCellView(this.rideCellPrefab) as SelectableTableViewCell;
			selectableTableViewCell2.SetData(this, dataSelectable);
			return selectableTableViewCell2;
		}
		// The VIP entry and the pack whose cellPackIndex is 4 also return no view.
		if (dataSelectable is DataSelectableVIP)
		{
			return null;
		}
		// Anything left is treated as a pack: its id is looked up in the pack sheet and the data
		// is handed to a recycled pack cell.
		DataSelectablePack dataSelectablePack = dataSelectable as DataSelectablePack;
		if (dataSelectablePack.cellPackIndex == 4)
		{
			return null;
		}
		DataIAPPack dataById = this.DataSheet.IAPPacks.GetById(dataSelectablePack.cellPackIndex);
		PackCell packCell = scroller.GetCellView(this.packCellPrefab) as PackCell;
		packCell.data = dataById;
		return packCell;
	}

	public bool IsSelected(string identifier)
	{
		return this.playerSelectedCellIdentifier == identifier;
	}

	public bool IsUnlocked(string identifier)
	{
		return !(this.selectionViewController.GetUnlockSelectable(identifier) == null);
	}

	public void OnCellClicked(int dataIndex)
	{
		DataSelectable dataSelectable = this.selectables[dataIndex];
		// Only records which item is being viewed on the selection controller; it changes neither
		// the list nor the selection.
		ViewControllerReferencer.SelectionViewController.currentViewingPackIdentifier = dataSelectable.identifier;
	}

	public void OnCellClicked(DataSelectable selectable)
	{
		// Updates the panel, then scrolls with the 0.5 second tween, then notifies the controller
		// with the true flag, where the reload path passes false.
		this.packPurchasePanel.SetData(selectable.identifier);
		this.JumpToCell(selectable.identifier, false);
		this.selectionViewController.DidSelect(selectable, true);
	}
}
