/*
 * Lets the player type a friend's four-character code and send that player an invite. Click
 * toggles the TextField's insert mode, showing the field as a child of this button or hiding it.
 * The field's completed and cancelled events, subscribed in Start, reach SubmitMessage and Cancel,
 * and both of these hide the chat text window.
 */
using UnityEngine;

public class InsertFriendCodeButton : Button
{
    public const string invitedWindowText = "Player\n/ID\nhas been invited";

    public TextWindow invitedWindow;

    public Window chatTextWindow;
    public TextField textField;

    public override void Start()
    {
        base.Start();
        // The handlers get the sending TextField, and each compares it with this.textField before
        // acting.
        textField.onInputCompleted += SubmitMessage;
        textField.onInputChanceled += Cancel;
    }

    public override void Click()
    {
        textField.Inserting = !textField.Inserting;
        // The field's own renderer is switched off both when opening and when closing.
        textField.renderer.enabled = false;

        // set textField to child and show it
        if (textField.Inserting)
        {
            textField.transform.parent = this.transform;
            textField.gameObject.SetActive(true);
        }
        // hide textField
        else
        {
            textField.gameObject.SetActive(false);
        }
    }

    private void SubmitMessage(TextField textField, string text)
    {
        if (textField == this.textField)
        {
            chatTextWindow.Hide();

            // add invite
            if (text.Length == 4)
            {
                // The code is upper-cased and prefixed to form the invited id, e.g. "ab12" becomes
                // "simpleAB12".
                text = text.ToUpper();
                MatchMaker.CreateInviteForPlayer("simple" + text, "<pending>", SceneID.OnlineMultiplayerScene, true, delegate(bool result)
                {
                    if (!result)
                    {
                        Debug.Log("Error, could not create invite");
                    }
                });

                // The confirmation is shown at once, without waiting for the invite callback's
                // result.
                if (invitedWindow != null)
                {
                    invitedWindow.SetText(invitedWindowText.Replace("/ID", text));
                    Window.SwitchWindows("InsertFriendCodeButton " + gameObject.name, new Window[1] { invitedWindow }, false);
                }
            }
            else
            {
                Debug.LogError("Invalid length of friend code \"" + text + "\"");
            }
        }
    }

    private void Cancel(TextField textField, string text)
    {
        if (textField == this.textField)
        {
            chatTextWindow.Hide();
        }
    }
}
