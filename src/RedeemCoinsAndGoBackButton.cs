/*
 * Fetches coins from the shops if ItemStore is ready, then always goes back to the last windows.
 */
using UnityEngine;

public class RedeemCoinsAndGoBackButton : Button
{
    public override void Click()
    {
        if (ItemStore.IsReady())
        {
            ItemStore.GetCoinsFromShops();
        }
        
        Window.ShowLastWindows("RedeemCoinsAndGoBackButton " + gameObject.name, false);
    }
	
}
