using Ixtarex.Engine;
using Ixtarex.Engine.Animation;

namespace Game
{
	/// <summary>
	/// The character's animation state: the flags its states set, and the legs controller.
	/// </summary>
	[Component("Game Specific/Character/Character Animator")]
	public class CharacterAnimatorComponent : Component
	{
		public class AnimationFlags
		{
			public bool IsLastStanding;
			public bool IsLastStandReviving;
		}

		public readonly AnimationFlags Animation = new AnimationFlags();
		public readonly LegsController LegsController = new LegsController();
		private bool isInCover;

		/// <summary>
		/// The cover pose; nothing is drawn, so each change writes one log line.
		/// </summary>
		public bool IsInCover
		{
			get { return isInCover; }
			set
			{
				if (NotifySet(ref isInCover, value))
					Log.Info("animation: " + GameObject?.Name + " IsInCover=" + value);
			}
		}
	}
}
