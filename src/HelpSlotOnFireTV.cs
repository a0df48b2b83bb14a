/*
 * On Fire TV, lowers Slots.highestSlotIndex by one at Awake and deactivates the assigned slot
 * object.
 */
using UnityEngine;

public class HelpSlotOnFireTV : MonoBehaviour
{
    public Slots slots;
    public GameObject deactivatedSlot;

    void	Awake()
    {
        if (ButtonRotation.IsFireTV)
        {
            slots.highestSlotIndex--;
            deactivatedSlot.SetActive(false);
        }
    }
}
