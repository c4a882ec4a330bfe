// Stand-in for the Ixtarex engine's Time value (not the engine's source): a span of game time.
using System;

namespace Ixtarex.Engine
{
    /// <summary>
    /// A span of game time, counted in seconds.
    /// </summary>
    public struct Time : IComparable<Time>, IEquatable<Time>
    {
        private readonly double seconds;

        private Time(double seconds)
        {
            this.seconds = seconds;
        }

        public static readonly Time Zero = new Time(0);

        public static Time FromSeconds(double seconds) { return new Time(seconds); }
        public static Time FromMilliseconds(double milliseconds) { return new Time(milliseconds / 1000.0); }

        public float Seconds { get { return (float)seconds; } }
        public float Milliseconds { get { return (float)(seconds * 1000.0); } }

        public static Time operator +(Time a, Time b) { return new Time(a.seconds + b.seconds); }
        public static Time operator -(Time a, Time b) { return new Time(a.seconds - b.seconds); }
        public static Time operator *(Time a, float f) { return new Time(a.seconds * f); }
        public static Time operator /(Time a, float f) { return new Time(a.seconds / f); }
        public static float operator /(Time a, Time b) { return (float)(a.seconds / b.seconds); }
        public static bool operator <(Time a, Time b) { return a.seconds < b.seconds; }
        public static bool operator >(Time a, Time b) { return a.seconds > b.seconds; }
        public static bool operator <=(Time a, Time b) { return a.seconds <= b.seconds; }
        public static bool operator >=(Time a, Time b) { return a.seconds >= b.seconds; }
        public static bool operator ==(Time a, Time b) { return a.seconds == b.seconds; }
        public static bool operator !=(Time a, Time b) { return a.seconds != b.seconds; }

        public int CompareTo(Time other) { return seconds.CompareTo(other.seconds); }
        public bool Equals(Time other) { return seconds == other.seconds; }
        public override bool Equals(object obj) { return obj is Time && Equals((Time)obj); }
        public override int GetHashCode() { return seconds.GetHashCode(); }
        public override string ToString() { return seconds.ToString("0.###") + "s"; }
    }
}
