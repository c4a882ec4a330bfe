using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Moves a living character on the ground from its input: forward and strafe, at walk or
	/// sprint speed times the character's speed multipliers; turns it and raises its look at the
	/// character's rotation velocities (degrees a second).
	/// </summary>
	[Component("Game Specific/Character/Character Controller")]
	public partial class CharacterControllerComponent : Component
	{
		private CharacterComponent character;
		private CharacterInputComponent input;

		public Vector3 Velocity { get; private set; }

		protected override void OnCreate()
		{
			base.OnCreate();
			character = GetComponent<CharacterComponent>();
			input = GetComponent<CharacterInputComponent>();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (character == null || input == null || character.IsDead)
			{
				Velocity = Vector3.Zero;
				return;
			}
			var move = GameObject.Front * input.Writer.Forward + GameObject.Right * input.Writer.Strafe;
			if (move.LengthSq > 1f)
				move = move.GetNormalized();
			var speed = (character.WantToSprint && character.SprintEnabled ? character.SprintSpeed : character.WalkSpeed) * character.LocoSpeedMultiplier * character.RemoteSpeedMultiplier;
			Velocity = move * speed;
			GameObject.WorldPosition += Velocity * World.DeltaTime.Seconds;
			if (character.HorizontalRotationVelocity != 0)
				character.HorizontalRotation += Angle.FromDegrees(character.HorizontalRotationVelocity * World.DeltaTime.Seconds);
			if (character.LookElevationVelocity != 0)
				character.LookElevation += Angle.FromDegrees(character.LookElevationVelocity * World.DeltaTime.Seconds);
		}
	}
}
