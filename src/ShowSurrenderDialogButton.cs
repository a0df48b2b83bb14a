/*
 * A show/hide window button that is clickable only while surrender is possible.
 */
using UnityEngine;

public class ShowSurrenderDialogButton : ShowHideWindowButton {

    public override void Update() {
        base.Update();

        Clickable = GameLogic.Instance.IsSurrenderPossible();
    }
}
