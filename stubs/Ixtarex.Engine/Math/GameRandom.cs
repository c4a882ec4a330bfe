// Stand-in for the Ixtarex engine's GameRandom (not the engine's source): random numbers.
using System;

namespace Ixtarex.Engine
{
    public class GameRandom
    {
        private readonly Random random;

        public GameRandom(int seed)
        {
            random = new Random(seed);
        }

        private GameRandom()
        {
            random = new Random();
        }

        /// <summary>A generator seeded from the clock.</summary>
        public static readonly GameRandom NonDeterministic = new GameRandom();

        public float NextFloatInRange(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
