/*
 * Spends coins to equip the item chosen in the store on the chosen soldier, or opens the
 * coin-purchase windows when the player has too few coins.
 */
using UnityEngine;

public class BuyButton : SwitchScreenButton {

	public Window[] AfterPurchaseWindow;
	public Window[] BuyCoinsWindow;
	
	public GameObject buyEffect;
	
	public static event System.Action<ItemCategory, ItemLabels> OnBoughtItem = null;

	override public void Click () {
		// The price comes from the item PurchaseDisplay last loaded, so UpdateDialog must have run
		// first; a player holding exactly the price can buy.
		int price = PurchaseDisplay.shownItem.value;
		if (LocalPlayer.Coins >= price) {
			//sets Item of the chosenSoldier
			ItemStore.chosenSoldier.SetItem(ItemStore.chosenItemCategory, ItemStore.chosenItemLabel);
			Soldier.SaveItem(ItemStore.chosenSoldier.slot, ItemStore.chosenItemCategory, ItemStore.chosenItemLabel);
			Instantiate(buyEffect);
			Window.SwitchWindows("BuyButton 1 " + gameObject.name, AfterPurchaseWindow, overrideLastWindows);

			LocalPlayer.Coins -= price;

			if (OnBoughtItem != null) {
				OnBoughtItem(ItemStore.chosenItemCategory, ItemStore.chosenItemLabel);
			}
		} else {
			Window.SwitchWindows("BuyButton 2 " + gameObject.name, BuyCoinsWindow, overrideLastWindows);
		}
		
	}
}
