/*
 * Confirms surrender: it disables the optional opener button, hides the dialog and tells GameLogic
 * to surrender. It is clickable only after the game starts and while surrender is possible.
 */
using UnityEngine;

public class SurrenderButton : Button {

    public Window surrenderWindow;
    public Button openSurrenderWindowButton;

    public override void Click() {
        if (openSurrenderWindowButton) {
            openSurrenderWindowButton.Clickable = false;
        }
        surrenderWindow.Hide();
        GameLogic.Instance.Surrender();
    }

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.GameStarted() && GameLogic.Instance.IsSurrenderPossible();
    }
}
