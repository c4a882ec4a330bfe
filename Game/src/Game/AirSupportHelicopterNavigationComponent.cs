/*
 * Flies an air-support helicopter on the authoritative instance. It approaches a patrol circle,
 * hops a quarter turn around it at fixed intervals, and can later be told to leave for a
 * destination. Setting NavigationParams, directly or through Initialize, reaches
 * OnPropertyChanged, whose InitNavigation computes the entry point and starts the timer. OnUpdate
 * then runs a state machine each frame. Each moving step sets position and orientation before
 * UpdateTilt, which layers a bank on top from finite-difference velocity and acceleration kept in
 * previousPosition, previousVelocity and currentAcceleration.
 */
using System;
using Ixtarex.Engine;
using Ixtarex.Aspects;
using Ixtarex.Collections;

namespace Game {
	[Component("Game Specific/Cards/Air Support Helicopter Navigation", false)]
	public class AirSupportHelicopterNavigationComponent : Component {
		public bool Initialized { get; private set; } = false;
		private AirSupportHelicopterNavigationParameters navigationParams;
		private Vector3 destination;
		private Time currentAccelerationDampTime;

		// custom parameters godown here
		[global::Ixtarex.Templates.TemplateIgnoreAttribute(true)]
		[global::Ixtarex.Engine.SyncReliableAttribute(false, 0, global::Ixtarex.Engine.SyncAttribute.DirtyAttributeMode.AllBut)]
		public AirSupportHelicopterNavigationParameters NavigationParams {
			get { return navigationParams; }
			set { NotifySet(ref navigationParams, value, "NavigationParams"); }
		}

		public float CurrentSpeed { get; set; }

		public float MaxSpeed { get; set; } = 25f;
		public float AccelerationRate { get; set; } = 5f;
		public float DecelerationRate { get; set; } = 5f;

		public float RotationMaxSpeed { get; set; } = 12f;
		public float RotationAccelerationRate { get; set; } = 3f;
		public float RotationDecelerationRate { get; set; } = 3f;

		public float IdleMaxSpeed { get; set; } = 2f;
		public float IdleAccelerationRate { get; set; } = 1f;
		public float IdleDecelerationRate { get; set; } = 0f;

		[System.ComponentModel.Description("Damp time for tilt")]
		public Time AccelerationDampTimeFront { get; set; } = Time.FromSeconds(6.5f);
		private Angle MaxAccelerationTilt = Angle.FromDegrees(10f);
		private Angle MaxSpeedTilt = Angle.FromDegrees(5f);

		public Time TimeBetweenQuarterCircleMovement { get; set; } = Time.FromSeconds(5f);

		[System.ComponentModel.Description("Degree per second square")]
		public float AccelerationRateRotationOnSelf { get; set; } = 0.1f;
		[System.ComponentModel.Description("Degree per second square")]
		public float DecelerationRateRotationOnSelf { get; set; } = 0.1f;
		[System.ComponentModel.Description("Degree per second")]
		public float MaxSpeedRotationOnSelf { get; set; } = 30f;

		public enum HelicopterState {
			Idle,
			StraightLine,
			ChangePositionOnCircle,
			WaitingForNextQuarterCircle,
			GoingAwayFromCircle,
			ReachedLeavingArea,
		}
		private HelicopterState state = HelicopterState.StraightLine;

		public HelicopterState State {
			get { return state; }
			private set { NotifySet(ref state, value, "State"); }
		}

		public event EventHandler<HelicopterState> StateChangedEvent;

		private float currentDistanceLeft = 0f;
		private float circleCircumference = 0f;

		private Vector3 previousPosition = Vector3.Zero;
		private Vector3 previousVelocity = Vector3.Zero;

		private Vector3 dampAcceleration = Vector3.Zero;
		private SceneTimer helicopterMovementTimer;

		private Vector3 currentAcceleration = Vector3.Zero;

		// leaving
		private bool autoDestroy = false;
		private bool finishedDecelerating = false;
		private bool finishedRotation = false;
		private Angle RotationOnSelftTotalAngle = Angle.Zero;

		/// <summary>
		/// Changes to State are forwarded to StateChangedEvent listeners, and a change to
		/// NavigationParams rebuilds the navigation setup.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName) {
			if (propertyName == "State") {
				StateChangedEvent?.Invoke(this, State);
			} else if (propertyName == "NavigationParams") {
				InitNavigation();
			}
		}

