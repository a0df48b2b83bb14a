using UnityEngine;

/**
 * cuts a part of an atlass to a material/object
 */
public class TextureAtlassUser : MonoBehaviour {
	public Texture2D textureAtlas;

	// position of top left corner (TextureAtlass coordinates)
	public int x;
	public int y;

	public int width;

	private Texture2D destText;

	void Start ()
	{
		Debug.Log(textureAtlas.width + "/" + textureAtlas.height);
		Cut();
	}

	void Cut()
	{
		// Height keeps the object's aspect; e.g. scale 2x1 with width 100 gives 50.
		int height = (int)((transform.localScale.y * width) / transform.localScale.x);
		// y counts from the top, but GetPixel counts from the bottom, so the row offset is
		// flipped.
		int below = textureAtlas.height - height - y;
		Debug.Log("Computed height:" + height);
		Texture2D newText = new Texture2D(width, height, TextureFormat.ARGB32, false);

		Color[] c = new Color[width * height];
		for (int fy = 0; fy < height; fy++)
		{
			for (int fx = 0; fx < width; fx++)
			{
				c[fy * width + fx] = textureAtlas.GetPixel(fx + x,  fy + below);
			}
		}
		// SetPixels needs width*height colours, filled row by row.
		newText.SetPixels(c);

		newText.Apply();

		// The texture of the last cut is freed, as this one replaces it.
		if (destText)
			Destroy(destText);
		destText = newText;

		renderer.material.mainTexture = newText;
	}

	void OnGUI()
	{
		// Each click rebuilds the texture from the current scale.
		if(GUI.Button(new Rect(0, 0, 30, 30), "X")) {
			Cut();
		}
	}
}
