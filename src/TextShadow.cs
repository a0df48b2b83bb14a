using UnityEngine;

/// <summary>
/// Copies another TextMesh's text and font onto this one at an offset, for a drop shadow.
/// </summary>
[RequireComponent (typeof(TextMesh))]
public class TextShadow : MonoBehaviour
{
	public TextMesh textMesh;
	public Vector3 offset;

	private TextMesh self;


	// Use this for initialization
	void Start ()
	{
		self = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Copied each frame so the shadow follows the source as it moves or changes text.
		transform.position = textMesh.transform.position + offset;
		self.text = textMesh.text;
		self.fontSize = textMesh.fontSize;
		self.font = textMesh.font;
		self.fontStyle = textMesh.fontStyle;
	}
}
