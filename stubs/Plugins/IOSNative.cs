// Stand-in for the iOS native plugin types (Stan's Assets style): StoreKit billing (IOSInAppPurchaseManager:
// no store loads here, so nothing can be bought: unpaid), native message popups (logged), the dialog
// result, and the Game Center player (the local user of this data folder, see StandInAccount).
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Error
{
    public int Code;
    public string Description;

    public ISN_Error(int code, string description)
    {
        Code = code;
        Description = description;
    }

    public override string ToString()
    {
        return Code + " " + Description;
    }
}

public class ISN_Result
{
    public bool IsSucceeded;
    public ISN_Error Error;

    public ISN_Result(bool succeeded, ISN_Error error = null)
    {
        IsSucceeded = succeeded;
        Error = error;
    }
}

public enum InAppPurchaseState
{
    Purchased,
    Restored,
    Deferred,
    Failed
}

public class IOSStoreKitResult : ISN_Result
{
    public string ProductIdentifier;
    public InAppPurchaseState State;
    public string Receipt;

    public IOSStoreKitResult(string productId, InAppPurchaseState state, ISN_Error error = null)
        : base(state != InAppPurchaseState.Failed, error)
    {
        ProductIdentifier = productId;
        State = state;
    }
}

public class IOSStoreKitRestoreResult : ISN_Result
{
    public IOSStoreKitRestoreResult(bool succeeded, ISN_Error error = null) : base(succeeded, error)
    {
    }
}

public class IOSProductTemplate
{
    public string Id;
    public string DisplayName;
    public string LocalizedPrice;
}

public enum IOSDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
    public static Action<ISN_Result> OnStoreKitInitComplete = delegate { };

    public List<IOSProductTemplate> Products = new List<IOSProductTemplate>();

    /// <summary>No StoreKit here: the store never loads.</summary>
    public bool IsStoreLoaded
    {
        get { return false; }
    }

    public void RestorePurchases()
    {
        Debug.Log("StoreKit stand-in: nothing to restore");
    }
}

public static class IOSNativePopUpManager
{
    public static void showMessage(string title, string message)
    {
        Debug.Log("iOS popup stand-in: " + title + ": " + message);
    }
}

public class GK_Player
{
    public string Id;
    public string DisplayName;
}

public static class GameCenterManager
{
    public static GK_Player Player
    {
        get { return new GK_Player { Id = StandInAccount.Id("gamecenter"), DisplayName = StandInAccount.FullName }; }
    }
}
