// Stand-in for the Ixtarex engine's MoreGameLinq (not the engine's source): small tests on game
// values and sequences.
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Engine
{
    public static class MoreGameLinq
    {
        public static bool IsZero(Time time)
        {
            return time == Time.Zero;
        }

        /// <summary>True when the sequence has no item.</summary>
        public static bool None<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }
    }
}
