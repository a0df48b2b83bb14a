/*
 * Switches to the leaderboard windows when a social user is authenticated; otherwise it switches
 * to socialNotAvailableWindows instead.
 */
using UnityEngine;

public class ShowSimpleLeaderboardButton : SwitchScreenButton
{
	public Window[] socialNotAvailableWindows;

	public override void Click()
	{
		if(Social.localUser != null && Social.localUser.authenticated)
		{
			SwitchWindow("ShowSimpleLeaderboardButton 1 " + this.gameObject.name);
		}
		else
		{
			Window.SwitchWindows("ShowSimpleLeaderboardButton 2 " + this.gameObject.name, socialNotAvailableWindows, false);
		}
	}
}