		public override void OnStop() {
			base.OnStop();
			Reset();
		}

		/// <summary>
		/// Called from OnStop. Assigning null to NavigationParams reaches InitNavigation through
		/// OnPropertyChanged, which clears Initialized so OnUpdate stops moving the object.
		/// </summary>
		private void Reset() {
			previousPosition = Vector3.Zero;
			previousVelocity = Vector3.Zero;
			dampAcceleration = Vector3.Zero;

			currentDistanceLeft = 0f;
			circleCircumference = 0f;
			State = HelicopterState.StraightLine;
			CurrentSpeed = 0f;
			NavigationParams = null;

			destination = Vector3.Zero;
			helicopterMovementTimer = null;
			currentAcceleration = Vector3.Zero;

			// leaving
			autoDestroy = false;
			finishedDecelerating = false;
			finishedRotation = false;
		}

		private bool IsServer => Authority.IsMaster(World);

		public void Initialize(AirSupportHelicopterNavigationParameters helicopterParams) {
			NavigationParams = helicopterParams;
		}

		/// <summary>
		/// The destination is the point on the circle nearest the helicopter, at the circle
		/// centre's height. For example, 100 units horizontally from the centre with radius 30, the
		/// offset is resized to 70, which lands 30 units from the centre on the helicopter's side.
		/// </summary>
		private void InitNavigation() {
			if (NavigationParams != null) {
				helicopterMovementTimer = new SceneTimer(World);
				helicopterMovementTimer.StartTimer();

				previousPosition = GameObject.WorldPosition;
				Vector3 dirFromCenter = NavigationParams.circleCenter - GameObject.WorldPosition.WithUp(NavigationParams.circleCenter.Y);
				dirFromCenter.SetLength(dirFromCenter.Length - NavigationParams.circleRadius);
				destination = GameObject.WorldPosition.WithUp(NavigationParams.circleCenter.Y) + dirFromCenter;
				circleCircumference = GameMath.Tau * NavigationParams.circleRadius;

				currentAccelerationDampTime = AccelerationDampTimeFront;

				Initialized = true;
			} else {
				Initialized = false;
			}
		}

		private void UpdateOrientationTowardCenter() {
			Vector3 dir = NavigationParams.circleCenter - GameObject.WorldPosition;
			Vector3 newworldDir = dir.GetNormalized();
			GameObject.WorldRotation = Quaternion.LookRotation(newworldDir, Vector3.Up);
		}

		private void UpdateOrientationTowardDestination() {
			Vector3 dir = destination - GameObject.WorldPosition;
			Vector3 newworldDir = dir.GetNormalized();
			GameObject.WorldRotation = Quaternion.LookRotation(newworldDir, Vector3.Up);
		}

		/// <summary>
		/// Must run after the orientation is set for the frame, because it multiplies the tilt onto
		/// the current rotation. Zero delta time returns early, since velocity and acceleration
		/// divide by it.
		/// </summary>
		private void UpdateTilt() {
			if (MoreGameLinq.IsZero(World.DeltaTime))
				return;
			Vector3 currentVelocity = (GameObject.WorldPosition - previousPosition) / World.DeltaTime.Seconds;
			Vector3 accelerationDirection = (currentVelocity - previousVelocity) / World.DeltaTime.Seconds;
			Quaternion finalRotation = Quaternion.Identity;
			currentAcceleration = GameMath.SmoothDamp(currentAcceleration, accelerationDirection, ref dampAcceleration, currentAccelerationDampTime, World.DeltaTime, 1000f);

			// Tilt scales with smoothed acceleration over AccelerationRate, capped at 1. For
			// example, 2.5 against a rate of 5 gives 0.5, which is 5 degrees of the 10-degree
			// maximum.
			float ratio = currentAcceleration.Length / AccelerationRate;
			ratio = GameMath.Clamp01(ratio);
			Angle tiltAngle = ratio * MaxAccelerationTilt;
			if (currentAcceleration.LengthSq > 0f) {
				// The axis lies horizontal and perpendicular to the acceleration, so the bank
				// leans along the direction of the speed change.
				Vector3 tiltAxis = currentAcceleration.Cross(Vector3.Up);
				finalRotation = Quaternion.FromAngleAxis(-tiltAngle, tiltAxis.GetNormalized());
			}

			previousVelocity = currentVelocity;
			GameObject.WorldRotation = finalRotation * GameObject.WorldRotation;
		}

