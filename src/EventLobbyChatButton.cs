/*
 * A chat button that is clickable only while EventLobby is connected; each click toggles the text
 * field's input mode and shows or hides the chat window with it. Completed input hides the window
 * and, if not empty, is posted as an event prefixed with the local player's name, while cancelled
 * input only hides the window.
 */
using UnityEngine;

public class EventLobbyChatButton : Button
{
	public Window chatTextWindow;
	public TextField textField;



	public override void Start()
	{
		base.Start();
		textField.onInputCompleted += SubmitMessage;
		textField.onInputChanceled += Cancel;
	}

	public override void Update()
	{
		base.Update();
		Clickable = EventLobby.IsConnected();
	}

	public override void Click()
	{
		textField.Inserting = !textField.Inserting;
		if (textField.Inserting)
		{
			chatTextWindow.Show();
		}
		else
		{
			chatTextWindow.Hide();
		}
	}

	void SubmitMessage(TextField textField, string text)
	{
		if (textField == this.textField)
		{
			chatTextWindow.Hide();
			if (!text.Equals(string.Empty))
			{
				EventLobby.PostEvent(LocalPlayer.Name + " says \"" + text + "\"");
			}
		}
	}

	void Cancel(TextField textField, string text)
	{
		if (textField == this.textField)
		{
			chatTextWindow.Hide();
		}
	}
}
