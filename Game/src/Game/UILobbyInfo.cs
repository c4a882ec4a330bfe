/*
 * Builds dictionary snapshots of a matchmaking lobby for the UI. UILobbyInfo reads team membership
 * from the multiplayer component, in the order of TeamHelper.TeamNames. It wraps each player in a
 * UILobbyUserInfo whose GetObject gives that player's row. UILobbyInfo.GetObject then splits the
 * rows into two lists by squad, puts the local user's group first, and adds counts, readiness and
 * elapsed lobby time. UILobbyUserInfo looks up the clan component on the first ClanName or
 * ClanIcon read and keeps it for later reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    public class UILobbyUserInfo
    {
        private PlayerComponent player;

        private World world;

        /// <summary>
        /// Stays null until a lookup finds a clan component, so a player without one is looked up
        /// again on every read.
        /// </summary>
        private ClanComponent clan;

        public UILobbyUserInfo() { }

        /// <summary>
        /// isPlayer marks the wrapper as the local player; UILobbyInfo.Teams passes true when the
        /// player is MultiplayerComponent.MyPlayer.
        /// </summary>
        public UILobbyUserInfo(PlayerComponent player, World world, bool isPlayer)
        {
            this.player = player;

            this.world = world;

            IsPlayer = isPlayer;
        }

        public string Credential => player?.FedId.ToString();
        /// <summary>
        /// The font-encoded name is used when localization is present; the raw name is used when
        /// the world, the localization or the encode result is null.
        /// </summary>
        public string Name => world?.Localization?.ApplyFontAsLengthEncode(player?.Profile?.PlayerName) ?? player?.Profile?.PlayerName;
        public Dictionary<string, object> Avatar => player?.Profile?.GetSignatureObject();
        public int Level => player?.Profile?.PlayerLevel ?? 0;
        public int Trophies => player?.Profile?.Trophies ?? 0;
        public string ClanName
        {
            get
            {
                if (clan != null)
                {
                    return clan.Clan?.Name;
                }

                // `== true` also covers a null player, since the lifted comparison is then false.
                if (player?.FedId.IsValid == true)
                {
                    clan = world.Clan?.GetUserComponent<ClanComponent>(player.FedId);
                    return clan?.Clan?.Name;
                }

                return null;
            }
        }

        public string ClanIcon
        {
            get
            {
                if (clan != null)
                    return clan.Clan?.AvatarUrl;

                if (player?.FedId.IsValid == true)
                {
                    clan = world.Clan?.GetUserComponent<ClanComponent>(player.FedId);
                    return clan?.Clan?.AvatarUrl;
                }
                return null;
            }
        }        
        public bool IsPlayer { get; set; }

        public string Squad => player?.Squad;

        /// <summary>
        /// "name" carries the encoded display name, while "plainName" carries the raw profile name.
        /// </summary>
        public object GetObject()
        {
            return new Dictionary<string, object>()
            {
                { "id", player?.Profile?.FedId.FormattedCredential},
                { "name", Name },
                { "plainName", player?.Profile?.PlayerName },
                { "level", Level },
                { "killSignature", Avatar },
                { "score", Trophies },
                { "clan", ClanName },
                { "clanIcon", ClanIcon },
                { "league", player?.Profile?.GetComponent<LeagueComponent>()?.GetSmallLeagueObject(-1)},
                { "squad", Squad }
            };
        }
    }

    public class UILobbyInfo
    {
        private MultiplayerComponent multiplayer;

        private GameMatchmakingComponent matchmaking;

        private World world;

        public UILobbyInfo()
        {

        }

        public UILobbyInfo(MultiplayerComponent multiplayer, GameMatchmakingComponent matchmaking, World world)
        {
            this.multiplayer = multiplayer;
            this.matchmaking = matchmaking;
            this.world = world;
        }

        public int Capacity => matchmaking?.MaxPlayers ?? 0;
        public int Count => multiplayer?.ConnectedPlayers?.Count() ?? 0;
        /// <summary>
        /// Without a matchmaking component this is 0, so IsReady is true even with zero connected
        /// players.
        /// </summary>
        public int MinPlayers => matchmaking?.MinPlayers ?? 0;
        /// <summary>
        /// Ready once the connected count reaches MinPlayers.
        /// </summary>
        public bool IsReady => Count >= MinPlayers;
        /// <summary>
        /// A null team becomes an empty list, so every name in TeamNames still yields one inner
        /// list.
        /// </summary>
        public List<List<UILobbyUserInfo>> Teams => TeamMembers.Select(l => (l ?? new List<PlayerComponent>()).Select(x => new UILobbyUserInfo(x, world, x == multiplayer?.MyPlayer)).ToList()).ToList();
        public List<List<PlayerComponent>> TeamMembers => Game.TeamGame.TeamHelper.TeamNames.Select(x => GetTeamMembers(x)).ToList();

        private List<PlayerComponent> GetTeamMembers(string teamName)
        {
            // Returns null when there is no multiplayer component or the team is unknown; Teams
            // replaces that with an empty list.
            return multiplayer?.GetTeam(teamName)?.ToList();
        }

        public int ExpectedLobbyTime => matchmaking.ExpectedLobbyTime;

        /// <summary>
        /// DateTime.MaxValue marks that there is no local player or no entry time; GetObject checks
        /// for it.
        /// </summary>
        public DateTime InLobbySince => (multiplayer?.MyPlayer?.InLobbySince == null) ? DateTime.MaxValue : multiplayer.MyPlayer.InLobbySince;

        /// <summary>
        /// For example, a level path "Levels/Harbor.map" gives "menu.Harbor".
        /// </summary>
        public string MapName => $"menu.{Path.GetFileNameWithoutExtension(world.CurrentLevelPath)}";

        /// <summary>
        /// Null when there is no gameplay or no parameters entry for the current match type, so the
        /// objective fields become null.
        /// </summary>
        private GameplayComponent.MatchTypeParameters matchTypeParameters
        {
            get
            {
                var gameplay = world.GetGameplay();
                if (gameplay != null && gameplay.GameControlParams.ContainsKey(gameplay.CurrentMatchType))
                {
                    return gameplay.GameControlParams[gameplay.CurrentMatchType];
                }
                return null;
            }
        }

        public object GetObject()
        {
            var gameplay = world.GetGameplay();
            var mapsComp = world.GetMetaGame().GetComponent<MapsComponent>();

            var obj = new Dictionary<string, object>();
            if (gameplay != null)
            {
                // Converts by member name, so the stored int is the value of the same-named member
                // of GameMode or MatchType; Enum.Parse throws when no such member exists.
                obj["gameMode"] = (int)Enum.Parse(typeof(GameMode), gameplay.GameMode.ToString());
                obj["matchType"] = (int)Enum.Parse(typeof(MatchType), gameplay.CurrentMatchType.ToString());
            }

            var map = new Dictionary<string, string>();
            map["name"] = MapName;
            map["image"] = mapsComp?.GetMapByPath(world.CurrentLevelPath)?.LoadingImage;
            obj["map"] = map;

            var objective = new Dictionary<string, string>();
            objective["name"] = matchTypeParameters?.Title;
            objective["description"] = matchTypeParameters?.Description;
            obj["objective"] = objective;

            List<object> team1 = new List<object>();
            List<object> team2 = new List<object>();

            string myTeam = null;
            string allyTeam = null;

            foreach (var team in Teams)
            {
                foreach (var user in team)
                {
                    var squad = user.Squad;
                    // myTeam is the squad of the first user seen in any team, and it decides which
                    // rows go into team1.
                    if (myTeam == null)
                        myTeam = squad;

                    var myFedId = world.Authentication?.FedId;
                    // The local user is found by comparing the Credential string with the
                    // authenticated FedId cast to a string.
                    if (user.Credential == (myFedId.HasValue ? (string)myFedId.Value : null))
                    {
                        allyTeam = squad;
                    }

                    var userObj = user.GetObject();

                    if (squad == myTeam)
                    {
                        team1.Add(userObj);
                    }
                    else
                    {
                        // Every squad other than myTeam is grouped together into team2.
                        team2.Add(userObj);
                    }
                }
            }

            List<List<object>> players = null;

            // This puts the local user's group first. If the local user is not found, allyTeam
            // stays null and the order flips unless myTeam is also null.
            if (myTeam == allyTeam)
            {
                players = new List<List<object>>(){team1, team2};
            }
            else
            {
                players = new List<List<object>>(){team2, team1};
            }

            obj["players"] = players;

            obj["playersCount"] = Count;
            obj["minPlayers"] = MinPlayers;
            obj["maxPlayers"] = Capacity;
            obj["isReady"] = IsReady;
            obj["expectedLobbyTime"] = ExpectedLobbyTime;
            // Whole seconds since entering the lobby, truncated (90.7 s gives 90). It is 0 when
            // the MaxValue marker is set.
            obj["lobbyTime"] = (InLobbySince != DateTime.MaxValue) ? (int)(DateTime.UtcNow - InLobbySince).TotalSeconds : TimeSpan.Zero.Seconds;

            return obj;
        }

    }
}