		/// <summary>
		/// Stopping distance under constant deceleration, v²/(2a). For example, speed 25 at rate 5
		/// needs 62.5 units.
		/// </summary>
		private static float GetDistanceToStop(float currentSpeed, float decelerationRate) => currentSpeed * currentSpeed / (2f * decelerationRate);

		/// <summary>
		/// Uses currentDistanceLeft, which the caller must set first. The speed brakes once the
		/// remaining distance fits inside the stopping distance, otherwise it accelerates while
		/// below maxSpeed. The final clamp uses the MaxSpeed property rather than the maxSpeed
		/// argument.
		/// </summary>
		private void UpdateSpeed(float accelerationRate, float decelerationRate, float maxSpeed) {
			float distanceToStop = GetDistanceToStop(CurrentSpeed, decelerationRate);
			if (currentDistanceLeft <= distanceToStop) {
				CurrentSpeed = CurrentSpeed - decelerationRate * World.DeltaTime.Seconds;
			} else if (CurrentSpeed < maxSpeed && currentDistanceLeft > distanceToStop) {
				CurrentSpeed = CurrentSpeed + accelerationRate * World.DeltaTime.Seconds;
			}
			CurrentSpeed = GameMath.Clamp(CurrentSpeed, 0f, MaxSpeed);
		}

		/// <summary>
		/// Arc length becomes an angle about the vertical axis through the centre, distance /
		/// radius radians. For example, radius 30, speed 3 and a 0.5 s frame travel 1.5 units,
		/// which is 0.05 rad. currentDistanceLeft is decremented by the same distance.
		/// </summary>
		private void UpdateNextPositionOnCircle() {
			float distanceTraveled = CurrentSpeed * World.DeltaTime.Seconds;
			Angle currentAngle = Angle.FromRadians(distanceTraveled / circleCircumference * GameMath.Tau);
			currentDistanceLeft -= distanceTraveled;
			Vector3 vecToOrigin = GameObject.WorldPosition - NavigationParams.circleCenter;
			Quaternion quaternion = Quaternion.FromAngleAxis(currentAngle, Vector3.Up);
			Vector3 newPos = quaternion * vecToOrigin;
			newPos += NavigationParams.circleCenter;

			previousPosition = GameObject.WorldPosition;
			GameObject.WorldPosition = newPos;
		}

		// leaving
		public void LeavePatrolToDestination(Vector3 destination, bool autoDestroyOnDestinationReached = false) {
			this.destination = destination;
			State = HelicopterState.GoingAwayFromCircle;
			autoDestroy = autoDestroyOnDestinationReached;
		}

