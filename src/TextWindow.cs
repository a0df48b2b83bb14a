using UnityEngine;

/// <summary>
/// A window that shows one text.
/// </summary>
public class TextWindow : Window {

	public TextMesh textMesh;

	public void SetText(string text)
	{
		textMesh.text = text;
	}
}
