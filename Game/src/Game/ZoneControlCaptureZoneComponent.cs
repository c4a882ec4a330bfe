/*
 * Defines a capture zone named by a letter from A to C that a single team takes by standing inside
 * it long enough. Each UpdateCapture call counts team A and team B characters inside the zone.
 * When only one team is present, that team builds up CapturedTime, faster with more players, until
 * the time reaches TimeToCapture and the team becomes ControllingTeam. When both teams are present
 * the zone is only marked contested, and when it is empty the progress is reset.
 */
using Game.TeamGame;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Util;
using System.ComponentModel;
using System.Linq;

namespace Game
{
    [Scriptable]
    [Component("Game Specific/Multiplayer/ZoneControl/ZoneControlCaptureZone", false)]
    public class ZoneControlCaptureZoneComponent : CaptureZoneComponent
    {
        #region Properties
        [Category("Settings")]
        public override string ZoneText => (Letter).ToString();

        public override int ZoneId => Letter.ToInt();

        public ZoneControlLetter Letter { get; set; }

        private static string[] ZoneControlnames = { "Alpha", "Bravo", "Charlie" };

        public override string ControlZoneName
        {
            get
            {
                return ZoneControlnames[Letter.ToInt()];
            }
        }

        [Category("Settings")]
        public float Radius
        {
            get { return radius; }
            // The setter keeps radiusSquare in step, so IsInsideZone can compare squared distances
            // without a square root; the field defaults, 5 and 25, agree with each other.
            set
            {
                radius = value;
                radiusSquare = radius * radius;

            }
        }

        /// <summary>
        /// Writing this field directly changes the inside test without changing Radius.
        /// </summary>
        protected float radiusSquare = 25;

        private float radius = 5;

        public enum ZoneControlLetter { A, B, C }
        #endregion
        #region IsInsideZone
        /// <summary>
        /// Inside means from 0.5 below to 2 above the zone origin in height, and strictly within
        /// the radius across the ground; at radius 5, a point 5 units away is outside.
        /// </summary>
        public override bool IsInsideZone(Vector3 position)
        {
            var heightDif = position.Y - GameObject.WorldPosition.Y;
            return heightDif < 2 && heightDif > -0.5f && position.Distance2DSq(GameObject.WorldPosition) < radiusSquare;
        }
        #endregion

        #region UpdateCapture
        protected override void UpdateCapture()
        {

            // Cleared on every update and set again only when both teams are inside.
            Contested = false;
            var charactersInside = GetCharactersInside();
            TeamAInsideCount = charactersInside.Count(x => TeamHelper.GetCharacterTeam(x) == Team.TeamA);
            TeamBInsideCount = charactersInside.Count(x => TeamHelper.GetCharacterTeam(x) == Team.TeamB);
            if (TeamAInsideCount > 0 || TeamBInsideCount > 0)
            {
                if (TeamAInsideCount == 0 || TeamBInsideCount == 0)
                {
                    // One count is zero here, so the larger count belongs to the only team
                    // present; for example, A=3 and B=0 gives 3 and TeamA, while A=0 and B=2 fails
                    // the comparison and gives 2 and TeamB.
                    var completelyCapturedByPlayersCount = TeamAInsideCount > TeamBInsideCount ? TeamAInsideCount : TeamBInsideCount;
                    var completelyCapturedByPlayers = TeamAInsideCount > TeamBInsideCount ? Team.TeamA : Team.TeamB;
                    // A team that already controls the zone gains nothing, and returning here
                    // leaves CapturedTime and CapturingTeam unchanged.
                    if (completelyCapturedByPlayers == ControllingTeam)
                        return; ;
                    if (completelyCapturedByPlayers == CapturingTeam)
                    {
                        CapturedTimeOwner = CapturingTeam;
                        // Each extra player adds a share of a frame; with 3 players and
                        // CaptureSpeedIncreasePerPlayer at 0.5, one step adds DeltaTime × (1 + 2 ×
                        // 0.5) = 2 × DeltaTime.
                        CapturedTime += World.DeltaTime + World.DeltaTime * (completelyCapturedByPlayersCount - 1) * CaptureSpeedIncreasePerPlayer;
                    }
                    else
                    {
                        // A different team standing alone restarts the progress from zero, and on
                        // this first update it only becomes CapturingTeam below, so time starts
                        // building on the next update.
                        CapturedTime = Time.Zero;
                        CapturedTimeOwner = Team.TeamUnassigned;
                    }
                    if (CapturedTime >= TimeToCapture)
                    {
                        ControllingTeam = completelyCapturedByPlayers;
                        CapturingTeam = Team.TeamUnassigned;
                        CapturedTimeOwner = Team.TeamUnassigned;
                    }
                    else
                    {
                        CapturingTeam = completelyCapturedByPlayers;
                    }
                }
                else
                {
                    // With both teams inside, CapturedTime and CapturingTeam are kept as they are,
                    // not reset.
                    Contested = true;
                }
            }
            else
            {
                // An empty zone loses its progress and its capturing team, but ControllingTeam
                // keeps its value.
                CapturedTime = Time.Zero;
                CapturingTeam = Team.TeamUnassigned;
            }
        }
        #endregion
    }
}
