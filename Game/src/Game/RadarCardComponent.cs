/*
 * Defines the radar card and the arguments of its swipe event. When client-side execution starts
 * and stops, the card raises RadarSwipeEvent with a start or stop flag, its scan speed and
 * interval, and the owning player's team, and listeners run the sweep. On execution start it also
 * plays the activation sound when IsOwner is true, plus an announcer line for the local character.
 * Its effect is reported as persisting across characters.
 */
using System;
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Templates;
using Ixtarex.Util;
using Ixtarex.OnlinePlatform;
using Ixtarex.OnlinePlatform.Network;
using Newtonsoft.Json.Linq;
using Ixtarex.OnlinePlatform.Analytics;
using Ixtarex.OnlinePlatform.Client;
using Game.TeamGame;
using Ixtarex.Aspects;

namespace Game
{
    public class RadarSwipeEventArgs : EventArgs
    {
        /// <summary>
        /// True when raised from StartExecutionClient and false when raised from
        /// StopExecutionClient. The other values are the card's settings at that moment.
        /// </summary>
        public readonly bool StartSwipe;
        public readonly float ScanSpeedMeterPerSec;
        public readonly Time ScanInterval;
        /// <summary>
        /// Filled with the card owner's team from TeamHelper.GetPlayerTeam.
        /// </summary>
        public readonly Team TargetTeam;

        public RadarSwipeEventArgs(bool startSwipe, float scanSpeedMeterPerSec, Time scanInterval, Team targetTeam)
        {
            StartSwipe = startSwipe;
            ScanSpeedMeterPerSec = scanSpeedMeterPerSec;
            ScanInterval = scanInterval;
            TargetTeam = targetTeam;
        }
    }

    [Component("Game Specific/Cards/Radar card", false)]
    public class RadarCardComponent : CardComponent, IFastAccess
    {
        public event EventHandler<RadarSwipeEventArgs> RadarSwipeEvent;


        public override bool IsEffectPersistentAcrossCharacters()
        {
            return true;
        }

        /// <summary>
        /// By default the sweep moves at 100 metres per second and repeats every 2 seconds. Both
        /// values are copied into each RadarSwipeEventArgs.
        /// </summary>
        public float ScanSpeedMeterPerSec { get; set; } = 100.0f;
        public Time ScanInterval { get; set; } = Time.FromSeconds(2.0f);

        [Sound]
        public string ActivateSound { get; set; }

        protected override void StartExecutionClient()
        {
            // Nothing is raised when no handler is subscribed.
            RadarSwipeEvent?.Invoke(this, new RadarSwipeEventArgs(true, ScanSpeedMeterPerSec, ScanInterval, TeamHelper.GetPlayerTeam(PlayerOwner)));
        }

        protected override void StopExecutionClient()
        {
            RadarSwipeEvent?.Invoke(this, new RadarSwipeEventArgs(false, ScanSpeedMeterPerSec, ScanInterval, TeamHelper.GetPlayerTeam(PlayerOwner)));
        }

        /// <summary>
        /// The announcer line plays wherever a local character exists, whether or not IsOwner is
        /// true. Example: a local character on the owner's team gets the own-team radar line, and
        /// one on the other team gets the opposing-team line. In each case PlaySoundForTeam
        /// receives the listener's team and both team variants of the chosen line.
        /// </summary>
        protected override void NotifyExecutionStarted()
        {
            if (IsOwner)
            {
                World.Audio.PlaySound(GameObject, ActivateSound);
            }

            var character = LocalCharacter;
            if (character != null)
            {
                Team team = TeamHelper.GetCharacterTeam(character);

                if (team == TeamHelper.GetPlayerTeam(PlayerOwner))
                {
                    Announcer.PlaySoundForTeam(team, Announcer.ActivatingRadarOwnTeam_TeamA, Announcer.ActivatingRadarOwnTeam_TeamB);
                }
                else
                {
                    Announcer.PlaySoundForTeam(team, Announcer.RadarActivatedByOpposingTeam_TeamA, Announcer.RadarActivatedByOpposingTeam_TeamB);
                }
            }
        }

        #region FastAccess

        void IFastAccess.SetFastValue(int token, int level, object value)
        {
            if (level == 0)
            {
                switch (token)
                {
                    // Token 1 replaces the whole RadarSwipeEvent delegate, subscribers included.
                    // Tokens 2 to 4 map to the scan speed, the interval and the activation sound.
                    case 1: RadarSwipeEvent = (System.EventHandler<RadarSwipeEventArgs>)value; break;
                    case 2: ScanSpeedMeterPerSec = (float)value; break;
                    case 3: ScanInterval = (Time)value; break;
                    case 4: ActivateSound = (string)value; break;
                    default: throw new FastAccessException(token);
                }
            }
            else
            {
                base.SetFastValue(token, level - 1, value);
            }
        }

        object IFastAccess.GetFastValue(int token, int level)
        {
            if (level == 0)
            {
                switch (token)
                {
                    case 1: return RadarSwipeEvent;
                    case 2: return ScanSpeedMeterPerSec;
                    case 3: return ScanInterval;
                    case 4: return ActivateSound;
                    default: throw new FastAccessException(token);
                }
            }
            else
            {
                return base.GetFastValue(token, level - 1);
            }
        }
        #endregion
    }
}
