/*
 * Draws a two-point aiming line from the selected soldier toward a target point, capping its
 * length by the camera's draw limits. Start fetches the LineRenderer, hides it and sets its width.
 * Each AimFromTo call then rebuilds both vertices at a shared fixed depth and shows the line,
 * until HideLine turns it off.
 */
using UnityEngine;

public class AimingRenderer : MonoBehaviour {

    public MatchCamera matchCamera;
    public float lineWidth;

    private LineRenderer lineRenderer;
    /// <summary>
    /// Depth used for both line vertices, set to -1 in Start.
    /// </summary>
    private float zdist;

	// Use this for initialization
	void Start () {

        lineRenderer = GetComponent<LineRenderer>();

        if (lineRenderer == null)
        {
            Debug.LogError("AimingRenderer.Start(): No LineRenderer!");
        }

        this.HideLine();
        lineRenderer.SetWidth(lineWidth, lineWidth);

        zdist = -1.0f;
	}

    public void AimFromTo(Vector2 startPoint, Vector2 endpoint)
    {
        lineRenderer.SetVertexCount(2);

        Vector2 direction = startPoint - endpoint;
        // The cap is maxDrawDistance times the camera Width. For example, a factor of 0.5 and a
        // width of 20 give 10, so a 25-unit direction is scaled down to 10.
        if (direction.magnitude > matchCamera.maxDrawDistance * matchCamera.Width)
        {
            direction.Normalize();

            direction *= matchCamera.maxDrawDistance * matchCamera.Width;

            // Moves the end to exactly the capped distance from the soldier, keeping the
            // direction; the Vector3 result is narrowed back to x and y.
            endpoint = matchCamera.selectedSoldier.transform.position - (Vector3) direction;
        }

        // The first vertex is the selected soldier's position, not startPoint.
        lineRenderer.SetPosition(
                    0,
                    new Vector3(
                        matchCamera.selectedSoldier.transform.position.x,
                        matchCamera.selectedSoldier.transform.position.y,
                        this.zdist
                    )
        );
        lineRenderer.SetPosition(1, new Vector3(endpoint.x, endpoint.y, this.zdist));

        this.lineRenderer.enabled = true;
    }

    public void HideLine()
    {
        this.lineRenderer.enabled = false;
    }
}
