/*
 * Toggles global audio volume between 0 and 1, applying the inspector's mute value at Awake, and
 * is clickable only once the game has started.
 */
using UnityEngine;

public class MuteButton : Button
{
	public bool mute = true;

	protected override void Awake()
	{
		base.Awake();
		SetMute(mute);
	}

	public override void Click()
	{
		SetMute(!mute);
	}

	private void SetMute(bool mute)
	{
		AudioListener.volume = mute ? 0 : 1;
		this.mute = mute;
	}

	public override void Update()
	{
		base.Update();
		Clickable = GameLogic.Instance.GameStarted();
	}
}
