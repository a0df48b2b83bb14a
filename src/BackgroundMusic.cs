using UnityEngine;

/// <summary>
/// Script that handles background music volume
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
    /// <summary>
    /// Shared by all static calls; only the first instance assigns it.
    /// </summary>
    private static AudioSource audioSource;

    void Awake()
    {
        if (audioSource == null)
        {
            // assign the current AudioSource component to a private static var in the singleton
            audioSource = GetComponent<AudioSource>();
        }
        else
        {
            // if a second instance of BackgroundMusic is created accidently
            // --> throw an error and self destruct...
            Debug.LogError("Multiple instances of BackgroundMusic!");
            // Later duplicates remove their whole game object so only one music source ever plays.
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Stop the background music.
    /// </summary>
    public static void Stop()
    {
        // Static members throw if no BackgroundMusic has run Awake yet.
        audioSource.Stop();
    }

    /// <summary>
    /// Play or resume playing the background music.
    /// </summary>
    public static void Play()
    {
        // A stopped track is not restarted here; only a paused or playing one is resumed.
        if (GetMusicState() != MusicState.stopped)
        {
            audioSource.Play();
        }
    }

    /// <summary>
    /// Pause playing the background music.
    /// </summary>
    public static void Pause()
    {
        audioSource.Pause();
    }

    /// <summary>
    /// Returns the playing state of the background music.
    /// </summary>
    /// <returns>"playing", "paused" or "stopped"</returns>
    public static MusicState GetMusicState()
    {
        if (audioSource.isPlaying)
        {
            return MusicState.playing;
        }
        else if (!audioSource.isPlaying && audioSource.time > 0)
        {
            return MusicState.paused;
        }
        else
        {
            return MusicState.stopped;
        }
    }
}
