/*
 * Keeps one player's zone-control statistics and derives their score from them. Captures and time
 * spent in zones are counted only on the master; zone kills and defenses come from the match event
 * manager on every instance. The setters for the counters recompute the partial scores (ZoneScore,
 * ZoneKillsScore), and each of those recomputes the total Score. The per-item score values are
 * read from the ControlPointMatchComponent found in OnStart, so the counters rely on OnStart
 * having run.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.OnlinePlatform;
using Ixtarex.Util;
using Newtonsoft.Json;
using Ixtarex.Aspects;

namespace Game
{
    public class PlayerZoneControlMatchStatsComponent : PlayerMatchStatsComponent, IFastAccess
    {
        public static readonly RoutedEvent<MatchStatsNbCaptureChangedEventArgs> NbCapturedChangedEvent = new RoutedEvent<MatchStatsNbCaptureChangedEventArgs>(RoutingStrategy.Direct);

        /// <summary>
        /// Length of the sampling period; OnUpdate samples zone presence once more than half of it
        /// (0.5 seconds) has passed.
        /// </summary>
        private static readonly float totalPeriod = 1f;
        private static readonly float halfPeriod = totalPeriod / 2f;

        private int nbCaptures;
        private float totalTimeInZone;
        private int nbZoneKills;
        private ControlPointMatchComponent match;
        private float lastUpdate;
        private bool wasInZone;

        public int ZoneScore { get; private set; }
        public int ZoneKillsScore { get; private set; }

        [SyncReliable(false, -1, SyncAttribute.DirtyAttributeMode.UseSceneTime)]
        public int NbCaptures
        {
            get { return nbCaptures; }
            private set
            {
                // NotifySet reports whether the value changed, so ZoneScore is recomputed only on
                // a real change.
                if (NotifySet(ref nbCaptures, value))
                {
                    UpdateZoneScore();
                }
            }
        }

        [SyncReliable(false, -1, SyncAttribute.DirtyAttributeMode.UseSceneTime)]
        public float TotalTimeInZone
        {
            get { return totalTimeInZone; }
            private set
            {
                if (NotifySet(ref totalTimeInZone, value))
                {
                    UpdateZoneScore();
                }
            }
        }

        public int NbZoneKills
        {
            get { return nbZoneKills; }
            private set
            {
                if (value != nbZoneKills)
                {
                    nbZoneKills = value;
                    ZoneKillsScore = nbZoneKills * ScoreByZoneKill;
                    UpdateTotalScore();
                }
            }
        }

        public int nbDefense { get; private set; }


        /// <summary>
        /// These read the current match on every call, so they fail until OnStart has assigned
        /// match.
        /// </summary>
        public int ScoreByZoneKill => match.PlayerScorePerObjectiveKill;
        public int ScoreByZoneCapture => match.PlayerScorePerZoneCapture;
        private int scoreBySecondInZone => match.PlayerScorePerSecondInZone;
        private IEnumerable<CaptureZoneComponent> zones => (GameplaySceneExtentions.GetGameplay(World).CurrentMatch as ControlPointMatchComponent)?.zones ?? Enumerable.Empty<CaptureZoneComponent>();

        protected override GameMatch GameMatch { get => match; }

        public override void OnStart()
        {
            base.OnStart();

            var eventManager = (PlayerZoneControlMatchEventManager)matchEventManager;
            //Only capture by the master
            if (Authority.IsMaster(World))
            {
                eventManager.CaptureEvent += OnZoneCaptured;
            }

            eventManager.ZoneKillEvent += OnZoneKill;
            eventManager.DefenseEvent += OnDefense;

            match = GameUtil.GetMatchComponent<ControlPointMatchComponent>(World);
        }

        public override void OnStop()
        {
            base.OnStop();
            var eventManager = (PlayerZoneControlMatchEventManager)matchEventManager;
            eventManager.CaptureEvent -= OnZoneCaptured;
            eventManager.ZoneKillEvent -= OnZoneKill;
            eventManager.DefenseEvent -= OnDefense;
        }

        void OnZoneKill(object sender, ZoneKillEventArgs e)
        {
            NbZoneKills++;
        }

        /// <summary>
        /// Time in zone is truncated to whole seconds; for example, 2 captures at 50 points and
        /// 12.7 seconds at 2 points per second give 2 × 50 + 12 × 2 = 124.
        /// </summary>
        void UpdateZoneScore()
        {
            ZoneScore = NbCaptures * ScoreByZoneCapture + (int)TotalTimeInZone * scoreBySecondInZone;
            UpdateTotalScore();
        }

        protected override void UpdateTotalScore()
        {
            // Takedowns (kills plus assists) are scored at the match rate, then zone-kill, zone
            // and medal scores are added on top.
            Score = (NbKills + NbAssists) * match.PlayerScorePerTakedown + ZoneKillsScore + ZoneScore + GetMedalScore();
        }

        private void OnZoneCaptured(object sender, CaptureEventArgs args)
        {
            NbCaptures++;
            // Broadcasts the new capture count to listeners in the world.
            World.RaiseEvent(NbCapturedChangedEvent, new MatchStatsNbCaptureChangedEventArgs(this, NbCaptures));
        }

        private void OnDefense(object sender, DefenseEventArgs e)
        {
            ++nbDefense;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (Player.CurrentCharacter != null && Authority.IsMaster(World))
            {
                float curTime = World.TotalTime.Seconds;
                float timeElapsed = curTime - lastUpdate;
                
                // For example, with lastUpdate at 10.0 and curTime at 10.6, 0.6 seconds have
                // elapsed, which is more than 0.5, so a sample is taken and 0.6 is added if the
                // player was already in a zone.
                if (timeElapsed > halfPeriod)
                {
                    // A zone counts only if it is contested or being captured by the player's
                    // team, and the current character is inside it.
                    var isInZone = zones.Where(x => x.Contested || x?.CapturingTeam == Game.TeamGame.TeamHelper.GetCharacterTeam(Player?.CurrentCharacter)).Where(y => y.IsCharacterInside(Player?.CurrentCharacter, true)).Any();

                    if (isInZone)
                    {
                        // The first sample after entering a zone only sets wasInZone; time starts
                        // to accrue from the next sample on.
                        if (wasInZone)
                        {
                            TotalTimeInZone += timeElapsed;
                        }
                        else
                        {
                            wasInZone = true;
                        }
                    }
                    else
                    {
                        wasInZone = false;
                    }

                    // lastUpdate moves only when a sample is taken, so the elapsed time spans the
                    // whole gap between samples.
                    lastUpdate = curTime;
                }
            }
        }
    }
}
