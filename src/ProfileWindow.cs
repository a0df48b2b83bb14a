/*
 * Fills the profile text fields from LocalPlayer each time the window is shown; losses are played
 * minus won, so 10 played and 4 won shows 6, and any exception is logged.
 */
using UnityEngine;
using System;

public class ProfileWindow : Window {

	public TextMesh playerName;
	public TextMesh matcheslost;
	public TextMesh matchesWon;
	public TextMesh league;
	public TextMesh score;

	public override void Show() {
		base.Show();
		UpdateText();
	}
	
	void UpdateText() {
		try {
			playerName.text = LocalPlayer.Name;
			matchesWon.text = LocalPlayer.WonMatches.ToString();
			matcheslost.text = (LocalPlayer.PlayedMatches - LocalPlayer.WonMatches).ToString();
			score.text = LocalPlayer.TotalScore.ToString();
		} catch(Exception e) {
			Debug.LogError(e);
		}
	}
	
}
