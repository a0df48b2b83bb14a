/*
 * A component that exposes one inspector setting, enableMessageQueue, on its scene object.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Photon Message Queue Enabler")]
public class PhotonMessageQueueEnabler : MonoBehaviour
{

    public bool enableMessageQueue;

    void Start()
    {
    }
}
