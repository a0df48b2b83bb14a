/*
 * Each click flips Inserting, either starting input or ending it and raising onInputCompleted.
 */
using UnityEngine;

public class TextFieldToggle : Button
{
	public TextField textField;

	public override void Click()
	{
		textField.Inserting = !textField.Inserting;
	}
}
