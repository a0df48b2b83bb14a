/// <summary>
/// Opens an text input window for the player to write a message that he than sends via the chat
/// lobby button.
/// </summary>
public class ChatLobbyChatButton : Button
{
    public TextField textField;
    public Window chatTextWindow;

    public override void Start()
    {
        base.Start();
        // Subscribed once in Start; both handlers close the chat text window, but only completion
        // sends a message.
        textField.onInputCompleted += SubmitMessage;
        textField.onInputChanceled += Cancel;
    }

    public override void Update()
    {
        base.Update();
        // Recomputed every frame, so chat can only be opened while the lobby reports a connected
        // state.
        Clickable = (Lobby.GetConnectionState() == ConnectionState.connected);
    }

    public override void Click()
    {
        // The first click moves the field under this button and activates it, and the next click
        // deactivates it.
        textField.Inserting = !textField.Inserting;

        textField.renderer.enabled = false;

        if (textField.Inserting)
        {
            textField.transform.parent = gameObject.transform;
            textField.gameObject.SetActive(true);
        }
        else
        {
            textField.gameObject.SetActive(false);
        }
    }


    private void SubmitMessage(TextField textField, string text)
    {
        // Ignores events from any other text field.
        if (textField == this.textField)
        {
            chatTextWindow.Hide();

            // Empty or null input just closes the window without sending.
            if (string.IsNullOrEmpty(text) == false)
                Lobby.SendMessage(text);
        }
    }

    private void Cancel(TextField textField, string text)
    {
        if (textField == this.textField)
            chatTextWindow.Hide();
    }
}
