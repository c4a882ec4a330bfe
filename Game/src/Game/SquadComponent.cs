using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A squad's commander object: the members whose SquadName matches belong to it.
	/// </summary>
	[Component("Game Specific/AI/Squad")]
	public partial class SquadComponent : Component
	{
		public string SquadName { get; set; }
	}
}
