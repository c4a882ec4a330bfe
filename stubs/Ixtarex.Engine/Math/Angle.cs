// Stand-in for the Ixtarex engine's Angle (not the engine's source): an angle kept in radians.
using System;

namespace Ixtarex.Engine
{
    public struct Angle : IEquatable<Angle>, IComparable<Angle>
    {
        private readonly float radians;

        private Angle(float radians)
        {
            this.radians = radians;
        }

        public static readonly Angle Zero = new Angle(0);

        public static Angle FromRadians(float radians) { return new Angle(radians); }
        public static Angle FromDegrees(float degrees) { return new Angle(degrees * GameMath.Pi / 180f); }

        public float Radians { get { return radians; } }
        public float Degrees { get { return radians * 180f / GameMath.Pi; } }

        public static Angle operator +(Angle a, Angle b) { return new Angle(a.radians + b.radians); }
        public static Angle operator -(Angle a, Angle b) { return new Angle(a.radians - b.radians); }
        public static Angle operator -(Angle a) { return new Angle(-a.radians); }
        public static Angle operator *(Angle a, float f) { return new Angle(a.radians * f); }
        public static Angle operator *(float f, Angle a) { return new Angle(a.radians * f); }
        public static float operator /(Angle a, Angle b) { return a.radians / b.radians; }
        public static bool operator <(Angle a, Angle b) { return a.radians < b.radians; }
        public static bool operator >(Angle a, Angle b) { return a.radians > b.radians; }
        public static bool operator ==(Angle a, Angle b) { return a.radians == b.radians; }
        public static bool operator !=(Angle a, Angle b) { return a.radians != b.radians; }

        public int CompareTo(Angle other) { return radians.CompareTo(other.radians); }
        public bool Equals(Angle other) { return radians == other.radians; }
        public override bool Equals(object obj) { return obj is Angle && Equals((Angle)obj); }
        public override int GetHashCode() { return radians.GetHashCode(); }
        public override string ToString() { return Degrees.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "deg"; }
    }
}
