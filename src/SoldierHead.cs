/*
 * A singleton that holds the friendly and enemy head material arrays. The first instance survives
 * scene loads through DontDestroyOnLoad, and any later instance, such as a copy in a reloaded
 * scene, destroys its own GameObject.
 */
using UnityEngine;

/// <summary>
/// Enables different faces on soldiers, used for muliplayer distinction
/// </summary>
[AddComponentMenu("KC/Face")]
public class SoldierHead : MonoBehaviour
{
    public static SoldierHead Instance { get; private set; }

    public Material[] friendlySoldierHeadMaterials;
    public Material[] enemySoldierHeadMaterials;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void OnDestroy()
    {
        // A destroyed duplicate leaves the surviving instance in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

}
