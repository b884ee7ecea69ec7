/*
 * Extension helpers that treat a Vector3's x and z as the ground plane and y as height. The
 * rotations share one anticlockwise formula in degrees, and the conversions map 2D values or
 * angles onto XZ with y set to zero.
 */
using UnityEngine;

namespace KingdomsClient
{
    public static class VectorHelpers
    {
        /// <param name="p">Some point to compare to v1, v2, and v3.</param>
        /// <param name="v1">XZ position of one point of the triangle</param>
        /// <param name="v2">XZ position of another point of the triangle</param>
        /// <param name="v3">XZ position of the last point of the triangle</param>
        public static Vector3 Barycentric(this Vector3 p, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            var weights = new Vector3();
            
            // Reads only x and z. For v1=(0,0,0), v2=(1,0,0), v3=(0,0,1) and p=(0.25,0,0.25), the
            // weights are (0.5,0.25,0.25). Corners that lie on one line make both denominators
            // zero, which gives infinite or NaN weights.
            weights.x = ((v2.z - v3.z) * (p.x - v3.x) + (v3.x - v2.x) * (p.z - v3.z))
                / ((v2.z - v3.z) * (v1.x - v3.x) + (v3.x - v2.x) * (v1.z - v3.z));
            
            weights.y = ((v3.z - v1.z) * (p.x - v3.x) + (v1.x - v3.x) * (p.z - v3.z))
                / ((v3.z - v1.z) * (v2.x - v3.x) + (v1.x - v3.x) * (v2.z - v3.z));

            // The third weight is derived from the first two, so the three always sum to 1.
            weights.z = 1f - weights.x - weights.y;

            return weights;
        }

        public static Vector2 XZ(this Vector3 p)
        {
            return new Vector2(p.x, p.z);
        }

        public static Vector3 Mul(this Vector3 left, Vector3 right)
        {
            return new Vector3(left.x * right.x, left.y * right.y, left.z * right.z);
        }

        public static Vector3 RotateY(this Vector3 v, float antiClockwiseAngleInDegrees)
        {
            // Degrees to radians; for example 90 degrees gives about 1.5708.
            float a = Mathf.Deg2Rad * antiClockwiseAngleInDegrees;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            // Rotates in the XZ plane and keeps y. For example, (1,0,0) turned by 90 gives about
            // (0,0,1).
            return new Vector3(v.x * cos - v.z * sin, v.y, v.x * sin + v.z * cos);
        }

        public static Vector2 Rotate(this Vector2 v, float antiClockwiseAngleInDegrees)
        {
            float a = Mathf.Deg2Rad * antiClockwiseAngleInDegrees;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        public static Vector2 Rotate(this Vector2 v, Vector2 origin, float antiClockwiseAngleInDegrees)
        {
            float a = Mathf.Deg2Rad * antiClockwiseAngleInDegrees;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            // Shifts v to the origin, rotates it, then shifts it back. Turning (2,1) about (1,1)
            // by 90 gives about (1,2).
            v -= origin;
            return origin + new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        public static Vector3 ToVector3(this Vector2D v)
        {
            // The y of the Vector2D becomes z, matching the XZ convention used above.
            return new Vector3((float)v.x, 0, (float)v.y);
        }
        /// <summary>
        /// Gives the unit XZ direction for an angle: 0 degrees gives (1,0,0) and 90 gives about
        /// (0,0,1).
        /// </summary>
        public static Vector3 ToVector3(Fixed32 antiClockwiseAngleInDegrees)
        {
            float a = (float)antiClockwiseAngleInDegrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            return new Vector3(cos, 0, sin);
        }
    }
}
