using UnityEngine;

/// <summary>
/// Keeps the orthographic match camera's view inside the level's borders.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ClampOrthographicCamera : MonoBehaviour {

	public float minX = -50f;
	public float maxX = 50f;
	public float minY = -20f;
	public float maxY = 40f;

	private Camera attachedCamera;

	void Awake()
	{
		attachedCamera = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		float halfHeight = attachedCamera.orthographicSize;
		float halfWidth = halfHeight * attachedCamera.aspect;
		Vector3 p = transform.position;
		p.x = Clamp(p.x, minX + halfWidth, maxX - halfWidth);
		p.y = Clamp(p.y, minY + halfHeight, maxY - halfHeight);
		transform.position = p;
	}

	private static float Clamp(float value, float min, float max)
	{
		// A view wider than the level stays at the level's centre.
		return min > max ? (min + max) / 2f : Mathf.Clamp(value, min, max);
	}

	/// <summary>
	/// Whether the view can come no closer along direction: on each axis the direction is within
	/// margin of nothing, or points to a border that the view touches (within margin).
	/// </summary>
	public bool IsAtBorder(Vector2 direction, float margin)
	{
		float halfHeight = attachedCamera.orthographicSize;
		float halfWidth = halfHeight * attachedCamera.aspect;
		Vector3 p = transform.position;
		bool doneX = Mathf.Abs(direction.x) < margin
			|| (direction.x > 0 && p.x + halfWidth >= maxX - margin)
			|| (direction.x < 0 && p.x - halfWidth <= minX + margin);
		bool doneY = Mathf.Abs(direction.y) < margin
			|| (direction.y > 0 && p.y + halfHeight >= maxY - margin)
			|| (direction.y < 0 && p.y - halfHeight <= minY + margin);
		return doneX && doneY;
	}
}
