/*
 * Fronts an in-app purchase backend, IAPUnity behind IAPInterface, for a fixed set of product ids.
 * Initialize creates the backend and hands it the singleton. Only OnInitialized marks the manager
 * ready. OnPurchaseSuccess and OnPurchaseFailed run the callbacks stored by the latest
 * OnPurchaseClicked. RestoreProductAction grants content for one id, records one-time products
 * under RESTORED_ keys so they are granted at most once, and collects their titles in
 * RestoredPurchases.
 */
using UnityEngine;

public class IAPManager
{
    private static IAPManager _instance;

    /// <summary>
    /// RestoreProductAction switches on these exact strings.
    /// </summary>
    public const string CoinPack1 = "package_3000_coins";
    public const string CoinPack2 = "package_12000_coins";
    public const string CoinPack3 = "package_50000_coins";

    public const string StoryPack = "package_story_full";
    public const string Bundle1 = "package_story_full_plus_50000_coins";

    public const string Bundle2 = "package_unlock_story_plus_base_aliens_plus_50000_coins";
    public const string Bundle3 = "package_story_full_plus_upgraded_base_aliens_plus_50000_coins";
    public const string Bundle4 = "package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins";

    /// <summary>
    /// Only OnInitialized sets this to true. Until then, OnPurchaseClicked fails at once.
    /// </summary>
    bool _initialized = false;
    System.Action _successCallback;
	System.Action _failCallback;

    IAPInterface _interface;

    public IAPManager(){
        Trace.Log("NEW IAP MANAGER");
    }

    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPManager();
            }
            return _instance;
        }
    }
    
    public void Initialize()
    {
		_initialized = false;

        _interface = new IAPUnity(); 
        // Passes _instance, which is this object only when Initialize is called through Instance.
        _interface.SetManager(_instance);
        _interface.InitializeWithProducts();
    }
    
    public void OnInitialized()
    {
        _initialized = true;
    }

    public bool HasInitialized(){
        return _initialized;
    }
        
    /// <summary>
    /// Stores the callbacks first, replacing any from an earlier purchase, so the next success or
    /// failure report reaches this caller.
    /// </summary>
    public void OnPurchaseClicked(string productId, System.Action success, System.Action fail)
    {
        _successCallback = success;
        _failCallback = fail;

        if (HasInitialized())
        {
            _interface.PurchaseProduct(productId);
        }
        else
        { 
            Debug.Log("[IAP] Not Initialized " + productId);
            OnPurchaseFailed(productId);
        }
    }

    /// <summary>
    /// Clears only the success callback. The fail callback stays until the next OnPurchaseClicked
    /// replaces it.
    /// </summary>
    public void OnPurchaseSuccess(string productId)
    {
        if (_successCallback != null){
			_successCallback();
        }

		_successCallback = null;
    }

    public void OnPurchaseFailed(string productId)
    {
        if (_failCallback != null){
			_failCallback();
        }

		_failCallback = null;
    }

	/// <summary>
	/// Set by RestoreProductAction when it grants a product. The string gets one title per line.
	/// </summary>
	public bool DidRestorePurchases = false;
	public string RestoredPurchases = "";

    public void RestoreProducts(System.Action<bool> callback){

        _interface.RestoreProducts(callback);
    }

    public string GetProductTitle(string id){
        return _interface.GetProductTitle(id);
    }

    public string GetProductDescription(string id){
        return _interface.GetProductDescription(id);
    }

    public string GetProductPrice(string id){
        return _interface.GetProductPrice(id);
    }

    /// <summary>
    /// One-time products are marked with 1 under RESTORED_ plus the id. Any other value reads as
    /// not restored.
    /// </summary>
    public bool GetProductRestored(string id)
    {
        return DataMaskManager.GetDecryptedInt("RESTORED_" + id, 0) == 1;
    }

    public void SetProductRestored(string id, bool isRestored)
    {
        DataMaskManager.SetEncryptedInt("RESTORED_" + id, isRestored ? 1 : 0);
    }

    /// <summary>
    /// Returns true only when this call granted content. Coin packs are never marked, so each call
    /// grants their coins again. Story and bundles are marked, so a second call returns false
    /// early. Unknown ids grant nothing and return false.
    /// </summary>
    public bool RestoreProductAction(string id)
    {
        Debug.Log("[IAP] Trying to Restore " + id);
        if (GetProductRestored(id))
        {
            Debug.Log("[IAP] Already Restored " + id);
            return false; // already restored
        }

		Debug.Log("[IAP] Restoring " + id);

		bool isRestored = false;
        switch (id)
        {
			// Null-conditional calls skip the coin display update when there is no main camera or
			// no UISceneHandler on it.
			case CoinPack1 :
				IAPActions.BuyCoins(3000);
                isRestored = true;
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(3000);
				Debug.Log("[IAP] Redeeming " + id);
				break;
			case CoinPack2 :
				IAPActions.BuyCoins(12000);
                isRestored = true;
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(12000);
				Debug.Log("[IAP] Redeeming " + id);
				break;
			case CoinPack3 :
				IAPActions.BuyCoins(50000);
                isRestored = true;
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(50000);
				Debug.Log("[IAP] Redeeming " + id);
				break;                    

			case StoryPack:
                IAPActions.BuyStory();
                isRestored = true;
				SetProductRestored(id, true);
				Debug.Log("[IAP] Redeeming " + id);
				break;

			case Bundle1:
	            IAPActions.BuyStory();
				IAPActions.BuyCoins(50000);
                isRestored = true;
                SetProductRestored(id, true);
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(50000);
				Debug.Log("[IAP] Restored " + id);
				break;
			case Bundle2:
				// Bundle2 to Bundle4 grant through IAPActions and raise the shown coin total by
				// 50000.
				IAPActions.BuyBundle2();
                isRestored = true;
                SetProductRestored(id, true);
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(50000);
				Debug.Log("[IAP] Restored " + id);
				break;
			case Bundle3:
				IAPActions.BuyBundle3();
                isRestored = true;
				SetProductRestored(id, true);
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(50000);
				Debug.Log("[IAP] Restored " + id);
				break;
			case Bundle4:
				IAPActions.BuyBundle4();
                isRestored = true;
				SetProductRestored(id, true);
                ((Camera.main)?.GetComponent<UISceneHandler>())?.UpdateCoins(50000);
				Debug.Log("[IAP] Restored " + id);
				break;
        }

		if (isRestored)
		{
			DidRestorePurchases = true;
			// Appends the backend's product title and a newline.
			RestoredPurchases = RestoredPurchases += GetProductTitle(id) + "\n";
			return true;
		}
        return false;
    }
}
