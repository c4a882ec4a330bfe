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
		public bool IsInCover { get; set; }
	}
}
