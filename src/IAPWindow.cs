/*
 * Brings the purchase window to the front when enabled and labels the unlock-all button with the
 * store's localized price, or a plain label if no price is available. Disabling it restores the
 * time scale to 1 and re-centres the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPWindow : MonoBehaviour {

    public RectTransform mainMenuRect;
    public Text buyAllText;

    private string localizedPrice;

	// Use this for initialization
	void Start () {
	
	}
   
    void OnEnable()
    {
        transform.SetAsLastSibling();

        // The price is cached after the first successful lookup, so later enables skip both the
        // store query and the label update.
        if (string.IsNullOrEmpty(localizedPrice))
        {
            if(IAPManager.iapStoreController != null && IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall") != null && IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall").availableToPurchase )
            {
                localizedPrice = IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall").metadata.localizedPriceString;
            }

            if (string.IsNullOrEmpty(localizedPrice))
            {
                buyAllText.text = TextLocalization.GetString("UnlockAll");
            }
            else
            {
                string pattern = TextLocalization.GetString("UnlockAllFor");
                // The localized pattern marks the price position with '#'.
                pattern = pattern.Replace("#", localizedPrice);
                buyAllText.text = pattern;
            }
        }
    }

    void OnDisable()
    {
        Time.timeScale = 1;
        mainMenuRect.anchoredPosition = Vector2.zero;
    }
}
