/*
 * Each frame writes GameLogic.PlayerGems into the required TextMesh on this object.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class GemBarInGame : MonoBehaviour {

    TextMesh textMesh;

    void Start() {
        textMesh = GetComponent<TextMesh>();
    }

    void Update() {
        textMesh.text = GameLogic.PlayerGems.ToString();
    }
}
