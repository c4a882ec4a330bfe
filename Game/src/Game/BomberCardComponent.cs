/*
 * Runs a card that calls in a bomber along a path the owner draws on the minimap. During
 * pre-execution, the owning client idles its character and opens a map UI. That UI calls back
 * through two overridden native functions, one to validate a path and one to accept or cancel it.
 * An accepted path goes, as world X/Z, to RequestBomberRemote. That method checks the card state,
 * availability and path length, stores the endpoints and debits the card. StartExecutionServer
 * then spawns the bomber along the stored path and starts the cooldown when it leaves the zone.
 * Reset undoes the UI overrides and the idle state.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Aspects;
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Util;
using CardExecutionState = Game.CardComponent.ExecutionState;

namespace Game
{
    [Component("Game Specific/Cards/Bomber Card")]
    [FastAccess]
    public class BomberCardComponent : CardComponent
    {
        [FileName("All", "*.*")]
        public string BomberTemplate { get; set; }
        
        /// <summary>
        /// Shared between this card and the spawned bomber. InitializeCard fills the bomb spacing,
        /// RequestBomberRemote fills the endpoints, and StartExecutionServer sets the owner.
        /// </summary>
        [SyncReliable(false)]
        BomberComponent.BomberInfo bomberInfo;

        /// <summary>
        /// Squared bounds let the checks skip a square root. For example, a range of 20 to 40 gives
        /// 400 and 1600.
        /// </summary>
        private float MinPathDistanceSq;
        private float MaxPathDistanceSq;
        
        public int NumberOfBombs { get; set; } = 5;
        public float MinPathDistance { get; set; } = 20.0f;
        public float MaxPathDistance { get; set; } = 40.0f;
        /// <summary>
        /// The Y coordinate given to both path endpoints on the executing side.
        /// </summary>
        public float BomberHeight { get; set; } = 60.0f;

        private MinimapSourceComponent minimapSource;
        private bool mapDisplayed = false;

        protected override void OnCreate()
        {
            base.OnCreate();

            bomberInfo = new BomberComponent.BomberInfo();
        }

        protected override void InitializeCard(Card card)
        {
            base.InitializeCard(card);

            // Card parameters replace the property defaults. Invariant culture makes "20.5" parse
            // the same in every locale, and text that isn't a number makes float.Parse throw.
            MinPathDistance = float.Parse(GetCardParameterValue(card, "MinPathDistance"), CultureInfo.InvariantCulture);
            MaxPathDistance = float.Parse(GetCardParameterValue(card, "MaxPathDistance"), CultureInfo.InvariantCulture);

            bomberInfo.MinDistanceBetweenBombs = float.Parse(GetCardParameterValue(card, "MinDistanceBetweenBombs"), CultureInfo.InvariantCulture);
            bomberInfo.MaxDistanceBetweenBombs = float.Parse(GetCardParameterValue(card,"MaxDistanceBetweenBombs"), CultureInfo.InvariantCulture);
            // Squared after parsing, so they match the card's values and not the defaults.
            MinPathDistanceSq = MinPathDistance * MinPathDistance;
            MaxPathDistanceSq = MaxPathDistance * MaxPathDistance;
        }

        public override bool IsEffectPersistentAcrossCharacters()
        {
            return true;
        }

        public override void OnStart()
        {
            base.OnStart();
            mapDisplayed = false;
            // Cached for converting between map and world space while picking and validating a
            // path.
            minimapSource = World.LevelComponents.GetChildByName("MinimapSource", false).GetComponent<MinimapSourceComponent>();
        }

        protected override bool HasPreExecutionPhase()
        {
            return true;
        }

        protected override void StartPreExecutionClient()
        {
	        base.StartPreExecutionClient();

            // Only the owning client picks a path.
            if (IsOwner)
            {
                RequestBomberPath();
            }
        }

        private void RequestBomberPath()
        {
            // The character stays idle while the map is open. Reset calls UnIdleCharacter later.
            IdleCharacter();

            // The overrides are registered before the request event, so they are in place when the
            // UI opens. Reset removes them.
            World.GetUI()?.OverrideNativeFunction("SetBomberRaidCoordinate",
            new Action<bool, float, float, float, float>(SetBomberRaidCoordinate));
            World.GetUI()?.OverrideNativeFunction("IsBomberRaidCoordinateValid",
            new Func<float, float, float, float, bool>(IsBomberRaidCoordinateValid));
            // The length bounds are converted to map units so the UI works in its own scale.
            World.GetUI()?.DispatchEvent("REQUEST_BOMBER_RAID", new DispatchEventArgs2<float, float>(minimapSource.TransformWorldDistanceToMapDistance(MinPathDistance), minimapSource.TransformWorldDistanceToMapDistance(MaxPathDistance)));
            // Tells Reset to send the close event.
            mapDisplayed = true;

            Announcer.PlaySoundForTeam(TeamGame.TeamHelper.GetPlayerTeam(PlayerOwner), Announcer.OpeningBomberMap_TeamA, Announcer.OpeningBomberMap_TeamB);
        }

        private bool IsBomberRaidCoordinateValid(float startX, float startY, float endX, float endY)
        {
            Vector3 vector1 = minimapSource.TransformMapCoordinateToWorldCoordinate(new Vector2(startX, startY));
            Vector3 vector2 = minimapSource.TransformMapCoordinateToWorldCoordinate(new Vector2(endX, endY));

            // Inclusive check on squared horizontal distance. With bounds 20 to 40, points 30
            // apart give 900, which is valid. Points 45 apart give 2025, which is above 1600 and
            // rejected.
            float distanceSq = vector1.Distance2DSq(vector2);
            if(distanceSq < MinPathDistanceSq || distanceSq > MaxPathDistanceSq)
            {
                return false;
            }

            return true;
        }

        private void SetBomberRaidCoordinate(bool accept, float startX, float startY, float endX, float endY)
        {
            if (accept)
            {
                bomberInfo.BombingStartPoint = minimapSource.TransformMapCoordinateToWorldCoordinate(new Vector2(startX, startY));
                bomberInfo.BombingEndPoint = minimapSource.TransformMapCoordinateToWorldCoordinate(new Vector2(endX, endY));

                // Only X and Z are sent, because the receiver rebuilds Y from BomberHeight. The UI
                // callback does not wait, and the level token cancels the request.
                MoreAsync.FireAndForgetTask(SetBomberPathAsync(bomberInfo.BombingStartPoint.X, bomberInfo.BombingStartPoint.Z, bomberInfo.BombingEndPoint.X, bomberInfo.BombingEndPoint.Z, this.World.LevelCancellationToken));
            }
            else
            {
                // Declining closes the map, then cancels the pre-execution phase remotely.
                Reset();
                MoreAsync.FireAndForgetTask(this.CancelPreExecutionRemote(this.World.LevelCancellationToken));
            }
        }

        [Remote(RemoteAttribute.Permission.ServerOrOwner, RemoteAttribute.Permission.ServerOrOwner, true)]
        private async Task<CardActivationResult> RequestBomberRemote(float startX, float startZ, float endX, float endZ, CancellationToken ct)
        {
            var context = this.RemoteRequest(nameof(RequestBomberRemote));
            // When ShouldInvoke is set, the call is forwarded and its boxed result is cast back.
            // Otherwise this instance runs the checks below itself.
            if (context.ShouldInvoke)
            {
                return (CardActivationResult)await (Task<object>)context.InvokeAsync(startX, startZ, endX, endZ, ct);
            }
            // A request outside pre-execution, such as a repeat after execution began, returns
            // Unavailable without cancelling.
            if (State != CardExecutionState.PreExecuting)
            {
                return CardActivationResult.Unavailable;
            }
            CardActivationResult cardActivationResult = CanBeExecuted();
            if (cardActivationResult != CardActivationResult.Success)
            {
                // Cancels the execution and returns the reason, so the caller can show it.
                CancelExecution();
                return cardActivationResult;
            }

            // The distance check is repeated on the received values, with Y forced to
            // BomberHeight.
            Vector3 bombingStartPoint = new Vector3(startX, this.BomberHeight, startZ);
            Vector3 bombingEndPoint = new Vector3(endX, this.BomberHeight, endZ);

            float distanceSq = bombingStartPoint.Distance2DSq(bombingEndPoint);
            if (!(distanceSq >= MinPathDistanceSq && distanceSq <= MaxPathDistanceSq))
            {
                CancelExecution();
                return CardActivationResult.Unavailable;
            }

            // Stored before debiting, because StartExecutionServer spawns along these points.
            this.bomberInfo.BombingStartPoint = bombingStartPoint;
            this.bomberInfo.BombingEndPoint = bombingEndPoint;

            DebitAndSetStateExecuting();
            return CardActivationResult.Success;
        }

        private async Task SetBomberPathAsync(float startX, float startZ, float endX, float endZ,
            CancellationToken ct)
        {
            try
            {
                CardComponent.CardActivationResult result = await RequestBomberRemote(startX, startZ, endX, endZ, ct);
                switch (result)
                {
                    case CardComponent.CardActivationResult.Success:
                        break;

                    default:
                        // Any non-success result is shown through the display manager, if one
                        // exists.
                        this.cardManager.CardDisplayManager?.DisplayCardActivationFailureMessage(result);
                        break;
                }
            }
            finally
            {
                // Runs after success, failure, cancellation or an exception, so the map always
                // closes and the character is released.
                this.Reset();
            }
        }

        protected override void StartExecutionServer()
        {
            base.StartExecutionServer();

            bomberInfo.Owner = PlayerOwner;
            // Spawned at the start point facing the end point. The direction is non-zero whenever
            // MinPathDistance is above zero, because the path length was checked.
            GameObject bomberObject = World.Root.AddGameObject(TObject.FromFile(BomberTemplate), null, bomberInfo.BombingStartPoint, 
                Quaternion.LookRotation((bomberInfo.BombingEndPoint - bomberInfo.BombingStartPoint).GetNormalized(), Vector3.Up));

            BombExplosionComponent.BombExplosionInfo explosionInfo = new BombExplosionComponent.BombExplosionInfo();
            // The explosion values are read from the card on each execution.
            explosionInfo.MinDamage = float.Parse(GetCardParameterValue(card, "MinDamage"), CultureInfo.InvariantCulture);
            explosionInfo.MaxDamage = float.Parse(GetCardParameterValue(card, "MaxDamage"), CultureInfo.InvariantCulture);
            explosionInfo.Radius = float.Parse(GetCardParameterValue(card, "ExplosionRadius"), CultureInfo.InvariantCulture);

            var bomber = bomberObject.GetComponent<BomberComponent>();
            bomber.Initialize(
                bomberInfo, 
                explosionInfo,
                Angle.FromDegrees(float.Parse(GetCardParameterValue(card, "MaxInitialRotationAngle"), CultureInfo.InvariantCulture)),
                float.Parse(GetCardParameterValue(card, "RotationSpeed"), CultureInfo.InvariantCulture)
                );
            // The cooldown starts when the bomber leaves the zone, not when it spawns.
            bomber.BomberLeftZoneEvent += OnBomberLeftZone;

            bomberObject.GetComponent<SquadMemberComponent>().SquadName = PlayerOwner.SquadMember.SquadName;
        }

        private void OnBomberLeftZone(BomberComponent bomber)
        {
            // Unsubscribes so that this bomber triggers the handler only once.
            bomber.BomberLeftZoneEvent -= OnBomberLeftZone;

            State = CardExecutionState.CoolingDown;
        }

        protected override void StopExecutionClient()
        {
            base.StopExecutionClient();
            // Also cleans up the owner's UI when execution stops on the client.
            Reset();
        }

        private void Reset()
        {
            if (IsOwner)
            {
                UnIdleCharacter();

                // The flag keeps the close event to one per opened map. Removing the overrides
                // again when they are already gone is harmless here.
                if (mapDisplayed)
                {
                    World.GetUI()?.DispatchEvent("CLOSE_BOMBER_RAID_REQUEST", null);
                    mapDisplayed = false;
                }
                World.GetUI()?.RemoveNativeFunctionOverride("SetBomberRaidCoordinate");
                World.GetUI()?.RemoveNativeFunctionOverride("IsBomberRaidCoordinateValid");
            }
        }
    }
}
