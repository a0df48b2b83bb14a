/*
 * On Awake, keeps the object active only if the loaded level matches a listed scene. An empty list
 * deactivates it.
 */
using UnityEngine;

public class DisableInScenes : MonoBehaviour {

    public SceneID[] enabledInScenes;

    void Awake() {
        bool stay = false;

        foreach (SceneID enabledInScene in enabledInScenes) {
            if ((SceneID)Application.loadedLevel == enabledInScene) {
                stay = true;
            }
        }

        gameObject.SetActive(stay);
    }
}
