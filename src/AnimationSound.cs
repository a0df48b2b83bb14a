/*
 * On Start, each clips[i] plays at the world origin after times[i] seconds, so times needs at
 * least as many entries as clips.
 */
using UnityEngine;
using System.Collections;

public class AnimationSound : MonoBehaviour {

    public AudioClip[] clips;
    public float[] times;

    private void Start()
    {
        for (int i = 0; i < clips.Length; i++)
        {
            StartCoroutine(PlaySound(clips[i], times[i]));
        }
    }

    private IEnumerator PlaySound(AudioClip sound, float time)
    {
		yield return new WaitForSeconds(time);
		AudioSource.PlayClipAtPoint(sound, Vector3.zero);
	}
}
