using UnityEngine;

/// <summary>
/// Buys the gem pack of this index from the online shop.
/// </summary>
public class BuyCoinsButton : Button
{
	public int itemIndex;

	public override void Click()
	{
		ItemStore.StartOnlineShop(itemIndex);
	}
}
