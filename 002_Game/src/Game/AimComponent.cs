using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Gives the ray along which a character aims.
	/// </summary>
	public interface IAimRayProvider
	{
		Ray3 AimRay { get; }
	}

	/// <summary>
	/// The character's aim: the provider of its aim ray, which others (such as cover) may swap.
	/// </summary>
	[Component("Game Specific/Character/Aim", false)]
	public class AimComponent : Component
	{
		public IAimRayProvider AimRayProvider { get; set; }
	}
}
