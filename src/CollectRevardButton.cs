/*
 * Lets the player collect an achievement's coin reward once. Setup makes the button clickable only
 * for a completed achievement whose reward is not yet collected, and Click adds the coins, records
 * the collection and disables itself.
 */
using UnityEngine;

public class CollectRevardButton : Button
{
    private int reward;
    private string achievementId;

    protected override void Awake()
    {
        base.Awake();
        Clickable = false;
    }

    public override void Click()
    {
        LocalPlayer.Coins += reward;
        LocalPlayer.SetRewardCollected(achievementId);
        Clickable = false;
    }

    public void Setup(bool completed, string achievementId, int reward)
    {
        this.reward = reward;
        this.achievementId = achievementId;

        Clickable = !LocalPlayer.GetRewardCollected(achievementId) && completed;
    }
}
