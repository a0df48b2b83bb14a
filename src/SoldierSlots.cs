/*
 * Maps slots to knights and returns the knight at CurrentSlot's index.
 */
using UnityEngine;

public class SoldierSlots : Slots {

	public Soldier[] soldiersInSlots;

	public Soldier GetSoldierInCurrentSlot() {
		return soldiersInSlots[CurrentSlot()];
	}
}
