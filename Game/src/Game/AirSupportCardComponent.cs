/*
 * Runs an air support card from target choice to cooldown. On the owning client it idles the
 * character, routes two UI callbacks here and opens a minimap picker scaled to the strike circle.
 * The chosen map point goes to the server through a remote call that checks the card, stores the
 * point and debits it. When execution starts, the server spawns and configures a helicopter at the
 * nearest spawn point with a clear line to the target, then reacts to its navigation and health
 * events. The helicopter and its navigation component are kept in fields between these callbacks
 * and cleared when it leaves, dies or the owner disconnects.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Util;
using Ixtarex.Templates;
using Ixtarex.UI;

namespace Game
{
	[Component("Game Specific/Cards/Air support", synchronized: false)]
	public class AirSupportCardComponent : CardComponent
	{
		[FileName("All", "*.*")]
		public string HelicopterTemplate { get; set; } = "Templates/Cards/Card_Assets/AirSupportCardHelicopter.tx";
		/// <summary>
		/// World-space radius of the patrol circle, also converted to minimap pixels for the
		/// picker.
		/// </summary>
		public float CircleRadius { get; set; } = 50;
		/// <summary>
		/// Added to the chosen spawn point's Y to get the patrol altitude.
		/// </summary>
		public float HelicopterPatrolHeight{ get; set; } = 25;
		public float ShootingTargetRadius { get; set; } = 1;
		public Time TargetLockingTime { get; set; } = Time.FromSeconds(1);

		/// <summary>
		/// Tracks whether the picker was opened, so Reset sends the close event only once.
		/// </summary>
		bool mapDisplayed = false;
		bool airSupportStarted = false;
		NavMeshComponent navMesh;
		MinimapSourceComponent minimapSource;
		MinimapCallCanvasComponent callCanvas;
		GameObject helicopter;
		AirSupportHelicopterNavigationComponent navigationComponent;
		bool AirSupportStarted
		{
			get { return airSupportStarted; }
			set { NotifySet(ref airSupportStarted, value); }
		}
		Vector2 airSupportCoordinate;
		bool canStopNow = false;
		/// <summary>
		/// Makes the leave order in OnExecutionTimerExceeded happen at most once per run.
		/// </summary>
		bool receivedTimerExceeded = false;
		List<AirSupportHelicopterSpawnPointComponent> allHelicopterSpawnPoints;
		/// <summary>
		/// Set when the helicopter first reaches its patrol circle; until then timer expiry is
		/// ignored.
		/// </summary>
		bool timerStarted = false;


		public override bool IsEffectPersistentAcrossCharacters() //To override
		{
			return true;
		}

		public override void OnStart()
		{
			base.OnStart();
			mapDisplayed = false;
			TObject tObject = TObject.FromFile(HelicopterTemplate);
				
			World.Preload(tObject, 1);
			// First() throws if the level has no NavMeshComponent.
			navMesh = World.LevelComponents.AllComponents.OfType<NavMeshComponent>().First();
			allHelicopterSpawnPoints = World.Root.AllComponents.OfType<AirSupportHelicopterSpawnPointComponent>().ToList();
			minimapSource = World.LevelComponents.GetChildByName("MinimapSource").GetComponent<MinimapSourceComponent>();
			callCanvas = World.LevelComponents.GetChildByName("MinimapCallCanvas").GetComponent<MinimapCallCanvasComponent>();
			// Only the server subscribes; OnStop also runs the handler on the server, so a
			// helicopter still out is sent away when the component stops.
			if(IsServer) PlayerOwner.PlayerDisconnected += OnPlayerOwnerDisconnected;
		}

		public override void OnStop()
		{
			base.OnStop();
			if (PlayerOwner != null) PlayerOwner.PlayerDisconnected -= OnPlayerOwnerDisconnected;
			if (IsServer) OnPlayerOwnerDisconnected();
		}

		protected override void InitializeCard(Card card)
		{

		}

		protected override bool HasPreExecutionPhase()
		{
			return true;
		}

		void UnregisterEvents()
		{
			// Needs both helicopter and navigationComponent non-null, so callers must run it
			// before clearing them.
			helicopter.GetComponent<HealthComponent>().DeathEvent -= OnHelicopterDamagedToDeath;
			navigationComponent.StateChangedEvent -= OnNavigationStateChangedEvent;
		}

		void ResetAirSupportVariables()
		{
			canStopNow = false;
			timerStarted = false;
			helicopter = null;
			navigationComponent = null;
			receivedTimerExceeded = false;
		}

		protected override void StartPreExecutionClient() //To override
		{
			base.StartPreExecutionClient();
			// Only the owner's client opens the coordinate picker.
			if (IsOwner) RequestAirStrikeCoordinate();
		}

		protected override void StartExecutionClient() //To override
		{

		}


		void RequestAirStrikeCoordinate()
		{
			IdleCharacter();
			// These overrides let the UI call back into this component; Reset removes both.
			World.GetUI()?.OverrideNativeFunction("SetAirSupportCoordinate", new Action<bool, float, float>(SetAirSupportCoordinate));
			World.GetUI()?.OverrideNativeFunction("IsAirSupportCoordinateValid", new Func<float, float, bool>(IsAirSupportCoordinateValid));
			// Converts the world radius to texture pixels, e.g. CircleRadius 50, TextureWidth
			// 1024, WidthMeter 500 gives 50 * 1024 / 500 = 102.4.
			var displayRadius = CircleRadius * minimapSource.TextureWidth / minimapSource.WidthMeter;
			World.GetUI()?.DispatchEvent("REQUEST_AIR_SUPPORT_COORDINATE", new fd<float>(displayRadius));
			mapDisplayed = true;
		}

		private bool IsAirSupportCoordinateValid(float x, float y)
		{
			// Every point on the map is accepted.
			return true;
		}

		void SetAirSupportCoordinate(bool accept, float x, float y)
		{
			if (accept)
			{
				MoreAsync.FireAndForgetTask(SetAirSupportCoordinateAsync(x, y, World.LevelCancellationToken));
			}
			else
			{
				// On rejection the UI is closed locally before the pre-execution is cancelled
				// remotely.
				Reset();
				MoreAsync.FireAndForgetTask(CancelPreExecutionRemote(World.LevelCancellationToken));
			}
		}
		/// <summary>
		/// Reset runs in finally, so the picker closes and the character is un-idled even if the
		/// remote call throws or is cancelled; the returned value is always true.
		/// </summary>
		async Task<bool> SetAirSupportCoordinateAsync(float x, float y, CancellationToken ct)
		{
			try
			{
				var result = await RequestAirSupportRemote(x, y, ct);
				if (result != CardActivationResult.Success)
				{
					cardManager.CardDisplayManager?.DisplayCardActivationFailureMessage(result);
				}
			}
			finally 
			{
				Reset();
			}

			return true;
		}
		void Reset()
		{
			if(IsOwner)
			{
				UnIdleCharacter();
				if (mapDisplayed)
				{
					World.GetUI()?.DispatchEvent("REQUEST_CLOSE_AIR_SUPPORT_COORDINATE", null);
					mapDisplayed = false;
				}
				World.GetUI()?.RemoveNativeFunctionOverride("SetAirSupportCoordinate");
				World.GetUI()?.RemoveNativeFunctionOverride("IsAirSupportCoordinateValid");
			}
		}
		/// <summary>
		/// When ShouldInvoke is set the call is forwarded and the remote peer's result returned;
		/// otherwise it runs here.
		/// </summary>
		[Remote(RemoteAttribute.Permission.ClientCanInvokeFromAnyPeer, RemoteAttribute.Permission.ServerCanInvokeFromAnyPeer, true)]
		async Task<CardActivationResult> RequestAirSupportRemote(float x, float y, CancellationToken ct)
		{
			var context = this.RemoteRequest(nameof(RequestAirSupportRemote));
			if (context.ShouldInvoke)
			{
				return (CardActivationResult)await (Task<object>)context.InvokeAsync(x, y, ct);
			}
			else if (State == ExecutionState.PreExecuting)
			{
				var result = CanBeExecuted();
				if (result != CardActivationResult.Success)
				{
					CancelExecution();
					return result;
				}
				// Stored before the state change so SetupHelicopter reads this coordinate once
				// execution starts.
				airSupportCoordinate = new Vector2(x, y);
				DebitAndSetStateExecuting();
				return CardActivationResult.Success;
			}
			return CardActivationResult.Unavailable;
		}

		protected override void StartExecutionServer() //To override
		{
			// Clears references and flags left from an earlier run before spawning.
			ResetAirSupportVariables();
			SetupHelicopter();
		}

		protected override void StopExecutionClient() //To override
		{
			if (IsOwner) UnIdleCharacter();
		}

		protected override bool CanStopNow() //To override
		{
			return canStopNow;
		}

		protected override void OnExecutionTimerExceeded() //To override
		{
			if(!receivedTimerExceeded && timerStarted)
			{
				receivedTimerExceeded = true;

				// Stops shooting and sends the helicopter to the nearest reachable spawn point;
				// ReachedLeavingArea then ends the run.
				helicopter.GetComponent<AirSupportHelicopterGunningComponent>().CanShoot = false;
				navigationComponent.LeavePatrolToDestination(GetHelicopterLeavingPosition());

			}

		}

		void SetupHelicopter()
		{
			var worldAirSupportCoordinate = minimapSource.TransformMapCoordinateToWorldCoordinate(airSupportCoordinate);
			// Keeps spawn points with an unobstructed line from the spawn point to the target
			// raised to patrol height above that spawn point.
			var withAvailableSpawnPoints = allHelicopterSpawnPoints.Where(x =>
				!World.CollideClosestWithLine(new Line3(x.GameObject.WorldPosition, 
				worldAirSupportCoordinate.WithUp(x.GameObject.WorldPosition.Y + HelicopterPatrolHeight)), 
				~Component.CollisionMask)
				.Collided).ToList();
			AirSupportHelicopterSpawnPointComponent closestSpawnPoint = null;
			// Picks the closest by horizontal distance, Y zeroed; e.g. clear points 30 and 40
			// units away horizontally give the one at 30.
			if (withAvailableSpawnPoints.Any()) closestSpawnPoint = withAvailableSpawnPoints.MinBy(x => (x.GameObject.WorldPosition.WithUp(0) - 
																								worldAirSupportCoordinate.WithUp(0)).LengthSq);
			if (closestSpawnPoint == null)
			{
				// No clear spawn point: the card goes to cooldown and no helicopter is spawned.
				State = ExecutionState.CoolingDown;
				return;
			}
			worldAirSupportCoordinate = worldAirSupportCoordinate.WithUp(closestSpawnPoint.GameObject.WorldPosition.Y + HelicopterPatrolHeight);
			helicopter = World.Root.AddGameObjectFromFile(HelicopterTemplate, null, closestSpawnPoint.GameObject.WorldPosition, null, CreateOptions.AutostartComponents);
			var helicopterNavigationParameters = new AirSupportHelicopterNavigationParameters(worldAirSupportCoordinate, CircleRadius);
			navigationComponent = helicopter.GetComponent<AirSupportHelicopterNavigationComponent>();
			navigationComponent.Initialize(helicopterNavigationParameters);
			navigationComponent.StateChangedEvent += OnNavigationStateChangedEvent;
			var gunningComponent = helicopter.GetComponent<AirSupportHelicopterGunningComponent>();
			// Shooting stays off until the first WaitingForNextQuarterCircle state.
			gunningComponent.CanShoot = false;
			// Card parameters are parsed with invariant culture; non-numeric text makes Parse
			// throw FormatException.
			var gunningParams = new AirSupportHelicopterGunningParameters(int.Parse(GetCardParameterValue(CardInfo, "FireRate"), CultureInfo.InvariantCulture),
																		  float.Parse(GetCardParameterValue(CardInfo, "Damage"), CultureInfo.InvariantCulture),
																		  ShootingTargetRadius,
																		  Time.FromSeconds(float.Parse(GetCardParameterValue(CardInfo, "BurstTime"), CultureInfo.InvariantCulture)),
																		  Time.FromSeconds(float.Parse(GetCardParameterValue(CardInfo, "BurstInterval"), CultureInfo.InvariantCulture)),
																		  TargetLockingTime,
																		  PlayerOwner);
			gunningComponent.Initialize(gunningParams);

			var damageHandlerParams = new AirSupportHelicopterDamageHandlerParameters(float.Parse(GetCardParameterValue(CardInfo, "Health"), CultureInfo.InvariantCulture));
			var damageHandlerComponent = helicopter.GetComponent<AirSupportHelicopterDamageHandlerComponent>();
			damageHandlerComponent.Initialize(damageHandlerParams);
			damageHandlerComponent.DestroyedEvent += OnHelicopterDestroyed;
			helicopter.GetComponent<HealthComponent>().DeathEvent += OnHelicopterDamagedToDeath;
			// The helicopter joins the owner's squad, and the override uses that squad membership
			// for friendly fire.
			helicopter.GetComponent<SquadMemberComponent>().SquadName = PlayerOwner.SquadMember.SquadName;
			helicopter.GetComponent<HealthComponent>().AddDamageOverride(new FriendlyFireDamageOverride(helicopter.GetComponent<SquadMemberComponent>()));

			var spawnPointWeightPenaltyComponent = helicopter.GetComponent<SpawnPointWeightPenalty>();
			// This component is optional on the template.
			if(spawnPointWeightPenaltyComponent != null) spawnPointWeightPenaltyComponent.Initialize(helicopter.GetComponent<SquadMemberComponent>().SquadName, helicopter.WorldPosition, false);
		}

		void OnHelicopterDestroyed(object sender, AirSupportHelicopterDamageHandlerComponent e)
		{
			State = ExecutionState.CoolingDown;
		}

		void OnHelicopterDamagedToDeath(object sender, DamageReceivedEventArgs e)
		{
			// Unregistering first is required because UnregisterEvents reads the references
			// cleared next.
			UnregisterEvents();
			helicopter = null;
			navigationComponent = null;
			State = ExecutionState.CoolingDown;
		}

		void OnNavigationStateChangedEvent(object sender, AirSupportHelicopterNavigationComponent.HelicopterState e)
		{
			// Only the first arrival starts the timer; later quarter circles do nothing here.
			if(e == AirSupportHelicopterNavigationComponent.HelicopterState.WaitingForNextQuarterCircle && !timerStarted)
			{
				timerStarted = true;
				helicopter.GetComponent<AirSupportHelicopterGunningComponent>().CanShoot = true;
				ResetExecutionTimer();
			}
			else if (e == AirSupportHelicopterNavigationComponent.HelicopterState.ReachedLeavingArea)
			{
				UnregisterEvents();
				// Events are removed before Destroy so no callback reaches this component for a
				// helicopter being torn down.
				helicopter.Destroy();
				helicopter = null;
				navigationComponent = null;
				State = ExecutionState.CoolingDown;
			}
		}

		Vector3 GetHelicopterLeavingPosition()
		{
			var withAvailableSpawnPoints = allHelicopterSpawnPoints.Where(x => !World.CollideClosestWithLine(new Line3(x.GameObject.WorldPosition.WithUp(helicopter.WorldPosition.Y + 2), helicopter.WorldPosition.WithUp(helicopter.WorldPosition.Y + 2)), ~Component.CollisionMask).Collided);
			AirSupportHelicopterSpawnPointComponent closestSpawnPoint = null;
			// With no clear line it falls back to the first spawn point in the list; First()
			// throws if there are none.
			if (withAvailableSpawnPoints.None()) closestSpawnPoint = allHelicopterSpawnPoints.First();
			else closestSpawnPoint = withAvailableSpawnPoints.MinBy(x => (x.GameObject.WorldPosition.WithUp(0) - helicopter.WorldPosition.WithUp(0)).LengthSq);
			return closestSpawnPoint.GameObject.WorldPosition;
		}

		protected void OnPlayerOwnerDisconnected()
		{
			if (IsServer && helicopter != null)
			{
				// Sends the helicopter away, then drops the events and resets the variables, so
				// later navigation or timer callbacks find nothing to act on.
				navigationComponent.LeavePatrolToDestination(GetHelicopterLeavingPosition(), true);
				UnregisterEvents();
				ResetAirSupportVariables();
				State = ExecutionState.CoolingDown;
			}
		}
	}


}
