/*
 * Loads scenes behind a fade. If a level is still streaming, the loading windows are shown and a
 * coroutine polls each frame until the level is ready. FadeOut hides all windows and blackens the
 * fader. LoadLevel then waits fadingTime before loading, and FadeIn waits fadeOutWaitTime before
 * clearing the fader. Each new instance overwrites Instance.
 */
using UnityEngine;
using System.Collections;

public class SceneLoader : MonoBehaviour {

    public static SceneLoader Instance;

    [SerializeField]
    Window[] loadingWindows;

    public Fader fader;
    public float fadingTime = 2f;
    public float fadeOutWaitTime = 2f;
    public bool debug = true;

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    public void LoadScene(SceneID scene) {
        if (debug) {
            Debug.Log("SceneLoader.LoadScene(" + System.Enum.GetName(typeof(SceneID), scene) + ")");
        }

        int level = (int)scene;

        // Progress below 1 means the level's data is not fully streamed yet, so loading is
        // deferred.
        if (Application.GetStreamProgressForLevel(level) < 1) {
            Window.SwitchWindows("SceneLoader.LoadScene()", loadingWindows, true);
            StartCoroutine(WaitUntillLevelStreamed(level));
        } else {
            FadeOut(scene);
        }
    }

    public IEnumerator WaitUntillLevelStreamed(int sceneID) {
        bool done = false;
        
        while(!done)
        {
            // Checked once per frame through yield return null. FadeOut starts on the first frame
            // that progress reaches 1.
            if(Application.GetStreamProgressForLevel(sceneID) >= 1)
            {
                done = true;
                FadeOut((SceneID)sceneID);
            }
            yield return null;
        }
    }

    public void FadeOut(SceneID scene) {
        if (debug) {
            Debug.Log("FadeOut");
        }
        
        Window.HideAll();
        fader.Black();

        StartCoroutine(LoadLevel(fadingTime, scene));
        return;
    }

    /// <summary>
    /// With the default values the screen stays black two seconds before loading and two more
    /// after.
    /// </summary>
    public IEnumerator LoadLevel(float t, SceneID scene) {
        yield return new WaitForSeconds(t);

        if(debug) {
            Debug.Log("LoadLevel");
        }
        Application.LoadLevel((int)scene);
        // Coroutines stop when their object is destroyed, so FadeIn runs only if this object
        // survives the scene load.
        StartCoroutine(FadeIn(fadeOutWaitTime));
    }

    public IEnumerator FadeIn(float t) {
        yield return new WaitForSeconds(t);
        if(debug) {
            Debug.Log("FadeIn");
        }
        fader.Clear();
    }
}
