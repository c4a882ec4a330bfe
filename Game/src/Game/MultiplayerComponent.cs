using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The match's players as this peer sees them: which one is its own (MyPlayer, given by the
	/// connection) and its character.
	/// </summary>
	[Component("Game Specific/Multiplayer/Multiplayer")]
	public partial class MultiplayerComponent : Component
	{
		public PlayerComponent MyPlayer { get; set; }

		public GameObject MyCharacter => MyPlayer?.CurrentCharacter?.GameObject;

		/// <summary>
		/// A match hosted by this very peer, with no other peer.
		/// </summary>
		public bool IsOffline => World.IsServer() && World.IsClient;

		public IEnumerable<PlayerComponent> ConnectedPlayers => World.EnumerateActiveComponents<PlayerComponent>().ToList();
	}
}
