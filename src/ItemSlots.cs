/*
 * Pairs a Slots position with an Item array indexed by CurrentSlot.
 */
using UnityEngine;

public class ItemSlots : Slots {

	public Item[] itemsInSlots;
	
	public Item GetItemInCurrentSlot() {
		return itemsInSlots[CurrentSlot()];
	}	
}
