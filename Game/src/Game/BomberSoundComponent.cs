/*
 * Plays a bomber's overhead sound one time per start, when the character the camera follows comes
 * within DistanceToStartOverHeadSound on the horizontal plane. The followed character comes from
 * the first active FirstPersonManagerComponent, and the component keeps it current through that
 * manager's change event. It subscribes to that event in OnStart and unsubscribes in OnStop.
 */
namespace Game
{
	using Ixtarex.Aspects;
	using Ixtarex.Engine;
	using Ixtarex.Util;
	using System.Linq;

	[Component("Game Specific/Cards/Sounds/Bomber Sound", false)]
	public class BomberSoundComponent : Component, IFastAccess
	{
		[Sound]
		public string BomberOverHeadSound { get; set; }

		public float DistanceToStartOverHeadSound { get; set; } = 10.0f;
		/// <summary>
		/// The squared threshold lets the per-frame check skip a square root.
		/// </summary>
		private float distanceToStartOverHeadSoundSq;
		private CharacterComponent character;
		private bool overHeadSoundStarted = false;

		protected override void OnCreate()
		{
			base.OnCreate();
			// The square is taken once at creation, so the default of 10 becomes 100, and a later
			// change to DistanceToStartOverHeadSound has no effect.
			distanceToStartOverHeadSoundSq = this.DistanceToStartOverHeadSound * this.DistanceToStartOverHeadSound;
		}

		public override void OnStart()
		{
			base.OnStart();
			// Clearing the flag lets the sound play again after each restart.
			this.overHeadSoundStarted = false;

			var firstPersonManager = base.World.EnumerateActiveComponents<FirstPersonManagerComponent>().FirstOrDefault();
			if (firstPersonManager != null)
			{
				character = firstPersonManager.CharacterFollowed;
				firstPersonManager.FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
			}
		}

		public override void OnStop()
		{
			base.OnStop();

			var firstPersonManager = base.World.EnumerateActiveComponents<FirstPersonManagerComponent>().FirstOrDefault();
			if (firstPersonManager != null)
			{
				firstPersonManager.FirstPersonCharacterChangedEvent -= OnCameraFollowChanged;
			}
		}

		private void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
		{
			character = e.CharacterFollowed;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Without a followed character the component does nothing, for example when no
			// first-person manager exists.
			if (character == null)
				return;

			if (!overHeadSoundStarted &&
				character.GameObject.WorldPosition.Distance2DSq(this.GameObject.WorldPosition) <= distanceToStartOverHeadSoundSq)
			{
				overHeadSoundStarted = true;
				World.Audio.PlaySound(this.GameObject, this.BomberOverHeadSound);
			}
		}
	}
}
