// Stand-in for the Android native plugin types (Stan's Assets style): the SA_Singleton base, Google Play
// billing (AndroidInAppPurchaseManager: the store loads with placeholder prices and every purchase ends
// unpaid, as a cancelled purchase), the rate-us dialog (answers "later") and the Twitter manager (signs in
// as the local user of this data folder, see StandInAccount).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A MonoBehaviour singleton: Instance finds the component or creates a GameObject holding it.</summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string orderId;
    public string originalJson;
    public string signature;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string LocalizedPrice;
}

public class BillingResult
{
    public const int OK = 0;
    public const int USER_CANCELED = 1;
    public const int ITEM_NOT_OWNED = 8;

    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }

    public bool isSuccess
    {
        get { return response == OK; }
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public GooglePurchaseTemplate GetPurchaseDetails(string sku)
    {
        return Purchases.Find(p => p.SKU == sku);
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    /// <summary>Makes purchases succeed. Set only by tests.</summary>
    public static bool TestPaid;

    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

    public AndroidInventory Inventory = new AndroidInventory();

    private readonly List<string> skus = new List<string>();

    public void AddProduct(string sku)
    {
        skus.Add(sku);
    }

    public void LoadStore(string base64Key)
    {
        // The key is ignored and setup reports OK at once; the real plugin first connects to the
        // Google Play billing service.
        ActionBillingSetupFinished(new BillingResult(BillingResult.OK, "Billing stand-in ready"));
    }

    public void RetrieveProducDetails()
    {
        Inventory.Products.Clear();
        foreach (string sku in skus)
        {
            // Title is the SKU itself; the real call fetches each product's title and price from
            // Google Play.
            Inventory.Products.Add(new GoogleProductTemplate { SKU = sku, Title = sku, LocalizedPrice = "$0.99" });
        }
        ActionRetrieveProducsFinished(new BillingResult(BillingResult.OK, "Products loaded"));
    }

    public void Purchase(string sku)
    {
        var purchase = new GooglePurchaseTemplate { SKU = sku };
        if (!TestPaid)
        {
            Debug.Log("Billing stand-in: purchase of " + sku + " not paid");
            // The result arrives before Purchase returns, with no purchase screen; the real plugin
            // shows Google Play's purchase flow and reports later.
            ActionProductPurchased(new BillingResult(BillingResult.USER_CANCELED, "Not paid", purchase));
            return;
        }
        purchase.orderId = "TEST." + Guid.NewGuid().ToString("N");
        purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}";
        purchase.signature = "test";
        Inventory.Purchases.Add(purchase);
        ActionProductPurchased(new BillingResult(BillingResult.OK, "Purchased", purchase));
    }

    public void Consume(string sku)
    {
        GooglePurchaseTemplate purchase = Inventory.GetPurchaseDetails(sku);
        if (purchase == null)
        {
            ActionProductConsumed(new BillingResult(BillingResult.ITEM_NOT_OWNED, "Not owned", new GooglePurchaseTemplate { SKU = sku }));
            return;
        }
        // Only the local list changes; the real call asks Google Play to consume the purchase.
        Inventory.Purchases.Remove(purchase);
        ActionProductConsumed(new BillingResult(BillingResult.OK, "Consumed", purchase));
    }
}

public enum AndroidDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

/// <summary>The rate dialog: logs its texts and answers REMIND ("later") on the next frame.</summary>
public class AndroidRateUsPopUp : MonoBehaviour
{
    public event Action<AndroidDialogResult> ActionComplete = delegate { };

    private string text;

    public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
    {
        var popUp = new GameObject("AndroidRateUsPopUp").AddComponent<AndroidRateUsPopUp>();
        popUp.text = title + ": " + message + " [" + yes + " | " + later + " | " + no + "] " + url;
        return popUp;
    }

    void Start()
    {
        Debug.Log("Rate dialog stand-in: " + text + " -> later");
        // Nothing is shown; the real popup waits for the user to pick an answer.
        ActionComplete(AndroidDialogResult.REMIND);
        Destroy(gameObject);
    }
}

public class TWResult
{
    public bool IsSucceeded;

    public TWResult(bool succeeded)
    {
        IsSucceeded = succeeded;
    }
}

public class TwitterUserInfo
{
    public string id;
    public string name;
}

public class AndroidTwitterManager : SA_Singleton<AndroidTwitterManager>
{
    public event Action<TWResult> OnTwitterInitedAction = delegate { };
    public event Action<TWResult> OnAuthCompleteAction = delegate { };
    public event Action<TWResult> OnUserDataRequestCompleteAction = delegate { };

    public bool IsInited { get; private set; }
    public bool IsAuthed { get; private set; }
    public string AccessToken { get; private set; }
    public string AccessTokenSecret { get; private set; }
    public TwitterUserInfo userInfo { get; private set; }

    public void Init()
    {
        IsInited = true;
        OnTwitterInitedAction(new TWResult(true));
    }

    public void AuthenticateUser()
    {
        // No sign-in page opens; the real manager goes through Twitter's web login.
        IsAuthed = true;
        AccessToken = StandInAccount.Token("twitter");
        AccessTokenSecret = "secret-" + StandInAccount.Id("twitter");
        Debug.Log("Twitter stand-in: signed in as " + StandInAccount.FullName);
        OnAuthCompleteAction(new TWResult(true));
    }

    public void LoadUserData()
    {
        if (IsAuthed)
        {
            userInfo = new TwitterUserInfo { id = StandInAccount.Id("twitter"), name = StandInAccount.FullName };
        }
        OnUserDataRequestCompleteAction(new TWResult(IsAuthed));
    }

    public void LogOut()
    {
        IsAuthed = false;
        AccessToken = null;
        AccessTokenSecret = null;
        userInfo = null;
    }
}
