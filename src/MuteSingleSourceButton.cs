/*
 * Each click flips the mute flag of one assigned audio source.
 */
using UnityEngine;

public class MuteSingleSourceButton : Button
{
	public AudioSource audioSource;

	public override void Click()
	{
		audioSource.mute = !audioSource.mute;
	}
}
