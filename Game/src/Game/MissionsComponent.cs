/*
 * Starts operation matches requested from the UI. OnStart binds the UI's StartMatch and StartPVE
 * native functions to handlers, and OnDestroy removes them. StartMatch shows a loading screen on
 * clients, then either launches the operation's own match or loads the map named by a match id;
 * StartPVE launches with a difficulty. Both requests are remote methods that forward themselves
 * through RemoteCall. The launch records mode, operation and difficulty in the persistent gameplay
 * component, and only the server then loads the level.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.MathD;
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading;

namespace Game
{
    [KeepInHeadlessMode(true), Component("Game Specific/MetaGame/Missions", false)]
    public class MissionsComponent : TableComponent
    {
        /// <summary>
        /// Default value for IntermissionTimeSec.
        /// </summary>
        const int IntermissionDuration = 32;

        protected UIComponent UI { get; private set; }

        [Choice("Table_Values")]
        public String OperationsTableName { get; set; }

        public LivePVPEvent DefaultPVP { get; set; }

        public int IntermissionTimeSec { get; set; } = IntermissionDuration;

        /// <summary>
        /// The server uses its own UTC clock. Clients use the profile's server time and fall back
        /// to local UTC when there is no profile.
        /// </summary>
        private DateTime ServerNowTime
        {
            get
            {
                if (World.IsServer())
                    return DateTime.UtcNow;
                PlayerProfileComponent profile = World.GetProfileComponent();
                return (profile != null) ? profile.GetServerTime() : DateTime.UtcNow;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            this.UI = this.World.GetUI();
            // Needs DefaultPVP to be assigned before start, because it is dereferenced here
            // without a check.
            DefaultPVP.EndDate = DateTime.MaxValue;
            if (UI != null)
            {
                UI.OverrideNativeFunction("StartMatch", (Action<string, string>)this.NativeStartMatch, true, false);
                UI.OverrideNativeFunction("StartPVE", (Action<string, int>)this.NativeStartPVE, true, false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.UI != null)
            {
                this.UI.RemoveNativeFunctionOverride("StartMatch");
                this.UI.RemoveNativeFunctionOverride("StartPVE");
            }
        }
       
        private void NativeStartPVE(String operationId, int difficultyId)
        {
            LoadMatchSceneRequest(operationId, difficultyId);
        }

        private void NativeStartMatch(String operationId, String matchId)
        {
            DisplayLoading(operationId);
            // A null or empty match id launches the operation's own match; any other id loads a
            // map chosen from that id.
            if (matchId == null || string.IsNullOrEmpty(matchId))
            {
                LoadMatchSceneRequest(operationId);
            }
            else
            {
                LoadSpecificMatchRequest(operationId, matchId);
            }
        }

        private void DisplayLoading(String operationId)
        {
            // Runs only on clients. The gameMode argument is added only when the profile knows the
            // operation; otherwise the event is still sent with an empty argument set.
            if (World.Synchronization.IsClient)
            {
                PlayerProfileComponent profile = World.GetProfileComponent();
                OperationEvent operation = profile.GetOperation(operationId)?.OperationEvent;
                Dictionary<string, object> arguments = new Dictionary<string, object>();
                if (operation != null)
                {
                    arguments.Add("gameMode", operation.GameMode.ToInt());
                }
                UI?.DispatchEvent("DISPLAY_LOADING", arguments);
            }
        }

        [Remote((RemoteAttribute.Permission)3, (RemoteAttribute.Permission)3, true)]
        public void LoadMatchSceneRequest(String operationId, int PVEDifficultyId = 0, RemoteSource source = null)
        {
            // After forwarding, this method still continues and launches locally, using the
            // profile resolved for the calling source.
            if(RemoteCall(true).ShouldInvoke) RemoteCall(true).Invoke(operationId, PVEDifficultyId);
            PlayerProfileComponent profile = this.World.GetProfileComponent(source);
            LaunchOperationMatch(operationId, profile, PVEDifficultyId);
        }
       
        [Remote((RemoteAttribute.Permission)3, (RemoteAttribute.Permission)3, true)]
        public void LoadSpecificMatchRequest(string operationId, String matchId)
        {
            // When the call is forwarded, nothing is loaded locally. Otherwise the map is looked
            // up by the text before the first underscore, so "desert_02" looks up "desert", while
            // an id without an underscore is used whole.
            if(RemoteCall(true).ShouldInvoke) RemoteCall(true).Invoke(operationId, matchId);
            else
            {
                MapsComponent mg = World.GetMetaGame().GetComponent<MapsComponent>();
                if(mg != null)
                {
                    Map map = null;
                    var args = matchId.Split('_');
                    if(args.Length > 1)
                    {
                        map = mg.GetMap(args[0]);
                    }
                    else
                    {
                        map = mg.GetMap(matchId);
                    }
                    if(map != null)
                        World.LoadLevelFromFile(map.MapPath, new CancellationToken(false));
                }
            }
        }

        private void LaunchOperationMatch(string operationId, PlayerProfileComponent profile, int PVEDifficultyId = 0)
        {
            OperationEvent operationEvent = profile.GetOperation(operationId)?.OperationEvent;
            // Stops when the profile lacks the operation, when the operation is not in progress,
            // or when its mode is AsyncPVP.
            if (operationEvent == null || !operationEvent.IsInProgress(World) || operationEvent.GameMode == GameMode.AsyncPVP) return;

            var persistentGameplay = World.SceneComponents.GetComponent<PersistentGamePlayComponent>();
            if (persistentGameplay != null)
            {
                // Match type is stored only for PVE, so other modes leave the previously stored
                // match type in place.
                if (operationEvent.GameMode == GameMode.PVE)
                {
                    persistentGameplay.SetPersistentMatchType(operationEvent.MatchType);
                }
                persistentGameplay.SetPersistentGameMode(operationEvent.GameMode);
                persistentGameplay.SetPersistentOperationId(operationId);
                persistentGameplay.SetPersistentDifficultyId(PVEDifficultyId);
            }

            // Only the server loads the level, with the path chosen by the operation's game mode.
            if (World.IsServer())
            {
                String levelPath = "";
                switch (operationEvent.GameMode)
                {
                    case GameMode.AsyncPVP:
                        levelPath = "Levels/Gym/Gym_FakeASYNC_Win.level";
                        break;
                    case GameMode.PVE:
                        levelPath = operationEvent.LevelPath;
                        break;
                }

                World.LoadLevelFromFile(levelPath, new CancellationToken(false));
            }
        }

        #region Operations
        /// <summary>
        /// Where is deferred, so the in-progress check runs again each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<OperationData> GetOperations(PlayerProfileComponent profile)
        {
            return profile.Operations.Where(x => x.OperationEvent.IsInProgress(World));
        }

        #endregion Operations
    }
}
