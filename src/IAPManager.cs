/*
 * Gates a set of animals behind a single unlock-all in-app purchase made through Unity IAP. Awake
 * reads the saved unlock flag from PlayerPrefs, and if it is not set, Start registers the
 * configured products with Unity Purchasing and puts each listed animal into its locked state. A
 * tap on locked content opens the panel, and the unlock button shows a swipe gate whose pass event
 * calls PurchaseAll. Unity IAP then calls back into ProcessPurchase or OnPurchaseFailed, which
 * route to PurchaseSuccess or PurchaseFail. The static store controller and extension provider are
 * filled only by OnInitialized, so PurchaseAll and TappedOnRestore check IsInitialized first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Animals that stay locked until the purchase is made; Start locks them and UnlockAll restores
    /// them.
    /// </summary>
    public List<Animal> lockedAnimals;
    public GameObject iapPanel;
    public GameObject iapGatePrefab;

	/// <summary>
	/// Awake overwrites this from PlayerPrefs, so the initializer value only holds until then; when
	/// it is true, Start skips store setup and locking.
	/// </summary>
	public static bool isUnlockedAll = true;

    [System.Serializable]
    public class MyProduct
    {
        public string name;
        public string storeID;
        /// <summary>
        /// Passed with name to ConfigurationBuilder.AddProduct in Start.
        /// </summary>
        public ProductType type = ProductType.NonConsumable;
    }

    public MyProduct[] products;

    private GenericMessage msgScript;
    /// <summary>
    /// Set when a purchase starts and cleared by PurchaseSuccess or PurchaseFail; while it is set,
    /// TappedOnUnlockAll shows the in-progress message instead of a new gate.
    /// </summary>
    private bool purchaseInProgress;

    public static IAPManager Instance;

    void Awake()
    {
        Instance = this;
		// A stored 1 means unlocked; a missing key reads as 0, so a first launch starts locked.
		isUnlockedAll = PlayerPrefs.GetInt("IsUnlockedAll", 0) == 1;
    }

	// Use this for initialization
	void Start ()
    {
		if (!isUnlockedAll)
		{
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (MyProduct product in products)
            {
                builder.AddProduct(product.name, product.type);
            }

            // Initialization is asynchronous and reports to OnInitialized or OnInitializeFailed;
            // until then IsInitialized returns false.
            UnityPurchasing.Initialize(this, builder);

            for (int i = 0; i < lockedAnimals.Count; i++)
            {
                lockedAnimals[i].state = Animal.State.Locked;
				lockedAnimals[i].SwapMaterialsToLocked();
            }
        }
	}

	public void UnlockAll()
	{
        // The flag is saved before the animals change, so the next Awake reads the unlocked state.
        PlayerPrefs.SetInt("IsUnlockedAll", 1);

        isUnlockedAll = true;

        for (int i = 0; i < lockedAnimals.Count; i++)
        {
            lockedAnimals[i].state = Animal.State.Idle;
            lockedAnimals[i].SwapMaterialsToUnlocked();
			lockedAnimals[i].Start();

			//SPECIAL CONDITIONS
			if(Bear.Instance.state == Animal.State.EndArea){
				// When the bear is already in the end area, each newly unlocked animal joins it at
				// once: end-area state, full colour, and particles when a particle system is
				// assigned.
				lockedAnimals[i].state = Animal.State.EndArea;
				lockedAnimals[i].FullColor();
				if(lockedAnimals[i].particleSystem != null) lockedAnimals[i].DoParticles(2);
			}
        }

		if (Bear.Instance.state == Animal.State.EndArea)
		{
			// Music clips are only added in the end area, and the coroutine spaces them out.
			StartCoroutine(AddUnlockedAnimalsClipsToMusic());
        }
    }

	/// <summary>
	/// Adds each unlocked animal's loop clip to the music one at a time, waiting 3 seconds before
	/// each one, so with 4 animals the last clip joins after 12 seconds; an animal with no clip
	/// name still uses up its 3-second slot.
	/// </summary>
	IEnumerator AddUnlockedAnimalsClipsToMusic()
	{
		int i = 0;
		while (i < lockedAnimals.Count)
		{
			yield return new WaitForSeconds(3);
            if (!string.IsNullOrEmpty(lockedAnimals[i].loopMusicClipName))
            {
				MusicManager.Instance.AddClipToMusic(lockedAnimals[i].loopMusicClipName, lockedAnimals[i]);
			}
			i++;
		}
    }

	public void TappedOnLockedContent()
	{
        Debug.Log("Tapped on locked content!");
        iapPanel.SetActive(true);
    }

	public void TappedOnUnlockAll()
	{
        if (purchaseInProgress)
        {
            // Reuses the current message while it still exists, otherwise shows a new one.
            if (msgScript == null || msgScript.gameObject == null)
            {
                msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseInProgress"));
            }
            else
            {
                msgScript.messageText.text = TextLocalization.GetString("PurchaseInProgress");
            }
        }
        else
        {
            // The gate goes on the menu canvas as the last sibling so it draws above the other UI;
            // PurchaseAll runs only when its onPass event fires.
            GameObject gate = Instantiate(iapGatePrefab);
            gate.transform.SetParent(UIMenu.Instance.canvasRect, false);
            gate.transform.SetAsLastSibling();
            SwipeGate sg = gate.GetComponent<SwipeGate>();
            sg.onPass.AddListener(PurchaseAll);
        }
    }

    public void TappedOnRestore()
    {
        if (IsInitialized())
        {
            // Restore only checks the receipt the store controller already holds: with a receipt
            // the content unlocks without a purchase, without one the normal gate-and-purchase
            // flow starts.
            UnityEngine.Purchasing.Product p = IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall");
            if (p != null)
            {
                bool hasUnlocked = IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall").hasReceipt;
                if (hasUnlocked)
                {
                    iapPanel.SetActive(false);
                    UnlockAll();
                }
                else
                {
                    TappedOnUnlockAll();
                }
            }
            else
            {
                // The unlock-all ID is unknown to the initialized store.
                msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseFailed"));
            }

        }
        else
        {
            msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseFailed"));
        }
    }

    public void PurchaseAll()
    {
        Debug.Log("!!!!-------------Purchasing All---------------!!!!");
        if (IsInitialized())
        {
            UnityEngine.Purchasing.Product p = IAPManager.iapStoreController.products.WithID("com.privetec.brownbear.unlockall");
            // The product must be both known and availableToPurchase; otherwise the failure
            // message shows and purchaseInProgress stays false.
            if (p != null && p.availableToPurchase)
            {
                // Set before InitiatePurchase, so a tap while the store dialog is open gets the
                // in-progress message and not a second gate.
                purchaseInProgress = true;
                msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseInProgress"));
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", p.definition.id));
                // The result arrives later through ProcessPurchase or OnPurchaseFailed.
                IAPManager.iapStoreController.InitiatePurchase(p);
            }
            else
            {
                Debug.LogError("-----------------------------------!!!!!!!!!!!!!!!!!!-------------------------------------------");
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseFailed"));
            }
        }
        else
        {
            Debug.LogError("-----------------------------------!!!!!!!!!!!!!!!!!!-------------------------------------------");
            Debug.LogError("-------------------------BuyProductID FAIL. Not initialized.------------------------------------");
            msgScript = GenericMessage.ShowMessage(TextLocalization.GetString("PurchaseFailed"));
        }
    }

    /// <summary>
    /// Dismisses the in-progress message and closes the panel for any product, but content unlocks
    /// only for the unlock-all ID.
    /// </summary>
    void PurchaseSuccess(string productName)
    {
        if (msgScript != null)
        {
            msgScript.FadeTapped();
        }
        iapPanel.SetActive(false);

        if (productName == "com.privetec.brownbear.unlockall")
        {
            UnlockAll();
        }

        purchaseInProgress = false;
    }


    void PurchaseFail(PurchaseFailureReason failureReason)
    {
        Debug.LogError("-----------------------------------!!!!!!!!!!!!!!!!!!-------------------------------------------");
        Debug.LogError("------------------------------------BuyProductID FAIL.------------------------------------------");
        Debug.LogError(failureReason.ToString());

        if (msgScript != null)
        {
            // A held message is updated in place with the store's failure reason in front, so
            // failures do not stack extra popups.
            msgScript.messageText.text = failureReason.ToString() + "\n" + TextLocalization.GetString("PurchaseFailed");
        }
        else
        {
            msgScript = GenericMessage.ShowMessage(failureReason.ToString() + "\n" + TextLocalization.GetString("PurchaseFailed"));
        }

        purchaseInProgress = false;
    }

    private bool IsInitialized()
    {
        // Both are assigned together only in OnInitialized, so false means initialization has not
        // finished or has failed.
        return iapStoreController != null && iapStoreExtensionProvider != null;
    }

    //BEGIN ACTUAL IAP STORE LOGIC
    public static IStoreController iapStoreController;
    /// <summary>
    /// Static, so the values outlive this instance and the controller can be read from other code
    /// through IAPManager.iapStoreController.
    /// </summary>
    private static IExtensionProvider iapStoreExtensionProvider;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        iapStoreController = controller;
        iapStoreExtensionProvider = extensions;
    }

    /// <summary>
    /// This only logs; the controller stays null, so every later purchase or restore attempt shows
    /// the failure message.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
        Debug.LogError("---------------------!!!!!!!!!!!!!!!!!!!-----------------------");
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        //Handle successful purchases here
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        PurchaseSuccess(args.purchasedProduct.definition.id);

        // Complete tells Unity IAP the purchase needs no further handling, since PurchaseSuccess
        // has already unlocked and saved the unlock-all content.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        //Handle FAILED purchases here
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        // The purchase state is reset by PurchaseFail.
        PurchaseFail(failureReason);
    }
}
