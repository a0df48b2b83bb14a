/*
 * Asks GameLogic for a replay. The button is clickable only while GameLogic reports that a replay
 * is possible.
 */
using UnityEngine;

public class ReplayButton : Button {

    public override void Click() {
        GameLogic.Instance.Replay();
    }

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.IsReplayPossible();
    }
}
