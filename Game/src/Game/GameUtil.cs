using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Shared helpers of the match.
	/// </summary>
	public static partial class GameUtil
	{
		/// <summary>
		/// The level object that holds the abilities' effects.
		/// </summary>
		public static GameObject GetAbilitiesVfxObject(this World world)
		{
			return world.LevelComponents.GetChildByName("AbilitiesVfx", false) ?? world.LevelComponents.AddGameObject("AbilitiesVfx");
		}

		/// <summary>
		/// A unit vector at right angles to direction: across it on the ground plane, or along
		/// Right when direction is vertical.
		/// </summary>
		public static Vector3 GetPerpendicular(Vector3 direction)
		{
			var perpendicular = Vector3.Cross(direction, Vector3.Up);
			return perpendicular.LengthSq > 0f ? perpendicular.GetNormalized() : Vector3.Right;
		}

		/// <summary>
		/// The level object that holds the weapons' effects.
		/// </summary>
		public static GameObject GetWeaponVfxObject(this World world)
		{
			return world.LevelComponents.GetChildByName("WeaponVfx", false) ?? world.LevelComponents.AddGameObject("WeaponVfx");
		}

		/// <summary>
		/// A curve through the keys (xs[i], ys[i]), eased between keys.
		/// </summary>
		public static Curve CreateCurve(float[] xs, float[] ys)
		{
			return new Curve(xs, ys, true);
		}

		/// <summary>
		/// A curve through the keys (xs[i], ys[i]), straight between keys.
		/// </summary>
		public static Curve CreateLinearCurve(float[] xs, float[] ys)
		{
			return new Curve(xs, ys, false);
		}
	}
}
