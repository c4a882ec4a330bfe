// Stand-in for the Ixtarex engine's Quaternion (not the engine's source): real rotation maths.
using System;

namespace Ixtarex.Engine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

        public static Quaternion FromBaseValues(float x, float y, float z, float w) { return new Quaternion(x, y, z, w); }

        /// <summary>A rotation of angle radians around axis.</summary>
        public static Quaternion FromAngleAxis(float angle, Vector3 axis)
        {
            axis = axis.GetNormalized();
            var s = (float)System.Math.Sin(angle * 0.5f);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)System.Math.Cos(angle * 0.5f));
        }

        public static Quaternion FromAngleAxis(Angle angle, Vector3 axis) { return FromAngleAxis(angle.Radians, axis); }

        /// <summary>Euler angles in degrees: pitch around X, yaw around Y, roll around Z, applied roll, pitch, then yaw.</summary>
        public static Quaternion FromEulerDeg(float x, float y, float z)
        {
            return FromAngleAxis(y * GameMath.DegToRad, Vector3.Up)
                * FromAngleAxis(x * GameMath.DegToRad, Vector3.Right)
                * FromAngleAxis(z * GameMath.DegToRad, Vector3.Front);
        }

        public static Quaternion FromEulerDeg(Vector3 angles) { return FromEulerDeg(angles.X, angles.Y, angles.Z); }

        /// <summary>The inverse of FromEulerDeg.</summary>
        public Vector3 ToEulerDeg()
        {
            var front = this * Vector3.Front;
            var up = this * Vector3.Up;
            var yaw = (float)System.Math.Atan2(front.X, front.Z);
            var pitch = (float)System.Math.Asin(GameMath.Clamp(-front.Y, -1f, 1f));
            var unrolled = FromAngleAxis(yaw, Vector3.Up) * FromAngleAxis(pitch, Vector3.Right);
            var roll = Vector3.AngleAroundAxis(unrolled * Vector3.Up, up, front).Radians;
            return new Vector3(pitch * GameMath.RadToDeg, yaw * GameMath.RadToDeg, roll * GameMath.RadToDeg);
        }

        /// <summary>The rotation that turns Front to direction and keeps up on the Up side.</summary>
        public static Quaternion LookRotation(Vector3 direction, Vector3 up)
        {
            var f = direction.GetNormalized();
            if (f.IsZero)
                return Identity;
            var r = Vector3.Cross(up, f).GetNormalized();
            if (r.IsZero)
                r = Vector3.Cross(Vector3.Front, f).GetNormalized();
            var u = Vector3.Cross(f, r);
            // Rotation matrix columns r, u, f to quaternion.
            float m00 = r.X, m01 = u.X, m02 = f.X;
            float m10 = r.Y, m11 = u.Y, m12 = f.Y;
            float m20 = r.Z, m21 = u.Z, m22 = f.Z;
            var trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0)
            {
                var s = (float)System.Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                var s = (float)System.Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                var s = (float)System.Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                var s = (float)System.Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return q.GetNormalized();
        }

        public Quaternion GetNormalized()
        {
            var length = (float)System.Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            return length > 0 ? new Quaternion(X / length, Y / length, Z / length, W / length) : Identity;
        }

        public Quaternion Inverse() { return new Quaternion(-X, -Y, -Z, W); }

        public static float Dot(Quaternion a, Quaternion b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }

        /// <summary>The angle of the rotation that turns a into b.</summary>
        public static Angle AngleBetween(Quaternion a, Quaternion b)
        {
            var d = System.Math.Abs(Dot(a.GetNormalized(), b.GetNormalized()));
            return Angle.FromRadians(2f * (float)System.Math.Acos(GameMath.Clamp(d, 0f, 1f)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            var d = Dot(a, b);
            if (d < 0)
            {
                b = new Quaternion(-b.X, -b.Y, -b.Z, -b.W);
                d = -d;
            }
            if (d > 0.9995f)
                return new Quaternion(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t, a.W + (b.W - a.W) * t).GetNormalized();
            var theta = (float)System.Math.Acos(d);
            var sin = (float)System.Math.Sin(theta);
            var wa = (float)System.Math.Sin((1 - t) * theta) / sin;
            var wb = (float)System.Math.Sin(t * theta) / sin;
            return new Quaternion(a.X * wa + b.X * wb, a.Y * wa + b.Y * wb, a.Z * wa + b.Z * wb, a.W * wa + b.W * wb);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.X, q.Y, q.Z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.W * t + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return a.Equals(b); }
        public static bool operator !=(Quaternion a, Quaternion b) { return !a.Equals(b); }

        public bool Equals(Quaternion other) { return X == other.X && Y == other.Y && Z == other.Z && W == other.W; }
        public override bool Equals(object obj) { return obj is Quaternion && Equals((Quaternion)obj); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z, W); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", X, Y, Z, W); }
    }
}
