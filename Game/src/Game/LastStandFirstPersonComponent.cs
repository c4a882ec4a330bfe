/*
 * Handles the first-person side of the last stand. LastStandFirstPersonComponent gets the
 * enhancement through Setup, which must come before StartEnhancing. From StartEnhancing to
 * StopEnhancing it follows LastStandChangedEvent, sends TimeLeft to the HUD and, while Falling or
 * LastStand, adds a camera animation that eases the view toward CameraOffset and back to zero
 * afterwards. LastStandFirstPersonSoundComponent marks the character's LastStandSoundComponent as
 * first person while it runs.
 */
using Ixtarex.Engine;
using Ixtarex.Collections;
using Game;

namespace Game
{
	[Ixtarex.Engine.KeepInHeadlessMode(false)]
	[Ixtarex.Engine.Component("Game Specific/Character/Enhancements/Last Stand First Person", false)]
	public class LastStandFirstPersonComponent : Ixtarex.Engine.Component, IFirstPersonCharacterEnhancementCompanion
	{
		private CameraAnimatorComponent cameraAnimator;
		private LastStandCameraAnimaton cameraAnimation;
		private FirstPersonHudInterfaceComponent hudInterface;
		/// <summary>
		/// Tracks whether an animation has been added, so events add or remove one only on a change
		/// between active and inactive.
		/// </summary>
		private bool isLastStandActive;

		public LastStandEnhancementComponent LastStand { get; private set; }

		public CharacterComponent EnhancedCharacter => LastStand.Character;

		public void Setup(CharacterEnhancement enhancement)
		{
			LastStand = enhancement as LastStandEnhancementComponent;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (cameraAnimation != null)
			{
				// The animation is advanced here each frame with the world delta time.
				cameraAnimation.Update(World.DeltaTime);
			}
		}

		public void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson)
		{
			cameraAnimator = firstPerson.GetComponent<CameraAnimatorComponent>();
			hudInterface = firstPerson.GetComponent<FirstPersonHudInterfaceComponent>();

			// When enhancing starts mid-last-stand, the camera snaps to the offset without fading
			// in.
			if (LastStand.State == LastStandEnhancementComponent.LastStandState.Falling || LastStand.State == LastStandEnhancementComponent.LastStandState.LastStand)
			{
				isLastStandActive = true;
				AddCameraAnimation(false);
			}

			LastStand.LastStandChangedEvent += OnLastStandChangedEvent;

			hudInterface.UpdateLastStand(LastStand.TimeLeft);
		}

		public void StopEnhancing()
		{
			LastStand.LastStandChangedEvent -= OnLastStandChangedEvent;
			// Stopping removes the animation at once instead of fading it out.
			RemoveCameraAnimation(false);
		}

		private void OnLastStandChangedEvent()
		{
			bool isActive = LastStand.State == LastStandEnhancementComponent.LastStandState.Falling || LastStand.State == LastStandEnhancementComponent.LastStandState.LastStand;

			// Only transitions add or remove the animation, while the HUD is refreshed on every
			// event, which arrives each frame during LastStand.
			if (isActive && !isLastStandActive)
			{
				AddCameraAnimation(true);
				isLastStandActive = true;
			}
			else if (!isActive && isLastStandActive)
			{
				RemoveCameraAnimation(true);
				isLastStandActive = false;
			}

			hudInterface.UpdateLastStand(LastStand.TimeLeft);
		}

		private void AddCameraAnimation(bool fadeIn)
		{
			// Each add makes a fresh animation whose position starts at zero and smooths toward
			// CameraOffset, unless it is snapped below.
			cameraAnimation = new LastStandCameraAnimaton() { TargetPosition = LastStand.CameraOffset };

			if (!fadeIn)
				cameraAnimation.SetTargetAsCurrent();

			cameraAnimator.AddAnimation(cameraAnimation);
		}

		private void RemoveCameraAnimation(bool fadeOut)
		{
			if (cameraAnimation != null)
			{
				if (fadeOut)
					cameraAnimation.FadeOut();
				else
					cameraAnimator.RemoveAnimation(cameraAnimation);

				cameraAnimation = null;
			}
		}

		private class LastStandCameraAnimaton : CameraAnimation
		{
			public Vector3 TargetPosition { get; set; }

			public override Vector3 Position => currentPosition;

			Vector3 currentPosition;

			Time smoothingTime = Time.FromSeconds(0.3f);
			Vector3 velocity;
			bool removeWhenDone;

			public override void Start()
			{
				base.Start();
				removeWhenDone = false;
			}

			public override void Update(Time dt)
			{
				base.Update(dt);
				// SmoothDamp moves the position toward the target with a 0.3 s smoothing time,
				// carrying velocity between frames.
				currentPosition = GameMath.SmoothDamp(currentPosition, TargetPosition, ref velocity, smoothingTime, dt);
				// Finishes only after FadeOut, once the squared distance is below 0.000001, that
				// is within 0.001 units of zero.
				if (removeWhenDone && Vector3.DistanceSq(currentPosition, TargetPosition) < 0.000001f)
					IsDone = true;
			}

			public void FadeOut()
			{
				TargetPosition = Vector3.Zero;
				removeWhenDone = true;
			}

			public void SetTargetAsCurrent()
			{
				currentPosition = TargetPosition;
			}
		}
	}

	[Ixtarex.Engine.KeepInHeadlessMode(false)]
	[Ixtarex.Engine.Component("Game Specific/Character/Enhancements/Last Stand Sound", false)]
	public class LastStandFirstPersonSoundComponent : Ixtarex.Engine.Component
	{
		private LastStandSoundComponent lastStandSound;

		public override void OnStart()
		{
			// OnCreate and OnDestroy are called here from OnStart and OnStop.
			OnCreate();
			// Needs a LastStandFirstPersonComponent on the same object whose Setup has already set
			// LastStand.
			lastStandSound = GetComponent<LastStandFirstPersonComponent>().LastStand.GetComponent<LastStandSoundComponent>();
			lastStandSound.IsFirstPerson = true;
		}

		public override void OnStop()
		{
			OnDestroy();
			// Switches the sound back to non-first-person when this component stops.
			lastStandSound.IsFirstPerson = false;
		}
	}
}
