// Stand-in for the Ixtarex engine's Vector3 (not the engine's source): real 3D vector maths, Y up, Z front.
using System;

namespace Ixtarex.Engine
{
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 One = new Vector3(1, 1, 1);
        public static readonly Vector3 Up = new Vector3(0, 1, 0);
        public static readonly Vector3 Down = new Vector3(0, -1, 0);
        public static readonly Vector3 Right = new Vector3(1, 0, 0);
        public static readonly Vector3 Left = new Vector3(-1, 0, 0);
        public static readonly Vector3 Front = new Vector3(0, 0, 1);
        public static readonly Vector3 Back = new Vector3(0, 0, -1);
        public static readonly Vector3 NaN = new Vector3(float.NaN, float.NaN, float.NaN);

        public float LengthSq { get { return X * X + Y * Y + Z * Z; } }
        public float Length { get { return (float)System.Math.Sqrt(LengthSq); } }
        public bool IsNaN { get { return float.IsNaN(X) || float.IsNaN(Y) || float.IsNaN(Z); } }
        public bool IsZero { get { return X == 0 && Y == 0 && Z == 0; } }

        public Vector3 GetNormalized()
        {
            var length = Length;
            return length > 0 ? this / length : Zero;
        }

        public void Normalize()
        {
            this = GetNormalized();
        }

        public void SetLength(float length)
        {
            this = GetNormalized() * length;
        }

        public Vector3 WithX(float x) { return new Vector3(x, Y, Z); }
        public Vector3 WithY(float y) { return new Vector3(X, y, Z); }
        public Vector3 WithUp(float up) { return WithY(up); }

        public float Dot(Vector3 other) { return Dot(this, other); }
        public Vector3 Cross(Vector3 other) { return Cross(this, other); }
        public float DistanceSq(Vector3 other) { return DistanceSq(this, other); }
        public float Distance(Vector3 other) { return Distance(this, other); }
        public float Distance2DSq(Vector3 other) { return Distance2DSq(this, other); }
        public float Distance2D(Vector3 other) { return (float)System.Math.Sqrt(Distance2DSq(this, other)); }

        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
        public static float DistanceSq(Vector3 a, Vector3 b) { return (a - b).LengthSq; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length; }

        /// <summary>Squared distance on the ground plane (X, Z).</summary>
        public static float Distance2DSq(Vector3 a, Vector3 b)
        {
            var dx = a.X - b.X;
            var dz = a.Z - b.Z;
            return dx * dx + dz * dz;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        /// <summary>Signed angle from a to b, around the given axis.</summary>
        public static global::Ixtarex.Engine.Angle AngleAroundAxis(Vector3 a, Vector3 b, Vector3 axis)
        {
            axis = axis.GetNormalized();
            var pa = a - axis * Dot(a, axis);
            var pb = b - axis * Dot(b, axis);
            return global::Ixtarex.Engine.Angle.FromRadians((float)System.Math.Atan2(Dot(Cross(pa, pb), axis), Dot(pa, pb)));
        }

        /// <summary>Unsigned angle in radians between a and b.</summary>
        public static float Angle(Vector3 a, Vector3 b)
        {
            var d = a.Length * b.Length;
            if (d <= 0)
                return 0;
            return (float)System.Math.Acos(GameMath.Clamp(Dot(a, b) / d, -1f, 1f));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.X * f, a.Y * f, a.Z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return a * f; }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.X / f, a.Y / f, a.Z / f); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && Equals((Vector3)obj); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z); }
    }
}
