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
	/// The character's weapon shoots along that ray, else along the ray toward its closest target
	/// that cover aims with.
	/// </summary>
	[Component("Game Specific/Character/Aim", false)]
	public class AimComponent : Component, IWeaponAim
	{
		private IAimRayProvider targetAimRay;

		public IAimRayProvider AimRayProvider { get; set; }

		public AimCone GetAimCone()
		{
			var ray = (AimRayProvider ?? (targetAimRay ?? (targetAimRay = new CoverComponent.CoverAimRayProvider(GameObject)))).AimRay;
			return new AimCone(ray.Origin, ray.Direction, Angle.Zero);
		}

		public bool IsZoomed()
		{
			return false;
		}
	}
}
