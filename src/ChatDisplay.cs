/*
 * A chat button that is active only in online games, and only on the side that matches the local
 * player. Clicking it turns text entry on or off on the text field of the linked ChatButton, and
 * moves that field under this object while typing. Start subscribes to the message window's show
 * and hide callbacks, which disable and re-enable clicking. It also subscribes to the field's
 * completion and cancel events. Submitted text goes to the local player's message window and is
 * then handed to GameLogic.
 */
using UnityEngine;

public class ChatDisplay : Button {

    public Window chatTextWindow;
    public ChatButton chatText;
    public MessageWindow mWindow;
    public bool leftPlayersChatbutton;
    private bool disabled;

    public override void Click()
    {
        TextField textField = chatText.textField;
        textField.Inserting = !textField.Inserting;
        textField.renderer.enabled = false;

        if (textField.Inserting)
        {
            // Reparenting places the field under this button while text is being entered.
            textField.transform.parent = transform;
            textField.gameObject.SetActive(true);
        }
        else
        {
            textField.gameObject.SetActive(false);
        }
    }

    public override void Update()
    {
        base.Update();
        // Re-evaluated every frame; Disable holds until Enable.
        if (GameLogic.Instance.IsChatPossible() && !disabled)
            Clickable = true;
        else
            Clickable = false;      
    }

    /// <summary>
    /// Runs from the message window's OnShow, so the button stays unclickable while a message is
    /// displayed. The disabled flag stops Update from re-enabling it.
    /// </summary>
    void Disable()
    {
        disabled = true;
        Clickable = false;
    }

    /// <summary>
    /// Runs from OnHide. It clears the flag and restores clicking only if GameLogic currently
    /// allows chat.
    /// </summary>
    void Enable()
    {
        disabled = false;
        if (GameLogic.Instance.IsChatPossible())
            Clickable = true;
        else
            Clickable = false;
        
    }

    public override void Start()
    {
        base.Start();
        
        // Unless GameLogic is an OnlineGameLogic, the button deactivates itself and subscribes to
        // nothing.
        if ((GameLogic.Instance as OnlineGameLogic) == null)
        {
            gameObject.SetActive(false);
        }
        else if (leftPlayersChatbutton && GameLogic.Instance.IsLocalPlayerLeftPlayer()
            || !leftPlayersChatbutton && !GameLogic.Instance.IsLocalPlayerLeftPlayer())
        {
            // Only the button whose leftPlayersChatbutton flag matches the local player's side
            // gets here. For example, a right-side button with a left local player is deactivated
            // instead.
            mWindow.OnShow += new MessageWindow.Callback(this.Disable);
            mWindow.OnHide += new MessageWindow.Callback(this.Enable);
            chatText.textField.onInputCompleted += new TextField.InputCompletedHandler(this.SubmitMessage);
            chatText.textField.onInputChanceled += new TextField.InputCompletedHandler(this.Cancel);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        
    }
    private void Cancel(TextField textField, string text)
    {
        chatTextWindow.Hide();
    }

    /// <summary>
    /// Hides the entry window and shows the text in the message window on the local player's side.
    /// It then passes the text to GameLogic.SendChatMessage.
    /// </summary>
    private void SubmitMessage(TextField textField, string text)
    {
        chatTextWindow.Hide();
        if(GameLogic.Instance.IsLocalPlayerLeftPlayer())
            GameObjectManager.Instance.leftMessageWindow.PostNewMessage(text);
        else
            GameObjectManager.Instance.rightMessageWindow.PostNewMessage(text);
        GameLogic.Instance.SendChatMessage(text);
    }
}
