/*
 * Rate-app popup that shows platform-specific objects and a promo image when the native review
 * prompt is unavailable. The image is loaded when the view appears without one and is released
 * when the view disappears or is destroyed. The pack highlight effect stays off while the popup is
 * visible. When native review is supported, the view requests it and closes itself right after
 * appearing.
 */
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public sealed class RateAppPromoViewController : TSViewController
{
	[SerializeField]
	private GameObject[] androidOnlyObjects;

	[SerializeField]
	private GameObject[] iosOnlyObjects;

	[SerializeField]
	private RawImage imageRateAppPromo;

	private Texture2D loadedImage;

	private bool iosSupportsNewRatingApp;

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

	private void Awake()
	{
		// With native rating unsupported, Android-only objects are switched on and iOS-only ones
		// off, skipping null arrays and entries.
		bool showAndroidObjects = true;
		bool showIosObjects = false;
		iosSupportsNewRatingApp = RateAppView.IsNewRatingSupported();
		if (!iosSupportsNewRatingApp)
		{
			if (androidOnlyObjects != null)
			{
				for (int i = 0; i < androidOnlyObjects.Length; i++)
				{
					if (androidOnlyObjects[i] != null)
					{
						androidOnlyObjects[i].SetActive(showAndroidObjects);
					}
				}
			}
			if (iosOnlyObjects != null)
			{
				for (int j = 0; j < iosOnlyObjects.Length; j++)
				{
					if (iosOnlyObjects[j] != null)
					{
						iosOnlyObjects[j].SetActive(showIosObjects);
					}
				}
			}
		}
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		if (!iosSupportsNewRatingApp)
		{
			if (loadedImage == null)
			{
				LoadImage();
			}
			PackHighlightEffect.SetHighlightEffect(active: false);
		}
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		if (iosSupportsNewRatingApp)
		{
			NativeReviewRequest.RequestReview();
			Back();
		}
		UREvents.SetCurrentScreen("Rate App");
	}

	public override void ViewDidDisappear(bool animated)
	{
		if (!iosSupportsNewRatingApp)
		{
			if (loadedImage != null)
			{
				UnloadImage();
			}
			PackHighlightEffect.SetHighlightEffect(active: true);
			base.ViewDidDisappear(animated);
		}
	}

	private void OnDestroy()
	{
		if (loadedImage != null)
		{
			UnloadImage();
		}
	}

	private void LoadImage()
	{
		// Unloading first releases any texture already held before the new one is requested.
		UnloadImage();
		Singleton<ResourceLoader>.Instance.Load("GUI/rate_app_image", OnImageLoaded);
	}

	private void OnImageLoaded(UnityEngine.Object loadedObj)
	{
		if (loadedObj != null)
		{
			// A loaded object that is not a Texture2D becomes null through the as cast, leaving
			// the image empty.
			loadedImage = (loadedObj as Texture2D);
			imageRateAppPromo.texture = loadedImage;
		}
	}

	private void UnloadImage()
	{
		if (loadedImage != null)
		{
			Resources.UnloadAsset(loadedImage);
			loadedImage = null;
			Singleton<ResourceLoader>.Instance.Unload("GUI/rate_app_image");
		}
	}

	public void OnPlayClicked()
	{
		// Both buttons act only when a navigation controller exists and is not in a transition.
		if (!(base.NavigationController == null) && !base.NavigationController.IsInTransition)
		{
			Back();
			RateAppView.OpenRateAppView();
		}
	}

	public void OnNoThanksClicked()
	{
		if (!(base.NavigationController == null) && !base.NavigationController.IsInTransition)
		{
			Back();
		}
	}
}
