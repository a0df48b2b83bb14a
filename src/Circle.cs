using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Circle : MonoBehaviour
{
    [SerializeField]
    private int _segments;

    [SerializeField]
    private float _radius;

    public bool createAtStart;

    private LineRenderer _line;

    public int Segments
    {
        get
        {
            return _segments;
        }
        set
        {
            _segments = value;
            // Setting either property redraws the circle at once.
            CreatePoints();
        }
    }

    public float Radius
    {
        get
        {
            return _radius;
        }
        set
        {
            _radius = value;
            CreatePoints();
        }
    }

    // Use this for initialization
    void Start()
    {
        _line = gameObject.GetComponent<LineRenderer>();
        _line.useWorldSpace = false;
        if (createAtStart)
        {
            CreatePoints();
        }
    }

    /// <summary>
    /// Calculates the x and y co-ordinates of a point on the circle,
    /// and Distances them according to the radius.
    /// The z remains Constant all along the circle.
    /// </summary>
    void CreatePoints()
    {
        // Lets a property set before Start still get a LineRenderer.
        if (_line == null)
        {
            Start();
        }

        float x = 0f;
        float y = 0f;
        float z = 0f;

        //Distances the array by the amount of segments.
        _line.SetVertexCount(Segments + 1);

        float angle = 0f;

        for (int i = 0; i < (Segments + 1); i++)
        {
            // Sin for x and cos for y start the circle at the top and run clockwise.
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * Radius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * Radius;

            //Declares the x,y,z co-ordinates within the array.
            //The z remains Constant all along the circle.
            _line.SetPosition(i, new Vector3(x, y, z));

            //Distances the angle to the amount of degrees in a separate segment,
            //e.g 360/10 or 36 degrees.
            angle += (360f / Segments);
        }
    }

    public void SetColor(Color c)
    {
        _line.renderer.material.SetColor("_Color", c);
    }
}
