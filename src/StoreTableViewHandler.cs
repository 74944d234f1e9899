/*
 * Builds the store list and feeds it to an EnhancedScroller, acting as its delegate. When enabled
 * it waits one frame and then rebuilds the product list from the store sheet, merges store product
 * ids and limited offers into it, and inserts the player's valid packs. It rebuilds again whenever
 * IAP initialisation changes. A pending category index in autoScrollToType makes the list snap to
 * the first cell of that category. It is snapped instantly on reload, or with a 0.5 s tween from
 * Update once data exists. Cells pass purchasing-overlay and offerwall requests on to the
 * StoreViewController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI.EnhancedScroller;
using TSGUI;
using UnityEngine;

public sealed class StoreTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
	#region Inspector variables

	[SerializeField] private StoreViewController storeViewController;
	[SerializeField] private EnhancedScroller enhancedScroller;
	[SerializeField] private StoreIcons storeIcons;

	// From prefab
	public IAPInstantBuyCurrencyPopupView instantBuyDiamondsPopupView;
	public IAPStoreView storeIAPPopupView;

	[Header("Cell prefabs")]
	[SerializeField] private StoreTableViewCell cellPrefab;
	[SerializeField] private StorePackViewCell packCellPrefab;
	[SerializeField] private StoreTableViewCell allPackCellPrefab;
	[SerializeField] private StoreTableViewCell vipCellPrefab;
	[SerializeField] private StoreTableViewCell rideCellPrefab;
	[SerializeField] private StoreTableViewCell offerwallCellPrefab;

	/// <summary>
	/// Returned for every row by GetCellViewSize, so all cells share one height.
	/// </summary>
	[SerializeField] private float cellViewSize = 100f;

	#endregion

	#region Member variables

	/// <summary>
	/// Pending category to snap to, read by SnapToCellType: 0 or any unmapped value means diamonds,
	/// 1 gold, 3 pack. -1 means nothing is pending, and every snap resets it to -1.
	/// </summary>
	private int autoScrollToType = -1;
	/// <summary>
	/// Lets Update act on a pending snap only after the first reload, so there are rows to find.
	/// </summary>
	private bool dataReLoaded;
	private List<StoreProductData> productsData = new List<StoreProductData>();

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	#endregion

	#region Unity functions

	/// <summary>
	/// Closes the banner while the store is visible; OnDisable reopens it.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine(OnEnableDelayed());
		UnityCallSDK.Instance.CloseBanner ();
	}

	private IEnumerator OnEnableDelayed()
	{
		// Waits one frame before reloading.
		yield return null;

		ReloadData();

		// Subscribed only after the first reload and removed in OnDisable, so each enable adds one
		// handler.
		Singleton<UnityIAP>.Instance.isInitialized.onValueChange += IsInitialized_onValueChange;
	}

	void OnDisable()
	{
		Singleton<UnityIAP>.Instance.isInitialized.onValueChange -= IsInitialized_onValueChange;
		UnityCallSDK.Instance.ReOpenBanner ();
	}

	private void IsInitialized_onValueChange(bool oldValue, bool newValue)
	{
		// reload data as soon as IAP gets ready
		ReloadData();
	}

	/// <summary>
	/// Runs a pending snap set through SetAutoNavigateTo after data exists, animated over 0.5 s.
	/// The snap clears the pending value, so it runs once.
	/// </summary>
	void Update()
	{
		if (dataReLoaded == false)
		{
			return;
		}

		if (autoScrollToType < 0)
		{
			return;
		}

		SnapToCellType(autoScrollToType, false);
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Rebuilds productsData in four passes: sheet rows, store id matching, pack insertion, then
	/// scroller reload and an instant snap. A null sheet row is skipped. The VIP row is added only
	/// when the player should see VIP. The offerwall row is added only when the offerwall should
	/// show. Every other row gets an image name.
	/// </summary>
	internal void ReloadData()
	{
		//
		// Fill up the data model -- this is what drives the scroller
		//
		productsData.Clear();

		bool shouldShowVIP = PlayerData.ShouldShowVIP;
		bool didAddVip = false;

		// Holds the index in the sheet list, not in productsData, of the last row whose category
		// is diamonds; it stays 0 when none exists.
		int diamondsItemPosition = 0;

		for (int i = 0; i < DataSheet.StoreItems.data.Count; i++)
		{
			DataStoreItem cellData = DataSheet.StoreItems.data[i];
			if (cellData == null)
			{
				continue;
			}

			int index = cellData.id - 1;
			// Image name is the zero-based id as text: id 1 gives "0". GetIconSprite parses it
			// back into a sprite index.
			string imageName = index.ToString();

			if (cellData.storeCellType == "vip") //special for vip
			{
				if (shouldShowVIP)
				{
					StoreProductData productData = new StoreProductData { storeCellType = "vip" };
					productsData.Add(productData);
					didAddVip = true;
				}
			}
            else if(cellData.storeCellType == "offerwall")
            {
				if (TapjoyWrapper.ShouldShowOfferwall)
                {
                    productsData.Add(new StoreProductData(cellData, string.Empty, false));
                }
            }
			else
			{
				productsData.Add(new StoreProductData(cellData, imageName));
			}

			if(cellData.category == "diamonds")
			{
				diamondsItemPosition = i;
			}
		}
		
		// A non-empty list means store products are available. Each row then takes its own id and
		// its limited-offer id from the list when both are present.
		List<string> storeProducts = Singleton<UnityIAP>.Instance.GetStoreProducts(true);
		if(storeProducts.Count > 0)
		{
			//iterate over all products data
			for (int i = 0; i < productsData.Count; i++)
			{
				StoreProductData productData = productsData[i];

				string limitedOfferIapFound = null;
				string realIapFound = null;
				for (int j = 0; j < storeProducts.Count; j++)
				{
					string foundIap = storeProducts[j];
					//if there is an IAP in the storeProducts list that equals one of our productData IAP, take it
					if(foundIap == productData.limitedOfferIap)
					{
						limitedOfferIapFound = storeProducts[j];
					}

					if(foundIap == productData.iap)
					{
						realIapFound = foundIap;
					}

					// Stops scanning once both ids are found. Otherwise the last match in the list
					// wins.
					if(realIapFound != null && limitedOfferIapFound != null)
					{
						break;
					}
				}

				// When the row has a limited-offer key, the limited offer is kept only while that
				// key is on cooldown.
				if(string.IsNullOrEmpty(productData.limitedOfferKey) == false && PlayerData.CooldownTimes.IsOnCooldown(productData.limitedOfferKey) == false)
				{
					limitedOfferIapFound = null;
				}

				// Rows whose id is not in the store list keep their sheet values.
				if(realIapFound != null)
				{
					productData.ApplyIAPData(realIapFound, limitedOfferIapFound);
				}
			}
		}
		else // fallback if the IAPs aren't available from the store so we can show hard-coded values
		{
			// No store products: only diamond rows get ApplyIAPData with nulls, so they can still
			// show values.
			for (int i = 0; i < productsData.Count; i++)
			{
				StoreProductData productData = productsData[i];
				if(productData.category == "diamonds") //only on diamond categories
				{
					productData.ApplyIAPData(null, null);
				}
			}

		}

        // Keeps only packs the player may still get and that the sheet can resolve by id, in
        // active-id order.
        List<int> allActivePacksIds = DataSheet.IAPPacks.GetAllActivePacksIds ();
        List<StoreProductData> storeProductDataForPacks = new List<StoreProductData> (allActivePacksIds.Count);

        for (int i = 0; i < allActivePacksIds.Count; i++) //iterate over all packs
        {
            if(PlayerData.Packs.IsValidPack(allActivePacksIds[i]))
            {
                DataIAPPack pack = DataSheet.IAPPacks.GetById (allActivePacksIds [i]);
                if (pack != null) 
                {
                    StoreProductData productData = new StoreProductData (pack);
                    storeProductDataForPacks.Add (productData);
                }
            }
        }
		// Inserts the packs at the sheet index of the last diamonds row, or one past it when a VIP
		// row was added.
		if(didAddVip)
		{
			productsData.InsertRange(diamondsItemPosition + 1, storeProductDataForPacks);
		}
		else
		{
			productsData.InsertRange(diamondsItemPosition, storeProductDataForPacks);
		}

		//
		// Tell the scroller to reload now that we have the data
		//
		this.enhancedScroller.Delegate = this;
		this.enhancedScroller.ReloadData();

        // The first reload with nothing pending snaps to diamonds. A value set earlier with
        // SetAutoNavigateTo is honoured here instantly.
        if(autoScrollToType == -1)
		{
			autoScrollToType = 0;
		}

		dataReLoaded = true;
		SnapToCellType(autoScrollToType, true);
	}

	/// <summary>
	/// A non-numeric path parses to 0 and gives the first sprite. An index past the end of the
	/// sprite array returns null.
	/// </summary>
	public Sprite GetIconSprite(string productImagePath)
	{
		int imageId = 0;
		int.TryParse(productImagePath, out imageId);
		if (imageId > storeIcons.Sprites.Length - 1)
		{
			return null;
		}
		else
		{
			return storeIcons.Sprites[imageId];
		}
	}

	public void SetAutoNavigateTo(int type)
	{
		this.autoScrollToType = type;
	}

	/// <summary>
	/// Maps the type to a category and jumps to its first row, falling back to row 0 when none
	/// matches. Instant uses a zero-length tween; otherwise it takes 0.5 s. Example: type 1 jumps
	/// to the first gold row.
	/// </summary>
	public void SnapToCellType(int type, bool instant)
	{
		float duration = (instant == true) ? 0.0f : 0.5f;//set duration to 0 for no dots animation 

		string searchForCategory = "diamonds";
		if(type == 1)
		{
			searchForCategory = "gold";
		}
        else if (type == 3)
        {
            searchForCategory = "pack";
        }

		int startIndex = this.GetStartIndexForCategory(searchForCategory);
		this.enhancedScroller.JumpToDataIndex(startIndex, 0f, 0f, true, EnhancedScroller.TweenType.linear, duration);

		this.autoScrollToType = -1;
	}

    public void SnapToCell(int cellIndex, bool instant)
	{
		float duration = (instant == true) ? 0.0f : 0.5f;//set duration to 0 for no dots animation 

		this.enhancedScroller.JumpToDataIndex(cellIndex, 0f, 0f, true, EnhancedScroller.TweenType.linear, duration);

		this.autoScrollToType = -1;
	}

	private int GetStartIndexForCategory(string searchForCategory)
	{
		int index = 0;
		for (int i = 0; i < this.productsData.Count; i++)
		{
			if(this.productsData[i].category == searchForCategory)
			{
				index = i;
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// Returns the first row whose ride identifier matches. When none matches it returns 0, the
	/// same as a match on the first row.
	/// </summary>
	public int GetIndexOfCell(string rideIdentifier)
	{
		int index = 0;
		for(int i = 0; i < productsData.Count; i++)
		{
			if(productsData[i].ride != null && string.Equals(productsData[i].ride.identifier, rideIdentifier))
			{
				index = i;
				break;
			}
		}
		return index;
	}

	public void ShowPurchasingOverlay()
	{
		storeViewController.ShowPurchasingOverlay();
	}

	public void HidePurchasingOverlay()
	{
		storeViewController.HidePurchasingOverlay();
	}

    public void ShowOfferWall()
    {
        storeViewController.ShowOfferwall ();
    }

	#endregion

	#region IEnhancedScrollerDelegate

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return productsData.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
        return cellViewSize;
    }

	/// <summary>
	/// Chooses the prefab in this order: ride, pack, VIP, offerwall, then the default cell. Pack id
	/// 4 uses the all-packs prefab with SetData. Other packs use the pack prefab and get their data
	/// through a new StorePackViewCellData.
	/// </summary>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		StoreProductData data = productsData[dataIndex];
        if (data.iap == "com.thrillrush.diamondpack3" || data.iap == "com.thrillrush.diamondpack4" || data.iap == "com.thrillrush.diamondpack5"
            || data.iap == "com.thrillrush.diamondpack6" || data.iap == "com.thrillrush.diamondsale2" || data.iap == "com.thrillrush.alloutfitsvehiclespack")
        {
			return null;
        }

		if (data.ride != null)
		{
			StoreTableViewCell cell = scroller.GetCellView(this.rideCellPrefab) as StoreTableViewCell;
			cell.SetData(this, data);
			return cell;
		}
		else if (data.pack != null) 
		{
			if (data.pack.id == 4) 
			{
				StoreTableViewCell allPackCell = scroller.GetCellView (this.allPackCellPrefab) as StoreTableViewCell;
				allPackCell.SetData (this, data);
				return allPackCell;
			} 
			else 
			{
				StorePackViewCell packCell = scroller.GetCellView (this.packCellPrefab) as StorePackViewCell;
				packCell.data = new StorePackViewCellData (data.pack, this);
				return packCell;
			}
		}
		else if (data.storeCellType == "vip")
		{
			StoreTableViewCell cell = scroller.GetCellView(this.vipCellPrefab) as StoreTableViewCell;
			cell.SetData(this, data);
			return cell;
		}
        else if(data.storeCellType == "offerwall")
        {
            StoreTableViewCell cell = scroller.GetCellView(this.offerwallCellPrefab) as StoreTableViewCell;
            cell.SetData(this, data);
            return cell;
        }
		else
		{
			StoreTableViewCell cell = scroller.GetCellView(this.cellPrefab) as StoreTableViewCell;
			cell.SetData(this, data);
			return cell;
		}

    }
    #endregion
}
