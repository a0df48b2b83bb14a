/*
 * Makes the alpha of each listed renderer rise and fall between 0 and maxA at speed per second.
 * The RGB values are copied every frame from this object's own material colour.
 */
using UnityEngine;

public class OscilatingTransparence : MonoBehaviour
{
    public float speed = 1.5f;
    public bool randomStart;
    public float maxA = 1.0f;

    public Renderer[] oscilationRenderers;

    private float a;
    private bool increasing = true;
	// Use this for initialization
	void Start ()
	{
	    if (randomStart)
	    {
	        // randomStart begins at a random alpha so several instances fall out of step.
	        a = Random.Range(0, maxA);
	    }
	    else
	    {
	        a = 0;
	    }
	}
	
	// Update is called once per frame
	void Update () {
	    if (increasing)
	    {
	        a += speed*Time.deltaTime;
	    }
	    else
	    {
            a -= speed * Time.deltaTime;
	    }

        // Both bounds clamp and reverse direction. For example, at speed 1.5 and maxA 1, a full
        // rise takes about 0.67 seconds.
        if (a <= 0.0f)
        {
            a = 0.0f;
            increasing = true;
        }

        if (a >= maxA)
        {
            a = maxA;
            increasing = false;
        }

	    foreach (var rend in oscilationRenderers)
	    {
	        rend.material.SetColor("_Color",
	                               new Color(this.renderer.material.color.r, this.renderer.material.color.g,
	                                         this.renderer.material.color.b, a));
	    }

    }
}
