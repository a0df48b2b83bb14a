using System.Collections;
using UnityEngine;

public class IntroLogic : MonoBehaviour
{
    /// <summary>
    /// The time in seconds to wait before loading the next level is loaded
    /// </summary>
    public float timeInSeconds;

    /// <summary>
    /// Start loading the next scene after the specified number of seconds.
    /// </summary>
    void Start()
    {
        // A zero or negative time logs an error and never leaves the intro.
        if (timeInSeconds > 0)
        {
            StartCoroutine(LoadNextLevel(timeInSeconds));
        }
        else
        {
            Debug.LogError("Time for intro not set");
        }
    }

    IEnumerator LoadNextLevel(float seconds)
    {
        // wait for the specified number of seconds
        yield return new WaitForSeconds(seconds);

        // don't show the intro again
        LocalPlayer.HasSeenIntro = true;
        
        // if the player hasn't played the tutorial yet, load it
        if (!LocalPlayer.HasPlayedTutorial)
        {
            SceneLoader.Instance.LoadScene(SceneID.Tutorial);
        }
        else
        {
            // should not occur anymore, throw an error
            Debug.LogError("Intro was not seen but tutorial played");
            // A player who already did the tutorial is sent to the title screen.
            SceneLoader.Instance.LoadScene(SceneID.TitleScene);
        }
    }
}
