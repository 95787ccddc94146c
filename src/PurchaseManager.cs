/*
 * Runs in-app purchases through the Android billing plugin and confirms each one with the game
 * server before reporting back to the caller. Start registers the product ids and billing events
 * once; a Buy call stores a single pending callback, shows the loading popup and starts the
 * purchase. A purchased or already-owned item is sent to the server as a RequestSyncInApp, or
 * queued until the connection is authenticated, and syncAnswer then consumes consumable items or
 * finishes directly for the skins unlock. CallBack reports 1 for success, 0 for failure and 2 for
 * a deferred iOS transaction, then hides the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PurchaseManager : MonoBehaviour 
{
	private static PurchaseManager instance = null;

	/// <summary>
	/// Only one purchase can be pending: each Buy call overwrites this, and CallBack clears it
	/// after one use.
	/// </summary>
	private static Action<int> _lastCallback = null;

	/// <summary>
	/// Filled from the store's product list and keyed by SKU; the price getters return null until
	/// it is filled.
	/// </summary>
	private static Dictionary<string, string> localizedPrices = new Dictionary<string, string>();

	private const string android_base64_key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private const int ITEM_ALREADY_OWNED = 7;

	private const string IOS_UNLIMSKINS = "unlimitedskins";
	private const string IOS_MASSBOOST = "massboost";
	private const string IOS_UNIONBOOST = "unionboost";
	private const string IOS_SHOWMASS = "showmass";
	private const string IOS_SMALLCOINS = "smallcoinspack";
	private const string IOS_MEDIUMCOINS = "mediumcoinspack";

	private const string ANDROID_UNLIMSKINS = "bacteria.unlimitedskins";
	private const string ANDROID_MASSBOOST = "bacteria.massboost";
	private const string ANDROID_UNIONBOOST = "bacteria.unionboost";
	private const string ANDROID_SHOWMASS = "bacteria.showmass";
	private const string ANDROID_SMALLCOINS = "bacteria.smallcoinspack";
	private const string ANDROID_MEDIUMCOINS = "bacteria.mediumcoinspack";

	/// <summary>
	/// Static guard so Start registers products and event handlers at most once per run.
	/// </summary>
	private static bool ListnersAdded = false;

	private static bool syncedWithServer = false;

	/// <summary>
	/// Store ids in use, assigned in Start; the Buy and price methods read them, so they hold the
	/// Android ids only after Start has run.
	/// </summary>
	private static string sku_skins = String.Empty;
	private static string sku_mass = String.Empty;
	private static string sku_union = String.Empty;
	private static string sku_showmass = String.Empty;
	private static string sku_smallcoins = String.Empty;
	private static string sku_mediumcoins = String.Empty;

	/// <summary>
	/// Keeps the first manager alive across scene loads and destroys any later copy.
	/// </summary>
	void Awake()
	{
		Debug.Log ("Purchase Manager loading...");

		if (instance != null) 
		{
			Debug.LogError( "Purchase Manager already loaded...");
			Destroy(gameObject);
			return;
		} 
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (ListnersAdded)
			return;

		sku_mass = ANDROID_MASSBOOST;
		sku_union = ANDROID_UNIONBOOST;
		sku_skins = ANDROID_UNLIMSKINS;
		sku_showmass = ANDROID_SHOWMASS;
		sku_smallcoins = ANDROID_SMALLCOINS;
		sku_mediumcoins = ANDROID_MEDIUMCOINS;

		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_UNLIMSKINS);
		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_MASSBOOST);
		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_UNIONBOOST);
		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_SHOWMASS);
		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_SMALLCOINS);
		AndroidInAppPurchaseManager.Instance.AddProduct (ANDROID_MEDIUMCOINS);
		
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

		// Connecting is asynchronous; OnBillingConnected continues the setup.
		AndroidInAppPurchaseManager.Instance.LoadStore (android_base64_key);

		ListnersAdded = true;
	}

    /// <summary>
    /// Passes the result to the pending caller, if any, and hides the loading popup even when no
    /// purchase was pending.
    /// </summary>
    private static void CallBack(int result)
	{
		if (!ReferenceEquals (_lastCallback, null)) 
		{
			_lastCallback (result);
		}
		LoadingPopup.Hide();
		_lastCallback = null;
	}

	private static void OnProductPurchased(BillingResult result)
	{
		if (result.isSuccess) 
		{
			string sku = result.purchase.SKU;

			// A successful purchase of a listed SKU is sent to the server for confirmation; an
			// unlisted SKU is only logged.
			Dictionary<string, int> type = new Dictionary<string, int>
			{ 
				{ANDROID_SMALLCOINS, 0 },
				{ANDROID_MEDIUMCOINS, 0 },
				{ANDROID_SHOWMASS, 0},
				{ANDROID_UNIONBOOST, 0},
				{ANDROID_MASSBOOST, 0},
				{ANDROID_UNLIMSKINS, 1}
			};

			int t;
			if (sku != null && type.TryGetValue(sku, out t))
			{
				switch(t)
				{
					case 0:
					{
						sync(result.purchase);
						break;
					}
					case 1:
					{
						sync(result.purchase);
						break;
					}
				}
			}
		}
		else if(result.response == ITEM_ALREADY_OWNED) 
		{
			sync(AndroidInAppPurchaseManager.Instance.Inventory.GetPurchaseDetails(result.purchase.SKU));
		}
		else 
		{
            Debug.Log("Product Purchase Failed: " + "" + result.response + " " + result.message);
            CallBack(0);
		}

		Debug.Log("Purchased Response: " + result.response.ToString() + " " + result.message);
	}
	
	private static void OnProductConsumed(BillingResult result) 
	{
		// Consuming ends a consumable purchase after the server confirmed it; already-owned is
		// treated as success.
		if (result.isSuccess || result.response == ITEM_ALREADY_OWNED) 
		{
			CallBack(1);
		} 
		else 
		{
			Debug.Log("Product Cousume Failed: " + result.response.ToString() + " " + result.message);
		    CallBack(0);
		}
		
		Debug.Log("Cousume Response: " + result.response.ToString() + " " + result.message);
	}

	private static void OnBillingConnected(BillingResult result) 
	{
		// Each setup handler unsubscribes itself so it runs once per connection attempt.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if (result.isSuccess) 
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
		}
		Debug.Log("Connection Response: " + result.response.ToString() + " " + result.message);
	}
	
	private static void OnRetrieveProductsFinised(BillingResult result) 
	{
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		
		if (result.isSuccess) 
		{
			Debug.Log ("Billing result " + result.response.ToString() + " " + result.message);

			// Prices are cached first, then any purchases the player already owns are sent to the
			// server.
			UpdateStoreData();
			sync();
		} 
		else 
		{
			Debug.Log("Connection Responce " + result.response.ToString() + " " + result.message);
		}
	}

	private static void UpdateStoreData() 
	{
        foreach (GoogleProductTemplate p in AndroidInAppPurchaseManager.Instance.Inventory.Products) 
		{
			Debug.Log("Loaded product: " + p.Title);

			// The displayed price is shortened by a text replacement before storing.
			string price = p.LocalizedPrice.Replace("руб","р");
			
			// Dictionary.Add throws if the SKU is already present.
			localizedPrices.Add(p.SKU, price);
		}
	}

	public static void BuyUnlimitedSkins(Action<int> callback)
	{
		_lastCallback = callback;

		BuySku (sku_skins);
	}

	/// <summary>
	/// An unknown boost type logs an error and returns before BuySku, so no popup is shown and the
	/// stored callback is not invoked.
	/// </summary>
	public static void BuyBoost(BoostType type, Action<int> callback)
	{
		_lastCallback = callback;

		string sku = null;

		switch (type) 
		{
			case BoostType.Mass: 
			{
				sku = sku_mass;
				break;
			}
			case BoostType.Union: 
			{
				sku = sku_union;
				break;
			}
			case BoostType.ShowMass: 
			{
				sku = sku_showmass;
				break;
			}
			default:
				Debug.LogError("Unknown boost type: " + type);
				return;
		}

		BuySku (sku);
	}

	public static void BuyCoins(CoinsShopType type, Action<int> callback)
	{
		_lastCallback = callback;

		string sku = null;
		
		switch (type) 
		{
			case CoinsShopType.SMALL_PACK: 
			{
				sku = sku_smallcoins;
				break;
			}
			case CoinsShopType.MEDIUM_PACK: 
			{
				sku = sku_mediumcoins;
				break;
			}
			default:
				Debug.LogError("Unknown coins type: " + type);
				return;
		}
		
		BuySku (sku);
	}

	private static void BuySku(string sku)
	{
		LoadingPopup.Show ();
		AndroidInAppPurchaseManager.Instance.Purchase (sku);
	}

	/// <summary>
	/// Returns the cached localized price, or null when products have not been loaded.
	/// </summary>
	public static string GetUnlimPrice()
	{
		if (localizedPrices.ContainsKey (sku_skins)) 
		{
			return localizedPrices [sku_skins];
		}
		return null;
	}

	public static string GetBoostPrice(BoostType boostType)
	{
		string sku = null;
		
		switch (boostType) 
		{
			case BoostType.Mass: 
			{
				sku = sku_mass;
				break;
			}
			case BoostType.Union: 
			{
				sku = sku_union;
				break;
			}
			case BoostType.ShowMass: 
			{
				sku = sku_showmass;
				break;
			}
			default:
				return null;
		}
		if (localizedPrices.ContainsKey (sku)) 
		{
			return localizedPrices [sku];
		}
		return null;
	}

	public static string GetCoinsPrice(CoinsShopType type)
	{
		string sku = null;
		
		switch (type) 
		{
			case CoinsShopType.SMALL_PACK: 
			{
				sku = sku_smallcoins;
				break;
			}
			case CoinsShopType.MEDIUM_PACK: 
			{
				sku = sku_mediumcoins;
				break;
			}
			default:
				return null;
		}
		if (localizedPrices.ContainsKey (sku)) 
		{
			return localizedPrices [sku];
		}
		return null;
	}

	/// <summary>
	/// Sends every owned purchase to the server at most once per session; if the client is not yet
	/// authenticated it returns without setting the flag, so a later call can retry.
	/// </summary>
	public static void sync()
	{
		if (syncedWithServer)
			return;

		if(NetworkManager.Instance.NetworkState != NetworkManager.NetState.ServerAuthed)
			return;

		foreach (GooglePurchaseTemplate item in AndroidInAppPurchaseManager.Instance.Inventory.Purchases) 
		{
			sync(item);
		}
		
		syncedWithServer = true;
	}

	/// <summary>
	/// Server reply to a sync: a failure reports 0, a confirmed consumable is consumed and finishes
	/// in OnProductConsumed, and a confirmed skins unlock reports 1 at once. An SKU matching none
	/// of these leaves the callback pending.
	/// </summary>
	public static void syncAnswer(string orderId, string SKU, bool success)
	{
		if (!success) 
		{
			CallBack (0);
			return;
		}

		if (SKU == sku_mass ||
		    SKU == sku_union ||
		    SKU == sku_showmass ||
			SKU == sku_smallcoins || 
			SKU == sku_mediumcoins) 
		{
			AndroidInAppPurchaseManager.Instance.Consume (SKU);
		} 
		else if (SKU == sku_skins) 
		{
			CallBack(1);
		}
	}

	/// <summary>
	/// Sends the Android purchase details to the server now if authenticated, otherwise queues the
	/// request on GameBoard to be sent after connecting.
	/// </summary>
	private static void sync(GooglePurchaseTemplate gpt)
	{		
		var sync = new RequestSyncInApp (gpt);
		
		if (NetworkManager.Instance.NetworkState == NetworkManager.NetState.ServerAuthed) 
		{
			Debug.Log("Sending purchase sync SKU:" + gpt.SKU + " order:" + gpt.orderId + " json:" + gpt.originalJson + " sig:" + gpt.signature);
			NetworkManager.Instance.SendPacket(sync);
		} 
		else
		{
			Debug.Log("Scheduling purchase sync SKU:" + gpt.SKU + " order:" + gpt.orderId + " json:" + gpt.originalJson + " sig:" + gpt.signature);
			GameBoard.instance.ScheduleOnConnect(sync);
		}
	}

	/// <summary>
	/// iOS counterpart of UpdateStoreData: unsubscribes itself, then caches each product's
	/// localized price by product id.
	/// </summary>
	private static void OnStoreKitInitComplete (ISN_Result result)
	{
		IOSInAppPurchaseManager.OnStoreKitInitComplete -= OnStoreKitInitComplete;
		
		if(result.IsSucceeded) 
		{
			Debug.Log("Inited successfully, Avaliable products count: " + IOSInAppPurchaseManager.Instance.Products.Count);
			
			foreach(IOSProductTemplate tpl in IOSInAppPurchaseManager.Instance.Products) 
			{
				string price = tpl.LocalizedPrice.Replace('₽','р');

				localizedPrices.Add(tpl.Id, price);
				Debug.Log("id: " + tpl.Id);
				Debug.Log("title: " + tpl.DisplayName);
				Debug.Log("localizedPrice: " + tpl.LocalizedPrice);
				Debug.Log("-------------");
			}
		} 
		else
		{
			Debug.Log("StoreKit Init Failed.  Error code: " + result.Error.Code + "\n" + "Error description:" + result.Error.Description);
		}
	}

	/// <summary>
	/// Maps an iOS transaction state onto the flow: purchased or restored receipts go to the
	/// server, deferred reports 2, and failed or any other state reports 0.
	/// </summary>
	private static void OnTransactionComplete (IOSStoreKitResult responce)
	{
		Debug.Log ("OnTransactionComplete: " + responce.ProductIdentifier);
		Debug.Log ("OnTransactionComplete: state: " + responce.State);
		switch(responce.State) 
		{
			case InAppPurchaseState.Purchased:
			case InAppPurchaseState.Restored:
			{
				sync(responce.Receipt);
				break;
			}
			case InAppPurchaseState.Deferred:
			{
				CallBack(2);
				break;
			}
			case InAppPurchaseState.Failed:
			{
				CallBack(0);
				Debug.Log("Transaction failed with error, code: " + responce.Error.Code);
				Debug.Log("Transaction failed with error, description: " + responce.Error.Description);
				break;
			}
			default:
			{
				CallBack(0);
				break;
			}
		}
	}

	/// <summary>
	/// Reports whether the iOS store has loaded.
	/// </summary>
	public static bool Available()
	{
		return IOSInAppPurchaseManager.Instance.IsStoreLoaded;
	}

	/// <summary>
	/// iOS receipt version of sync: sent now when authenticated, otherwise queued until connect.
	/// </summary>
	private static void sync(string iosJson)
	{
		var sync = new RequestSyncInApp (iosJson);
		
		if (NetworkManager.Instance.NetworkState == NetworkManager.NetState.ServerAuthed) 
		{
			Debug.Log("Sending purchase sync IOS:" + iosJson);
			NetworkManager.Instance.SendPacket(sync);
		} 
		else
		{
			Debug.Log("Sending purchase sync IOS:" + iosJson);
			GameBoard.instance.ScheduleOnConnect(sync);
		}
	}


	private static void OnRestoreComplete(IOSStoreKitRestoreResult res) 
	{
		LoadingPopup.Hide();
		if(res.IsSucceeded)
		{
			IOSNativePopUpManager.showMessage("Success", "Restore Completed");
		} 
		else
		{
			IOSNativePopUpManager.showMessage("Error: " + res.Error.Code, res.Error.Description);
		}
	}

	/// <summary>
	/// Shows the loading popup until OnRestoreComplete hides it and shows a native result message.
	/// </summary>
	public static void Restore()
	{
		LoadingPopup.Show();
		IOSInAppPurchaseManager.Instance.RestorePurchases();
	}
}
