/*
 * Relays radar card swipes to the minimap and announcer for the character that the first-person
 * camera follows. OnCreate subscribes to the first-person manager's character-changed event, and
 * that handler stores the followed character and fetches the minimap. Card registration hooks or
 * unhooks the swipe event of each radar card. Swipes are ignored until a character change has
 * supplied a minimap.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Game.TeamGame;
namespace Game
{
    [KeepInHeadlessMode(false), Component("Game Specific/Cards/First Person/FirstPersonRadarRelatedCardComponent", false)]
    public class FirstPersonRadarRelatedCardComponent : FirstPersonCardComponent
    {
        CharacterComponent character;

        AnnouncerComponent announcer;

        /// <summary>
        /// Resolved from the world on first use and cached; a null result is looked up again on the
        /// next access.
        /// </summary>
        AnnouncerComponent Announcer
        {
            get
            {
                if (announcer == null)
                    announcer = World.GetAnnouncer();

                return announcer;
            }
        }

        MinimapComponent minimap;

        protected override void OnCreate()
        {
            base.OnCreate();
            GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
        }

        protected override void OnCardRegistered(object sender, CardRegisteredEventArgs args)
        {
            if (args.Card is RadarCardComponent)
            {
                var radarCard = (RadarCardComponent)args.Card;
                if (args.Register)
                {
                    radarCard.RadarSwipeEvent += OnRadarSwipeEvent;
                }
                else
                {
                    radarCard.RadarSwipeEvent -= OnRadarSwipeEvent;
                }
            }
        }

        /// <summary>
        /// For the followed character's team, a swipe start plays the own-team voice line and
        /// starts the minimap sweep with the event's speed and interval, and a swipe stop ends the
        /// sweep. For the opposing team, a start only plays the warning line and a stop does
        /// nothing.
        /// </summary>
        private void OnRadarSwipeEvent(object sender, RadarSwipeEventArgs e)
        {
            if (minimap != null)
            {
                Team characterTeam = TeamHelper.GetCharacterTeam(character);

                if (e.StartSwipe)
                {
                    if (e.TargetTeam == characterTeam)
                    {
                        Announcer.PlaySoundForTeam(TeamHelper.GetCharacterTeam(character), Announcer.ActivatingRadarOwnTeam_TeamA, Announcer.ActivatingRadarOwnTeam_TeamB);
                        minimap.StartRadarSwipe(e.ScanSpeedMeterPerSec, e.ScanInterval);
                    }
                    else
                    {
                        Announcer.PlaySoundForTeam(TeamHelper.GetCharacterTeam(character), Announcer.RadarActivatedByOpposingTeam_TeamA, Announcer.RadarActivatedByOpposingTeam_TeamB);
                    }
                }
                else
                {
                    if (e.TargetTeam == characterTeam)
                    {
                        minimap.StopSwipe();
                    }
                }
            }
        }

        void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
        {
            character = e.CharacterFollowed;
            // Taken from this component's own object and refreshed on every camera change, so it
            // stays null if that object has no minimap.
            minimap = GetComponent<MinimapComponent>();
        }
    }
}
