// Stand-in for the Ixtarex engine's Curve (not the engine's source): a function of one variable
// given by keys, read between keys linearly or eased (smoothstep).
using System;

namespace Ixtarex.Engine
{
    public class Curve
    {
        private readonly float[] xs;
        private readonly float[] ys;
        private readonly bool smooth;

        public Curve(float[] xs, float[] ys, bool smooth)
        {
            if (xs.Length != ys.Length || xs.Length == 0)
                throw new ArgumentException("A curve needs as many values as keys, at least one");
            this.xs = xs;
            this.ys = ys;
            this.smooth = smooth;
        }

        /// <summary>The value at x; before the first key or after the last, that key's value.</summary>
        public float Evaluate(float x)
        {
            if (x <= xs[0])
                return ys[0];
            var last = xs.Length - 1;
            if (x >= xs[last])
                return ys[last];
            var i = 0;
            while (x > xs[i + 1])
                i++;
            var t = (x - xs[i]) / (xs[i + 1] - xs[i]);
            if (smooth)
                t = t * t * (3f - 2f * t);
            return ys[i] + (ys[i + 1] - ys[i]) * t;
        }
    }
}
