/*
 * Stand-in of the game engine: the value types and maths helpers the scripts use.
 */
namespace UnityEngine
{
    /// <summary>
    /// Each type here keeps only some of the engine's members; Vector3, for one, has no == or !=,
    /// which the engine defines with a tolerance.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 left { get { return new Vector2(-1, 0); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 down { get { return new Vector2(0, -1); } }
        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public float sqrMagnitude { get { return x * x + y * y; } }

        public Vector2 normalized
        {
            get
            {
                float magnitude = Mathf.Sqrt(sqrMagnitude);
                return magnitude > 1e-5f ? this / magnitude : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return a * d; }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

        /// <summary>
        /// Equal within a tiny tolerance, as in the engine.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        /// <summary>
        /// Equals here uses the tolerant ==, unlike the engine, whose Vector2.Equals compares x and
        /// y exactly.
        /// </summary>
        public override bool Equals(object other) { return other is Vector2 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Rotates by z, then x, then y degrees, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double half = System.Math.PI / 360;
            double cx = System.Math.Cos(x * half), sx = System.Math.Sin(x * half);
            double cy = System.Math.Cos(y * half), sy = System.Math.Sin(y * half);
            double cz = System.Math.Cos(z * half), sz = System.Math.Sin(z * half);
            return new Quaternion
            {
                x = (float)(sx * cy * cz + cx * sy * sz),
                y = (float)(cx * sy * cz - sx * cy * sz),
                z = (float)(cx * cy * sz - sx * sy * cz),
                w = (float)(cx * cy * cz + sx * sy * sz)
            };
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return System.Math.Abs(f); }

        public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }

        /// <summary>
        /// Halves go to the even number, as in the engine.
        /// </summary>
        public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
    }

    public struct Rect
    {
        Vector2 min;
        Vector2 max;

        public Rect(Vector2 position, Vector2 size)
        {
            min = position;
            max = position + size;
        }

        public bool Overlaps(Rect other)
        {
            return other.max.x > min.x && other.min.x < max.x && other.max.y > min.y && other.min.y < max.y;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color red { get { return new Color { r = 1, a = 1 }; } }
        public static Color blue { get { return new Color { b = 1, a = 1 }; } }
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }
}
