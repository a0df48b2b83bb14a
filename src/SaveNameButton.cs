/*
 * Creates the player's data from a valid entered name and hides all windows. Update shows the
 * button only for a valid value and allows clicks only before player data exists. On its first run
 * it also hides all windows if data already exists.
 */
using UnityEngine;

public class SaveNameButton : SwitchScreenButton
{
    public TextField textField;

    private bool done;

    public override void Click()
    {
        if (textField.IsValueValid())
        {
            Window.HideAll();

            // save username the first time
            if (!LocalPlayer.ExistsPlayerData)
            {
                LocalPlayer.Create(textField.GetValue());
            }
        }
    }

    public override void Update()
    {
        base.Update();
        renderer.enabled = textField.IsValueValid();
        Clickable = textField.IsValueValid() && !LocalPlayer.ExistsPlayerData;

        if (!done)
        {
            if (LocalPlayer.ExistsPlayerData)
            {
                Window.HideAll();
            }
            done = true;
        }
    }
}
