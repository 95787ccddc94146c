/*
 * Rotation of a Vector3 in the XY plane by degrees, counter-clockwise, and its XY part as a Vector2.
 */
using UnityEngine;

public static class Vector3Extension
{
    public static Vector3 Rotate(this Vector3 v, float degrees)
    {
        Vector2 r = v.ToVector2().Rotate(degrees);
        return new Vector3(r.x, r.y, v.z);
    }

    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
