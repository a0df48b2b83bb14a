/*
 * Shows the surrender dialog or the not-possible dialog according to
 * GameLogic.IsSurrenderPossible. The same check sets clickability every frame.
 */
using UnityEngine;

public class OpenSurrenderDialogButton : Button {

    public Window surrenderPossibleWindow;
    public Window surrenderNotPossibleWindow;

    public override void Click() {
        if (GameLogic.Instance.IsSurrenderPossible()) {
            surrenderPossibleWindow.Show();
        } else {
            surrenderNotPossibleWindow.Show();
        }
	}

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.IsSurrenderPossible();
    }
}
