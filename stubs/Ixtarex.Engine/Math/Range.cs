// Stand-in for the Ixtarex engine's Range (not the engine's source): a closed interval.
using System;

namespace Ixtarex.Engine
{
    public struct Range<T> where T : IComparable<T>
    {
        public T Min;
        public T Max;

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>The value brought inside [Min, Max].</summary>
        public T Clamp(T value)
        {
            if (value.CompareTo(Min) < 0)
                return Min;
            return value.CompareTo(Max) > 0 ? Max : value;
        }

        public bool Contains(T value)
        {
            return value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0;
        }
    }
}
