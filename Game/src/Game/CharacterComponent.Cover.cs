using Ixtarex.Engine;

namespace Game
{
	public partial class CharacterComponent
	{
		private bool coverConfirmed;

		/// <summary>
		/// An AI character asks for cover while its blackboard's cover state is approaching ("1")
		/// or touching ("2").
		/// </summary>
		public bool IsRequestingCover
		{
			get
			{
				BlackBoardComponent BB = GetComponent<BlackBoardComponent>();
				BlackBoardComponent.StringKnowledge coverState_kn = null;
				return BB != null && BB.TryToExtractKnowledge(CoverComponent.BB_Key_CoverState, ref coverState_kn) && coverState_kn.Value != "0";
			}
		}

		/// <summary>
		/// Stays against the wall rather than in front of it, as its input asks.
		/// </summary>
		public bool LeanBack => input != null && input.Writer.LeanBack;

		/// <summary>
		/// In a low cover, the character crouches.
		/// </summary>
		public bool IsCrouching => CoverConfirmed && LowCover;

		/// <summary>
		/// Whether the character has a cover; its animator takes the cover pose with it.
		/// </summary>
		public bool CoverConfirmed
		{
			get { return coverConfirmed; }
			set
			{
				coverConfirmed = value;
				CharacterAnimatorComponent animator = GetComponent<CharacterAnimatorComponent>();
				if (animator != null)
					animator.IsInCover = value;
			}
		}

		public bool LowCover { get; set; }
		public bool SideCover { get; set; }
		public bool LeftCover { get; set; }
	}
}
