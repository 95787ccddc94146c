/*
 * Rotation of a Vector2 by degrees, counter-clockwise.
 */
using UnityEngine;

public static class Vector2Extension
{
    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float sin = Mathf.Sin(rad);
        float cos = Mathf.Cos(rad);
        // Applies the rotation matrix [cos −sin; sin cos]; rotating (1, 0) by 90 gives about (0,
        // 1), with float rounding.
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }
}
