// Stand-in for the Ixtarex engine's Color (not the engine's source): an RGBA colour, channels 0..1.
using System;

namespace Ixtarex.Engine
{
    public struct Color : IEquatable<Color>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public Color(float r, float g, float b, float a = 1f)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Red = new Color(1, 0, 0);
        public static readonly Color Green = new Color(0, 1, 0);
        public static readonly Color Blue = new Color(0, 0, 1);
        public static readonly Color Yellow = new Color(1, 1, 0);
        public static readonly Color Cyan = new Color(0, 1, 1);
        public static readonly Color Magenta = new Color(1, 0, 1);
        public static readonly Color Orange = new Color(1, 0.5f, 0);
        public static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f);
        public static readonly Color Maroon = new Color(0.5f, 0, 0);
        public static readonly Color Navy = new Color(0, 0, 0.5f);
        public static readonly Color Purple = new Color(0.5f, 0, 0.5f);
        public static readonly Color Olive = new Color(0.5f, 0.5f, 0);

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.R + (b.R - a.R) * t, a.G + (b.G - a.G) * t, a.B + (b.B - a.B) * t, a.A + (b.A - a.A) * t);
        }

        public static Color operator *(Color c, float f) { return new Color(c.R * f, c.G * f, c.B * f, c.A * f); }
        public static bool operator ==(Color a, Color b) { return a.Equals(b); }
        public static bool operator !=(Color a, Color b) { return !a.Equals(b); }

        public bool Equals(Color other) { return R == other.R && G == other.G && B == other.B && A == other.A; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "rgba({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", R, G, B, A); }
    }
}
