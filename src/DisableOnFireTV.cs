/*
 * Deactivates its own GameObject at Awake when ButtonRotation reports a Fire TV device.
 */
using UnityEngine;

public class DisableOnFireTV : MonoBehaviour
{
    void	Awake()
    {
        if (ButtonRotation.IsFireTV)
        {
            gameObject.SetActive(false);
        }
    }
}
