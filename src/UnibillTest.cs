/*
 * Exercises Unibiller in Unity: Start attaches purchase-complete handlers of three kinds (named
 * method, anonymous delegate, lambda), then initialises; once ready with SUCCESS it attaches three
 * more and buys the first purchasable item, each handler logging its own label.
 */
using UnityEngine;
using System;

public class UnibillTest : MonoBehaviour
{

    void Start()
    {
        // Attached before Initialise below so the handler is in place when readiness is reported.
        Unibiller.onBillerReady += (state) =>
        {
            Debug.Log("onBillerReady(state=" + Enum.GetName(typeof(UnibillState), state));
            if (state == UnibillState.SUCCESS)
            {
                Debug.Log("Unibiller.InitiatePurchase()");
                // Added every time readiness fires with SUCCESS, on top of the three handlers
                // attached in Start.
                Unibiller.onPurchaseComplete += delegate (PurchasableItem item)
                {
                    Debug.Log("delegate 2");

                };

                Unibiller.onPurchaseComplete += (item) =>
                {
                    Debug.Log("lambda 2");
                };

                Unibiller.onPurchaseComplete += Log2;
                Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[0]);
            }
        };

        Unibiller.onTransactionsRestored += (success) =>
        {
            Debug.LogWarning("Unibiller.onTransactionsRestored");
        };

        Unibiller.onPurchaseComplete += Log1;

        Unibiller.onPurchaseComplete += delegate (PurchasableItem item)
        {
            Debug.Log("delegate 1");

        };

        Unibiller.onPurchaseComplete += (item) =>
        {
            Debug.Log("lambda 1");
        };
        Debug.Log("Unibiller.Initialize");
        Unibiller.Initialise();
    }

    

    void Log1(PurchasableItem item)
    {
        Debug.Log("method 1");
    }
    void Log2(PurchasableItem item)
    {
        Debug.Log("method 2");
    }

}
