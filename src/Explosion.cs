/*
 * Draws an expanding particle ring. Once exploding, each Update grows the radius by speed per
 * second, rebuilds resolution particles evenly spaced on the circle with shrinking size, and hands
 * them to the particle system. When the radius passes maxRadius, the object destroys itself. It
 * starts at Start if autoStart is set, or later through StartExplosion.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public int resolution = 360;
    public float speed = 15f;
    public float maxRadius = 100f;
    public float particleSize;
    public Color color;
    
    public bool autoStart;

    private float z;
	// Use this for initialization
	void Start ()
	{
	    // The ring depth is the camera z plus its near clip plane plus particleSize plus 10.01.
	    z = MatchCamera.Instance.transform.position.z + MatchCamera.Instance.attachedCamera.nearClipPlane + 0.01f +
	        particleSize + 10;
	    // The OR keeps an explosion already begun by StartExplosion before Start ran.
	    exploding = autoStart || exploding;
	}

    private ParticleSystem.Particle[] points;
    private bool exploding = false;
    private float radius = 0f;
    // Update is called once per frame
	void Update () {
	    if (exploding)
	    {
            radius += Time.deltaTime*speed;
	        if (radius <= maxRadius)
	        {
                // A fresh array is built every frame for the current radius.
                points = new ParticleSystem.Particle[resolution];
                for (int i = 0; i < resolution; i++)
                {
                    // The angle steps evenly around the full circle; with resolution 360, each
                    // step is one degree.
                    float theta = i*2*Mathf.PI/resolution;
                    points[i].position = new Vector3(radius*Mathf.Cos(theta), radius*Mathf.Sin(theta), z);
                    // The three-argument Color constructor sets alpha to 1, dropping the
                    // configured alpha.
                    points[i].color = new Color(color.r, color.g, color.b);
                    // Size shrinks linearly to zero at maxRadius; halfway out, it is half of
                    // particleSize.
                    points[i].size = particleSize - particleSize*radius/maxRadius;
                }

                this.particleSystem.SetParticles(points, points.Length); 
	        }
	        else
	        {
                Destroy(this.gameObject);
	        }
	    }
	}

    public void StartExplosion()
    {
        this.exploding = true;
    }
}
