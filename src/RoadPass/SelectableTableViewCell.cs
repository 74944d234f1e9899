/*
 * Displays one entry of a scrolling selection list, which may be an in-app pack, a VIP card or
 * another selectable item such as a character or ride. SetData stores the owning handler and the
 * data, then UpdateValues sets texts, badges, banners, highlight and lock icons before
 * UpdateBackgroundImage loads the picture. RefreshCellView repeats both steps for the stored data.
 * The owner answers selection and unlock queries and receives clicks. Image loads for non-pack
 * cells finish in callbacks, so each callback checks that the cell still shows matching data
 * before applying its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadPass
{
	public class SelectableTableViewCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
	{
		[SerializeField]
		private CellLockIcons lockIcons;

		[SerializeField]
		private PackHighlightEffect highlightEffectsContainer;

		[Header("Visuals")]
		[SerializeField]
		private Text textExclusive;
		[SerializeField]
		private Text textPromotional;
		[SerializeField]
		private RawImage mainImage;

		[Header("GameObjects")]
		[SerializeField]
		private GameObject imageSelectedIndicator;
		[SerializeField]
		private GameObject onSaleBanner;
		[SerializeField]
		private GameObject imageAmountBanner;
		[SerializeField]
		private GameObject vipbadgeGameObject;
		[SerializeField]
		private GameObject loadingspinnerObject;

		private SelectableTableViewHandler owner;
		private DataSelectable cachedData;
		private bool isSelected;
		/// <summary>
		/// Static, so every cell shares it: a click accepted on any cell blocks clicks on all cells
		/// for minClickInterval seconds.
		/// </summary>
		private static float lastClickTimeStamp = 0;
		private float minClickInterval = 0.2f;
		
		/// <summary>
		/// Designed size of the main image, captured on enable and restored on disable, because the
		/// ride branch of the image load overwrites sizeDelta with texture-based dimensions.
		/// </summary>
		private Vector2 originalSizeDelta = Vector2.zero;

		private PlayerData PlayerData { get { return GameController.PlayerData; } }

		private ParsedDataSheet DataSheet {
			get {
				return GameController.DataSheet;
			}
		}

		private PackIcons packIcons {
			get { return PackIcons.GetInstance(); }
		}

		void OnEnable() {
			if(mainImage != null) {
				originalSizeDelta = mainImage.rectTransform.sizeDelta;
			}
		}

		/// <summary>
		/// Restoring the size and hiding the image keeps a recycled cell from showing its previous
		/// picture or shape while the next load is pending.
		/// </summary>
		void OnDisable() {
			if(mainImage != null) {
				mainImage.rectTransform.sizeDelta = originalSizeDelta;
				mainImage.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The owner must be stored before UpdateValues runs, since it queries the owner for unlock
		/// and selection state. UpdateValues also writes the shading type that
		/// UpdateBackgroundImage then reads, so the two calls must stay in this order.
		/// </summary>
		public void SetData(SelectableTableViewHandler owner, DataSelectable selectable) {
			this.owner = owner;
			this.cachedData = selectable;
			bool isPackCell = cachedData is DataSelectablePack;
			bool isVIPCell = cachedData is DataSelectableVIP;
			
			UpdateValues();
			UpdateBackgroundImage(isPackCell, isVIPCell);
		}

		/// <summary>
		/// Reruns the same two steps on the stored owner and data, for when the scroller asks the
		/// cell to refresh without new data.
		/// </summary>
		public override void RefreshCellView()
		{
			base.RefreshCellView();
			bool isPackCell = cachedData is DataSelectablePack;
			bool isVIPCell = cachedData is DataSelectableVIP;
			UpdateValues();
			UpdateBackgroundImage(isPackCell, isVIPCell);
		}

		private void UpdateSelectedIcon() {
			if(imageSelectedIndicator != null) {
				imageSelectedIndicator.SetActive(owner.IsSelected(cachedData.identifier));
			}
		}

		/// <summary>
		/// The pack lookup by identifier runs for every cell, so an ordinary item that is the
		/// content of a pack picks up that pack's ribbon and promotional text keys.
		/// </summary>
		private void UpdateValues() {
			bool isPackCell = cachedData is DataSelectablePack;
			bool isExclusiveText = false;
			DataIAPPack pack;
			bool hasPackWithContent = DataSheet.IAPPacks.TryGetPackWithContent(cachedData.identifier, out pack);
			string textExclusiveContent = "exclusive_text";
			string textPromotionalContent = string.Empty;
			bool isVIPCell = cachedData is DataSelectableVIP;
			bool alreadyUnlocked = owner.IsUnlocked(cachedData.identifier);
			if(isPackCell || hasPackWithContent) {
				if(pack != null) {
					isExclusiveText = !string.IsNullOrEmpty(pack.ribbonTextKey);
					textExclusiveContent = pack.ribbonTextKey;
					textPromotionalContent = pack.promotionalTextKey;
					string packReward;
					// For an item found as pack content, the ribbon counts only if the pack's
					// reward key really includes this identifier. A pack cell with no content
					// match keeps the ribbon test alone.
					if(hasPackWithContent && isExclusiveText) {
						packReward = pack.packRewardKey;
						isExclusiveText = DataSheet.Rewards.RewardIsInRewardKey(packReward, cachedData.identifier);
					}
				}
			}

			// The VIP badge marks locked items, but both build settings checked below hide it
			// whatever the unlock state.
			bool isVipBadger = !alreadyUnlocked;
			if(Constants.GAME_TYPE == GameType.USA) {
				isVipBadger = false;
			}
			if(Constants.OPERATING_TYPE == OperatingType.ZalriDor) {
				isVipBadger = false;
			}

			if(vipbadgeGameObject != null) {
				vipbadgeGameObject.SetActive(isVipBadger);
			}

			if(textExclusive != null) {
				// The exclusive ribbon shows only while the item is still locked.
				textExclusive.gameObject.SetActive(isExclusiveText && !alreadyUnlocked);
				if(isExclusiveText && !alreadyUnlocked) {
					string text = TSLocalization.GetTranslation(textExclusiveContent, true);
					textExclusive.text = text;
				}
			}

			if(isPackCell) {
				if(imageSelectedIndicator != null) {
					imageSelectedIndicator.SetActive(false);
				}
				// The pack is fetched again by cellPackIndex, replacing any pack found by
				// identifier above. Its material override is stored on the data for
				// UpdateBackgroundImage to apply.
				int index = ((DataSelectablePack)cachedData).cellPackIndex;
				pack = DataSheet.IAPPacks.GetById(((DataSelectablePack)cachedData).cellPackIndex);
				cachedData.shadingType = DataSheet.IAPPacks.GetMaterialOverride(index);
				// A limited offer needs both a non-empty offer key and a running cooldown under
				// that key.
				bool isLimitedOffer = (!string.IsNullOrEmpty(pack.limitedOfferKey)) && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey);

				if(highlightEffectsContainer != null) {
					// Highlight needs the pack's highlight flag and an active limited offer
					// together.
					highlightEffectsContainer.enabled = pack.highlightCell ? isLimitedOffer : false;
				}

				// For example, no running offer but a non-empty old price still shows the banner;
				// it hides only when both are absent.
				bool showOnSaleBanner = (isLimitedOffer || !string.IsNullOrEmpty(pack.iapOldPrice)) ? true : false;

				if(onSaleBanner != null) {
					onSaleBanner.SetActive(showOnSaleBanner);
				}

				if(textPromotional != null) {
					// The promotional key comes from the identifier lookup above, not from the
					// pack just fetched by index.
					bool showPromotionalText = !string.IsNullOrEmpty(textPromotionalContent) && !alreadyUnlocked;
					textPromotional.gameObject.SetActive(showPromotionalText);
					if(showPromotionalText) {
						string text = TSLocalization.GetTranslation(textPromotionalContent, true);
						textPromotional.text = text;
					}
				}
			} else if(isVIPCell) {
				textPromotional.gameObject.SetActive(false);
				if(imageSelectedIndicator != null) {
					imageSelectedIndicator.SetActive(false);
				}
			} else {
				// Ordinary items take their highlight from the data's own flag, hide the amount
				// banner and mirror the owner's selection.
				if(highlightEffectsContainer != null) {
					highlightEffectsContainer.enabled = cachedData.highlightEffect;
				}

				if(cachedData == null) { return; }
				if(imageAmountBanner != null) {
					imageAmountBanner.SetActive(false);
				}

				UpdateSelectedIcon();
			}

			// Only characters and rides set lock icons; for any other data type the icons keep
			// whatever state they had.
			if(lockIcons != null) {
				if(cachedData is DataCharacter) {
					lockIcons.SetValues(IdentifierType.Character, cachedData.identifier, isExclusiveText);
				} else if(cachedData is DataRide) {
					lockIcons.SetValues(IdentifierType.Ride, cachedData.identifier, isExclusiveText);
				}
			}
		}

		/// <summary>
		/// Hides the image and shows the spinner until a texture is applied. Pack thumbnails come
		/// synchronously from the icon cache, while VIP and other images arrive later through the
		/// resource loader's callback.
		/// </summary>
		private void UpdateBackgroundImage(bool isPackCell, bool isVIPCell) {
			if(mainImage == null) { return; }
			mainImage.gameObject.SetActive(false);

			if(loadingspinnerObject != null) {
				loadingspinnerObject.gameObject.SetActive(true);
			}

			if(isPackCell) {
				DataSelectablePack packCell = cachedData as DataSelectablePack;
				DataIAPPack pack = DataSheet.IAPPacks.GetById(packCell.cellPackIndex);
				Sprite sprite = packIcons.GetSpriteThumbByPack(pack);
				if(sprite != null) {
					mainImage.texture = sprite.texture;
				}
				mainImage.material = cachedData.shadingType.GetMaterial();
				mainImage.gameObject.SetActive(true);
				if(loadingspinnerObject != null) {
					loadingspinnerObject.gameObject.SetActive(false);
				}
			} else if(isVIPCell) {
				// VIP card
				string path = cachedData.GetLargeImagePath();
				Singleton<ResourceLoader>.Instance.LoadSprite(path, (sprite) => {
					// The callback can run after the cell was reused for other data. If the cell
					// no longer holds VIP data, the result is dropped and the newer load applies
					// its own image.
					if(!(cachedData is DataSelectableVIP)) {
						return;
					}

					if(sprite != null) {
						mainImage.texture = sprite.texture;
					}
					mainImage.material = cachedData.shadingType.GetMaterial();
					mainImage.gameObject.SetActive(true);
					if(loadingspinnerObject != null) {
						loadingspinnerObject.gameObject.SetActive(false);
					}
				});
			} else {
				// await wait to avoid issue where cellView is pooled, but doesn't get an updated value
				string path = cachedData.GetLargeImagePath();
				Singleton<ResourceLoader>.Instance.LoadSprite(path, (sprite) => {

					// Compares against the path that was requested. If the cell now shows an item
					// with a different image path, this sprite is ignored.
					bool stillSameSprite = cachedData.GetLargeImagePath() == path;

					if(sprite != null) {
						// Character rotated based on sprites available orientation on spawn
						if(stillSameSprite && mainImage != null) {
							if(cachedData is DataRide) {
								DataRide rideData = cachedData as DataRide;
								bool hasOverride = !string.IsNullOrEmpty(rideData.characterIconOverride);
								if(mainImage.rectTransform != null) {
									if(hasOverride) {
										// With an icon override, the width is the fixed character
										// width and only the height follows the texture.
										mainImage.rectTransform.sizeDelta = new Vector2(Constants.C_FIXED_CHARACTER_WIDTH, sprite.texture.height);
									} else {
										// Width and height are swapped for the rotated sprite, so
										// 512×256 becomes 256×512. OnDisable restores the designed
										// size.
										mainImage.rectTransform.sizeDelta = new Vector2(sprite.texture.height, sprite.texture.width);
									}
								}
							}
							mainImage.texture = sprite.texture;
							mainImage.material = cachedData.shadingType.GetMaterial();
							mainImage.gameObject.SetActive(true);
							if(loadingspinnerObject != null) {
								loadingspinnerObject.gameObject.SetActive(false);
							}
						}
					}
				});
			}

			// Opacity is set right away, whenever the asynchronous load happens to finish.
			UpdateImageAlpha(isPackCell, isVIPCell);
		}

		/// <summary>
		/// Packs and VIP cards always draw at full opacity. Other items draw at half opacity while
		/// locked, so a locked ride gets alpha 0.5 and an unlocked one gets 1.
		/// </summary>
		private void UpdateImageAlpha(bool isPackCell, bool isVIPCell) {
			bool alreadyUnlocked = (owner.IsUnlocked(cachedData.identifier) || isPackCell || isVIPCell);
			Color imageColor = mainImage.color;
			imageColor.a = alreadyUnlocked ? 1 : 0.5f;
			mainImage.color = imageColor;
		}

		public void OnCellClicked() {
			// Time.unscaledTime keeps the check working while the game's time scale is zero. For
			// example, a click at 10.00 s passes and a click at 10.15 s is dropped, since 0.15 is
			// below 0.2; a dropped click does not move the timestamp.
			if(Time.unscaledTime - lastClickTimeStamp < minClickInterval) { return; }
			lastClickTimeStamp = Time.unscaledTime;
			owner.OnCellClicked(cachedData);
		}
	}
}
