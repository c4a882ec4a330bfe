/*
 * Daily battle milestone with a point value and claimed flag; the int constructor stores its
 * argument as Points.
 */
namespace Game
{
    public class DailyBattleMilestone
    {
        public int Points { get; set; } = 0;

        public bool Claimed { get; set; } = false;

		public DailyBattleMilestone()
		{
		}

        public DailyBattleMilestone(int id)
        {
            Points = id;
        }
    }
}
