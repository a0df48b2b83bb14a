// Stand-in for the Unibill billing plugin (Unibiller, the store client). There is no store here: the
// biller is ready one frame after Initialise, lists three coin packs (indexes 0..2 as in
// LocalPlayer.AddUnibillPayment), and every purchase is answered unpaid. Only a test's own call of
// CompletePurchaseForTest completes a purchase; nothing in the game or host calls it.
using System;
using UnityEngine;

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<bool> onTransactionsRestored;

    static readonly PurchasableItem[] items =
    {
        new PurchasableItem("coinpack1"),
        new PurchasableItem("coinpack2"),
        new PurchasableItem("coinpack3")
    };

    /// <summary>The store's products, always the same objects.</summary>
    public static PurchasableItem[] AllPurchasableItems
    {
        get { return items; }
    }

    /// <summary>Raises onBillerReady(SUCCESS) at the start of the next frame.</summary>
    public static void Initialise()
    {
        Debug.Log("Unibiller.Initialise: store stand-in with " + items.Length + " items, ready next frame");
        Engine.Post(() =>
        {
            if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
        });
    }

    /// <summary>No store here: logs that the purchase was not paid; onPurchaseComplete is not raised.</summary>
    public static void initiatePurchase(PurchasableItem item)
    {
        Debug.Log("Unibiller.initiatePurchase(" + (item == null ? "null" : item.Id) + "): not paid, no store here");
    }

    /// <summary>For tests only: completes a purchase of item now by raising onPurchaseComplete.</summary>
    public static void CompletePurchaseForTest(PurchasableItem item)
    {
        Debug.Log("Unibiller.CompletePurchaseForTest(" + (item == null ? "null" : item.Id) + ")");
        if (onPurchaseComplete != null) onPurchaseComplete(item);
    }
}
