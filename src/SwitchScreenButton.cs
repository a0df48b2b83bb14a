/*
 * Switches to its configured windows on click; SwitchWindow does the same with a label chosen by
 * the caller, as ShowSimpleLeaderboardButton does.
 */
using UnityEngine;

public class SwitchScreenButton : Button
{
	public Window[] windows;
	public float delay = 0.5f;
	public bool overrideLastWindows = true;

	public override void Click()
	{
		Window.SwitchWindows("SwitchScreenButoon " + gameObject.name, windows, overrideLastWindows);
	}

	public void SwitchWindow(string s)
	{
		Window.SwitchWindows(s, windows, overrideLastWindows);
	}
}
