/*
 * Each click flips the linked text field's Inserting flag.
 */
using UnityEngine;

public class ChatButton : Button {

    public Window chatTextWindow;
    public TextField textField;
	
    public override void Click()
    {
        textField.Inserting = !textField.Inserting;
    }
}
