/*
 * A click returns to the previously shown windows instead of switching to this button's own window
 * list.
 */
using UnityEngine;

public class ReturnButton : SwitchScreenButton
{
	public override void Click()
	{
		Window.ShowLastWindows("ReturnButton " + gameObject.name, false);
	}
}
