// A plain stand-in for the Unity engine's math types, which is not rebuilt here: only the members
// that DrateRio, its tests and its example call. Rotations hand on to System.Numerics.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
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

        public static Vector3 zero => default;
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => Numerics.Vector3.Distance(default, this);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public override string ToString()
        {
            return $"({x:F2}, {y:F2}, {z:F2})";
        }

        public static implicit operator Numerics.Vector3(Vector3 v) => new Numerics.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Quaternion
    {
        Numerics.Quaternion value;

        Quaternion(Numerics.Quaternion value)
        {
            this.value = value;
        }

        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(Numerics.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0f, 1f)));
        }

        /// <summary>
        /// The rotation whose forward (+z) is the given direction; identity for a zero direction.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            // A zero direction silently gives identity here, while Unity also gives identity but
            // logs a message that the viewing vector is zero.
            if (forward.magnitude < 1e-6f) return identity;
            var world = Numerics.Matrix4x4.CreateWorld(default, forward * -1f, Numerics.Vector3.UnitY);
            return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(world));
        }

        /// <summary>
        /// Degrees: about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const float radians = MathF.PI / 180f;
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * radians, x * radians, z * radians));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Numerics.Vector3.Transform(v, q.value);
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}
