/*
 * Hides the optional window and skips the turn. Each frame the button is clickable and visible
 * only once the game has started and skipping is allowed.
 */
using UnityEngine;

public class SkipTurnButton : Button {

    public Window hideWindowOnClick;

    public override void Click() {
        if (hideWindowOnClick) {
            hideWindowOnClick.Hide();
        }
        GameLogic.Instance.SkipTurn();
    }

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.IsTurnSkipable() && GameLogic.Instance.GameStarted();
        renderer.enabled = Clickable;
    }
}
