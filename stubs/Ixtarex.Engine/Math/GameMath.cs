// Stand-in for the Ixtarex engine's GameMath (not the engine's source): float maths helpers.
using System;

namespace Ixtarex.Engine
{
    public static class GameMath
    {
        public const float Pi = (float)System.Math.PI;
        public const float Tau = (float)(2 * System.Math.PI);
        public const float DegToRad = Pi / 180f;
        public const float RadToDeg = 180f / Pi;

        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Abs(float value) { return System.Math.Abs(value); }
        public static float Sqrt(float value) { return (float)System.Math.Sqrt(value); }
        public static float Pow(float x, float y) { return (float)System.Math.Pow(x, y); }
        public static float Log(float x, float newBase) { return (float)System.Math.Log(x, newBase); }
        public static float Atan(float value) { return (float)System.Math.Atan(value); }
        public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
        public static float Sin(float value) { return (float)System.Math.Sin(value); }
        public static float Cos(float value) { return (float)System.Math.Cos(value); }
        public static int RoundInt(float value) { return (int)System.Math.Round(value); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        /// <summary>SmoothDamp for each axis of a 3D value.</summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, Time smoothTime, Time deltaTime)
        {
            var x = SmoothDamp(current.X, target.X, ref velocity.X, smoothTime.Seconds, deltaTime.Seconds);
            var y = SmoothDamp(current.Y, target.Y, ref velocity.Y, smoothTime.Seconds, deltaTime.Seconds);
            var z = SmoothDamp(current.Z, target.Z, ref velocity.Z, smoothTime.Seconds, deltaTime.Seconds);
            return new Vector3(x, y, z);
        }

        /// <summary>SmoothDamp for each axis of a 3D value, its change kept under maxSpeed a second.</summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, Time smoothTime, Time deltaTime, float maxSpeed)
        {
            var maxChange = maxSpeed * Max(0.0001f, smoothTime.Seconds);
            var change = target - current;
            if (change.LengthSq > maxChange * maxChange)
                target = current + change.GetNormalized() * maxChange;
            return SmoothDamp(current, target, ref velocity, smoothTime, deltaTime);
        }

        /// <summary>
        /// Moves current towards target like a critically damped spring that reaches it in about
        /// smoothTime; velocity carries the spring's speed from one call to the next.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            var omega = 2f / smoothTime;
            var x = omega * deltaTime;
            var exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            var change = current - target;
            var temp = (velocity + omega * change) * deltaTime;
            velocity = (velocity - omega * temp) * exp;
            return target + (change + temp) * exp;
        }

        /// <summary>
        /// SmoothDamp for a 2D value, its change limited to maxSpeed per second.
        /// </summary>
        public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 velocity, Time smoothTime, Time deltaTime, float maxSpeed)
        {
            var maxChange = maxSpeed * smoothTime.Seconds;
            var change = current - target;
            if (change.Length > maxChange)
                target = current - change * (maxChange / change.Length);
            var x = SmoothDamp(current.X, target.X, ref velocity.X, smoothTime.Seconds, deltaTime.Seconds);
            var y = SmoothDamp(current.Y, target.Y, ref velocity.Y, smoothTime.Seconds, deltaTime.Seconds);
            return new Vector2(x, y);
        }

        /// <summary>The mean of the values; zero for none.</summary>
        public static Vector2 Average(this System.Collections.Generic.IEnumerable<Vector2> values)
        {
            var sum = Vector2.Zero;
            var count = 0;
            foreach (var value in values)
            {
                sum += value;
                count++;
            }
            return count == 0 ? sum : sum / count;
        }
    }
}

namespace Ixtarex.Math
{
    /// <summary>
    /// The engine's Ixtarex.Math namespace; in this stand-in its types live in Ixtarex.Engine.
    /// </summary>
    internal static class MathNamespace
    {
    }
}

namespace Ixtarex.Engine.Math
{
    /// <summary>
    /// The engine's Ixtarex.Engine.Math namespace; in this stand-in its types live in Ixtarex.Engine.
    /// </summary>
    internal static class MathNamespace
    {
    }
}
