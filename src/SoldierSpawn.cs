/*
 * Hides its icon on start. In the editor it draws a red 10-unit wire sphere at player-1 spawns.
 */
using UnityEngine;

public class SoldierSpawn : MonoBehaviour {
    
    public int playerIndex;
    public GameObject icon;

    void Start() {
        icon.SetActive(false);
    }

    void OnDrawGizmos() {
        if(playerIndex == 1) {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, 10);
        }
    }
}
