/*
 * Plain data row pairing a streak value with points won.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class AsyncWinStreak
    {
        public float Streaks;
        public float PointsWon;
    }
}
