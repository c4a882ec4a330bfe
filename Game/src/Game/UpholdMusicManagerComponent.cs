/*
 * Music manager for uphold matches that forces the high overtime music state during sudden death
 * and otherwise keeps the base choice.
 */
using Ixtarex.Engine;
using Ixtarex.Sequences;

namespace Game
{
	internal class UpholdMusicManagerComponent : MatchMusicManagerComponent
	{
		private UpholdMatchComponent upholdMatch;

		protected override void OnCreate()
		{
			base.OnCreate();

			upholdMatch = GetComponent<UpholdMatchComponent>();
		}

		protected override OvertimeMusicState GetOvertimeState()
		{
			if (upholdMatch.SuddenDeathActive)
			{
				return OvertimeMusicState.OvertimeHigh;
			}
			else
			{
				return base.GetOvertimeState();
			}
		}
	}
}
