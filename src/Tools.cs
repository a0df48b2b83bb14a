/*
 * Holds a static helper that returns signed angles between vectors.
 */
using UnityEngine;

public class Tools : MonoBehaviour
{
    /// <summary>
    /// Returns the 0 to 180 degree angle, positive if vector1×vector2 points along axis and
    /// negative if against it. For example, right to up about forward gives +90. It returns 0 when
    /// the cross product is zero or perpendicular to axis.
    /// </summary>
    public static float Angle(Vector3 vector1, Vector3 vector2, Vector3 axis)
    {
        float angle = Vector3.Angle(vector1.normalized, vector2.normalized);
        Vector3 normal = Vector3.Cross(vector1, vector2);
        float sign = Vector3.Dot(normal.normalized, axis.normalized);
        if (sign > 0)
        {
            return angle;
        }
        else if (sign < 0)
        {
            return -angle;
        }
        else
        {
            return 0;
        }
    }
}
