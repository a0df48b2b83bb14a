using UnityEngine;

/// <summary>
/// Life bar: scales its fill transform along x to Current/Max.
/// </summary>
public class Bar : MonoBehaviour {

	public Transform fill;

	private float current;
	private float max = 1f;

	public float Current
	{
		get { return current; }
		set { current = value; UpdateFill(); }
	}

	public float Max
	{
		get { return max; }
		set { max = value; UpdateFill(); }
	}

	private void UpdateFill()
	{
		if (fill)
		{
			float share = max > 0 ? Mathf.Clamp01(current / max) : 0f;
			fill.localScale = new Vector3(share, fill.localScale.y, fill.localScale.z);
		}
	}
}