		public override void OnUpdate() {
			base.OnUpdate();
			// Movement is applied only where Authority reports the master for this world, and only
			// after NavigationParams has been set.
			if (!Initialized) {
				return;
			}

			if (!IsServer) {
				return;
			}

			if (State == HelicopterState.StraightLine) {
				// Entering the circle: the remaining distance is recomputed every frame from the
				// live position, so braking ends near the entry point.
				currentDistanceLeft = (destination - GameObject.WorldPosition).Length;
				UpdateSpeed(AccelerationRate, DecelerationRate, MaxSpeed);

				previousPosition = GameObject.WorldPosition;
				GameObject.WorldPosition += (destination - GameObject.WorldPosition).GetNormalized() * new Vector3(CurrentSpeed, MaxSpeed, CurrentSpeed) * World.DeltaTime.Seconds;

				UpdateOrientationTowardCenter();
				UpdateTilt();

				// Within 1 unit of the entry point the helicopter starts waiting, and the timer is
				// restarted so the wait is measured from arrival.
				if (currentDistanceLeft < 1f) {
					State = HelicopterState.WaitingForNextQuarterCircle;
					helicopterMovementTimer.StartTimer();
				}
			} else if (State == HelicopterState.WaitingForNextQuarterCircle) {
				// While waiting it keeps drifting along the circle using the Idle speed settings.
				UpdateSpeed(IdleAccelerationRate, IdleDecelerationRate, IdleMaxSpeed);
				UpdateNextPositionOnCircle();

				UpdateOrientationTowardCenter();
				UpdateTilt();

				if (helicopterMovementTimer.CurrentTime >= TimeBetweenQuarterCircleMovement) {
					State = HelicopterState.ChangePositionOnCircle;
					// Each hop covers a quarter of the circumference, for example about 47.1 units
					// on a radius of 30.
					currentDistanceLeft = circleCircumference / 4f;
				}
			} else if (State == HelicopterState.ChangePositionOnCircle) {
				UpdateSpeed(RotationAccelerationRate, RotationDecelerationRate, RotationMaxSpeed);
				UpdateNextPositionOnCircle();

				UpdateOrientationTowardCenter();
				UpdateTilt();

				if (currentDistanceLeft < 1f) {
					State = HelicopterState.WaitingForNextQuarterCircle;
					helicopterMovementTimer.StartTimer();
				}
			} else if (State == HelicopterState.GoingAwayFromCircle) {
				// Leaving has three phases, chosen by the two flags: first brake to zero while
				// still circling, then turn in place toward the destination, then fly to it.
				previousPosition = GameObject.WorldPosition;

				// The target direction is flattened to the helicopter's own height, so the turn in
				// place only yaws.
				Vector3 dirToDest = destination.WithUp(GameObject.WorldPosition.Y) - GameObject.WorldPosition;
				Quaternion targetRotation = Quaternion.LookRotation(dirToDest.GetNormalized(), Vector3.Up);

				if (!finishedDecelerating) {
					CurrentSpeed -= DecelerationRate * World.DeltaTime.Seconds;
					CurrentSpeed = GameMath.Clamp(CurrentSpeed, 0f, MaxSpeed);
					UpdateNextPositionOnCircle();

					UpdateOrientationTowardCenter();
					UpdateTilt();

					if (CurrentSpeed <= 0f) {
						finishedDecelerating = true;
					}
				} else if (finishedRotation) {
					currentDistanceLeft = (destination - GameObject.WorldPosition).Length;
					UpdateSpeed(AccelerationRate, DecelerationRate, MaxSpeed);

					bool useTilt = true;
					float distToDest = dirToDest.Length;
					// Within 10 horizontal units the full 3D direction is used so the descent or
					// climb reaches the destination. Tilt is dropped there and the last tilted
					// rotation is held instead.
					if (distToDest < 10.0f) {
						dirToDest = destination - GameObject.WorldPosition;
						useTilt = false;
					}

					GameObject.WorldPosition += dirToDest.GetNormalized() * new Vector3(CurrentSpeed, CurrentSpeed, CurrentSpeed) * World.DeltaTime.Seconds;
					GameObject.WorldRotation = Quaternion.LookRotation(dirToDest.GetNormalized(), Vector3.Up);

					if (useTilt) {
						UpdateTilt();
						previousWorldRotation = GameObject.WorldRotation;
					} else {
						GameObject.WorldRotation = previousWorldRotation;
					}

					if (currentDistanceLeft < 1f) {
						State = HelicopterState.ReachedLeavingArea;
						if (autoDestroy) {
							GameObject.Destroy();
						}
					}
				} else {
					// Here currentDistanceLeft is the remaining angle in radians, and CurrentSpeed
					// acts as an angular speed fed to Angle.FromRadians. The flag is set only once
					// the angle measured at the start of a frame is zero. RotateTowards snaps
					// exactly onto the target when the step covers the rest.
					currentDistanceLeft = Quaternion.AngleBetween(GameObject.WorldRotation, targetRotation).Radians;
					UpdateSpeed(AccelerationRateRotationOnSelf, DecelerationRateRotationOnSelf, MaxSpeedRotationOnSelf);

					Angle maxAngle = Angle.FromRadians(CurrentSpeed * World.DeltaTime.Seconds);
					GameObject.WorldRotation = RotateTowards(GameObject.WorldRotation, targetRotation, maxAngle);

					if (currentDistanceLeft <= 0f) {
						finishedRotation = true;
					}
				}
			}
		}

		/// <summary>
		/// Moves a fraction step/angle of the way by slerp. For example, 0.1 rad of step against
		/// 0.4 rad remaining gives t = 0.25. A zero angle returns the target directly, avoiding a
		/// division by zero.
		/// </summary>
		private static Quaternion RotateTowards(Quaternion from, Quaternion to, Angle maxAngleStep) {
			Angle angle = Quaternion.AngleBetween(from, to);
			if (angle == Angle.Zero) {
				return to;
			}
			float t = GameMath.Min(1f, maxAngleStep / angle);
			return Quaternion.Slerp(from, to, t);
		}

		/// <summary>
		/// Holds the last rotation that included tilt, so the final approach keeps a steady heading
		/// and bank instead of recomputing them.
		/// </summary>
		private Quaternion previousWorldRotation;
	}
}
