/*
 * Button that opens the disable-ads purchase pack through iapPurchase, shown only while no in-app
 * purchase has been recorded.
 */
using UnityEngine;

public class DisableAdsButton : MonoBehaviour
{
    [SerializeField]
    private IAPInstantBuyCurrencyPopupView iapPurchase;

    [SerializeField]
    private bool correctForSafeAreaBottomMargin = true;

    private void Awake()
    {
        base.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        GameController.PlayerData.purchasedAnyIAP.onValueChange -= OnValueChanged_PurchasedAnyIAP;
    }

    private void OnValueChanged_PurchasedAnyIAP(bool oldValue, bool newValue)
    {
        // A newValue of true (some purchase made) hides the button; false shows it.
        base.gameObject.SetActive(!newValue);
    }

    public void OnPress_DisableAds()
    {
        iapPurchase.ShowDisableIAPPack();
    }
}
