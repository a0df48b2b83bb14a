/*
 * Opens one of two dialogs, depending on whether GameLogic allows skipping. Each frame the button
 * is made clickable only when the game has started and skipping is allowed.
 */
using UnityEngine;

public class OpenSkipTurnDialogButton : Button {

    public Window skippingPossibleWindow;
    public Window skippingNotPossibleWindow;

    public override void Click() {
        if (GameLogic.Instance.IsTurnSkipable()) {
            skippingPossibleWindow.Show();
        } else {
            skippingNotPossibleWindow.Show();
        }
	}

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.IsTurnSkipable() && GameLogic.Instance.GameStarted();
    }
}
