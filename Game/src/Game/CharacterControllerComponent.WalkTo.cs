using Ixtarex.Engine;

namespace Game
{
	public partial class CharacterControllerComponent
	{
		/// <summary>
		/// Walks the character this frame toward position, at most its walk speed.
		/// </summary>
		public void WalkTo(Vector3 position)
		{
			Vector3 step = position - GameObject.WorldPosition;
			float maxStep = character.WalkSpeed * character.LocoSpeedMultiplier * World.DeltaTime.Seconds;
			if (step.Length > maxStep)
				step = step.GetNormalized() * maxStep;
			Velocity = step / World.DeltaTime.Seconds;
			GameObject.WorldPosition += step;
		}
	}
}
