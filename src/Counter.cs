/*
 * Shows an integer on a TextMesh, zero-padded to the length of the text the mesh starts with. It
 * steps toward a target by one each frame, with an optional tick sound.
 */
using UnityEngine;

public class Counter : MonoBehaviour {
		
	public AudioClip soundChange;
	
	public TextMesh tm;
	
	private int digits;
	private int count = 0;
	private int target = 0;
	
	void Awake()
	{
		digits = tm.text.Length;
	}
	
	void Update()
	{
		if(target > count)
		{
			count++;
			if(soundChange) audio.PlayOneShot(soundChange);
			Refresh();
		}
		
		if(target < count)
		{
			count--;
			if(soundChange) audio.PlayOneShot(soundChange);
			Refresh();

		}
	}
	
	public void SetCounter(int c)
	{
		target = c;
		// SetCounter jumps straight to the value, while CountTo lets Update step toward it.
		count = c;
		Refresh();
	}
	
	public void CountTo(int c)
	{
		target = c;
	}
	
	private void Refresh()
	{
		string s = count.ToString();
		// Example: with starting text "000" and count 7 this gives "007". Longer numbers are not
		// cut short.
		s = s.PadLeft(digits, '0');
		tm.text = s;
	}
}
