/*
 * Plays announcer lines for the local player as zone-control zones change hands. OnStart finds the
 * active zone-control capture zones and subscribes to their captured and capturing events, and
 * OnStop unsubscribes from the same list. Each handler picks a pair of announcer strings by the
 * zone's letter and by whether the event favours the local player's team. It then passes the pair,
 * together with that team, to PlaySoundForTeam. After a captured event it also checks whether one
 * side now controls every zone and plays a dominating or dominated line.
 */
using Game.TeamGame;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Util;

namespace Game
{
    [KeepInHeadlessMode(false)]
    public class ZoneControlMatchSoundComponent : Component
    {
        private AnnouncerComponent _announcer;
        /// <summary>
        /// The announcer is fetched on first use and cached; if GetAnnouncer returns null, the
        /// lookup runs again on the next access.
        /// </summary>
        private AnnouncerComponent announcer => _announcer ?? (_announcer = World.GetAnnouncer());



        protected List<ZoneControlCaptureZoneComponent> zones;

        private MultiplayerComponent multiplayerComponent;

        public override void OnStart()
        {
            multiplayerComponent = World.LevelComponents.GetComponent<MultiplayerComponent>();

            // The list is built once here, so zones that become active later are never subscribed
            // to, and OnStop removes handlers only from these zones.
            zones = World.Root.AllActiveComponents.OfType<ZoneControlCaptureZoneComponent>().ToList();
            foreach (var zone in zones)
            {
                zone.ZoneCapturedEvent += OnZoneCapturedEvent;
                zone.ZoneCapturingEvent += OnZoneCapturingEvent;
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            foreach (var zone in zones)
            {
                zone.ZoneCapturedEvent -= OnZoneCapturedEvent;
                zone.ZoneCapturingEvent -= OnZoneCapturingEvent;
            }
        }

        private void OnZoneCapturedEvent(object sender, CaptureZoneComponent zone)
        {
            var multiZone = zone as ZoneControlCaptureZoneComponent;
            // Nothing plays when there is no local character or when the sender's zone is not a
            // zone-control zone.
            var characterComponent = multiplayerComponent.MyCharacter?.GetComponent<CharacterComponent>();
            if (characterComponent != null && multiZone != null)
            {
                var characterTeam = characterComponent.GetCharacterTeam();
                // An unassigned controller skips the captured and lost lines, but the domination
                // checks below still run.
                if (zone.ControllingTeam != Team.TeamUnassigned)
                {
                    if (zone.ControllingTeam == characterTeam)
                    {
                        // The first string comes from the announcer field ending in TeamA and the
                        // second from the one ending in TeamB; both are passed along with the
                        // local team.
                        string soundLetter = null;
                        string soundETI = null;

                        switch (multiZone.Letter)
                        {
                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.A:
                                soundLetter = announcer.ZoneACapturedTeamA;
                                soundETI = announcer.ZoneACapturedTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.B:
                                soundLetter = announcer.ZoneBCapturedTeamA;
                                soundETI = announcer.ZoneBCapturedTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.C:
                                soundLetter = announcer.ZoneCCapturedTeamA;
                                soundETI = announcer.ZoneCCapturedTeamB;
                                break;
                        }
                        announcer.PlaySoundForTeam(characterTeam,soundLetter, soundETI);
                    }
                    else
                    {
                        // Reached when any team other than the local one controls the zone, so the
                        // lost line for that letter plays.
                        string soundLetter = null;
                        string soundETI = null;

                        switch (multiZone.Letter)
                        {
                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.A:
                                soundLetter = announcer.ZoneALostTeamA;
                                soundETI = announcer.ZoneALostTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.B:
                                soundLetter = announcer.ZoneBLostTeamA;
                                soundETI = announcer.ZoneBLostTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.C:
                                soundLetter = announcer.ZoneCLostTeamA;
                                soundETI = announcer.ZoneCLostTeamB;
                                break;
                        }
                        announcer.PlaySoundForTeam(characterTeam, soundLetter, soundETI);
                    }
                }

                // Runs on every captured event: the local team dominates when the number of zones
                // it controls equals the total, for example 3 of 3 zones.
                var allZonesOwnedByMe = zones.Count(x => x.ControllingTeam == characterTeam) == zones.Count;

                if (allZonesOwnedByMe)
                {
                    announcer.PlaySoundForTeam(characterTeam, announcer.DominatingTeamA, announcer.DominatingTeamB);
                }

                // The enemy side is taken from GetEnemyTeam of the local team, and the dominated
                // line plays when that side holds every zone.
                var allZonesOwnedByEnemy = zones.Count(x => x.ControllingTeam == characterTeam.GetEnemyTeam()) == zones.Count;
                if (allZonesOwnedByEnemy)
                {
                    announcer.PlaySoundForTeam(characterTeam, announcer.DominatedTeamA, announcer.DominatedTeamB);
                }
            }
        }

        /// <summary>
        /// Follows the captured handler but uses CapturingTeam. The local team capturing gets the
        /// capturing line and any other team gets the losing line, and no domination check is made.
        /// </summary>
        protected virtual void OnZoneCapturingEvent(object sender, CaptureZoneComponent z)
        {
            var multiZone = z as ZoneControlCaptureZoneComponent;
            var characterComponent = multiplayerComponent.MyCharacter?.GetComponent<CharacterComponent>();
            if (characterComponent != null && multiZone != null)
            {
                var characterTeam = characterComponent.GetCharacterTeam();
                // An unassigned CapturingTeam plays nothing; UpdateCapture sets this value after a
                // capture completes or when the zone empties.
                if (multiZone.CapturingTeam != Team.TeamUnassigned)
                {
                    if (multiZone.CapturingTeam == characterTeam)
                    {
                        string soundLetter = null;
                        string soundETI = null;
                        switch (multiZone.Letter)
                        {
                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.A:
                                soundLetter = announcer.ZoneACapturingTeamA;
                                soundETI = announcer.ZoneACapturingTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.B:
                                soundLetter = announcer.ZoneBCapturingTeamA;
                                soundETI = announcer.ZoneBCapturingTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.C:
                                soundLetter = announcer.ZoneCCapturingTeamA;
                                soundETI = announcer.ZoneCCapturingTeamB;
                                break;
                        }
                        announcer.PlaySoundForTeam(characterTeam, soundLetter, soundETI);
                    }
                    else
                    {
                        // Reached when a team other than the local one is capturing, so the losing
                        // line for that letter plays.
                        string soundLetter = null;
                        string soundETI = null;
                        switch (multiZone.Letter)
                        {
                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.A:
                                soundLetter = announcer.ZoneALosingTeamA;
                                soundETI = announcer.ZoneALosingTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.B:
                                soundLetter = announcer.ZoneBLosingTeamA;
                                soundETI = announcer.ZoneBLosingTeamB;
                                break;

                            case ZoneControlCaptureZoneComponent.ZoneControlLetter.C:
                                soundLetter = announcer.ZoneCLosingTeamA;
                                soundETI = announcer.ZoneCLosingTeamB;
                                break;
                        }
                        announcer.PlaySoundForTeam(characterTeam, soundLetter, soundETI);
                    }
                }
            }
        }
    }
}
