using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// One player of the match (the local one, another peer, or an AI's default player): its
	/// squad, its cards and the character it currently plays.
	/// </summary>
	[Component("Game Specific/Player/Player")]
	public partial class PlayerComponent : Component
	{
		private CharacterComponent currentCharacter;

		public event EventHandler<CharacterComponent> CharacterRegisteredEvent;
		public event EventHandler<CharacterComponent> CharacterUnregisteredEvent;
		public event EventHandler<PlayerComponent> PlayerConnectionSetEvent;
		public event Action PlayerDisconnected;

		public SquadMemberComponent SquadMember => GetComponent<SquadMemberComponent>();

		/// <summary>
		/// The player's profile: the one on the player's object, else, for the local player, the
		/// World's profile; null for a player whose profile this peer does not hold.
		/// </summary>
		public PlayerProfileComponent Profile => GetComponent<PlayerProfileComponent>() ?? (World.LevelComponents.GetComponent<MultiplayerComponent>()?.MyPlayer == this ? World.GetProfileComponent() : null);

		/// <summary>
		/// The object under which the player's cards are made.
		/// </summary>
		public GameObject CardContainer => GameObject.GetChildByName("CardContainer", false) ?? GameObject.AddGameObject("CardContainer");

		/// <summary>
		/// Set by the character whose Player this is; registering and unregistering are announced.
		/// </summary>
		public CharacterComponent CurrentCharacter
		{
			get { return currentCharacter; }
			internal set
			{
				var previous = currentCharacter;
				if (!NotifySet(ref currentCharacter, value))
					return;
				if (previous != null)
					CharacterUnregisteredEvent?.Invoke(this, previous);
				if (value != null)
					CharacterRegisteredEvent?.Invoke(this, value);
			}
		}

		/// <summary>
		/// The cards the player takes into the match: those of its profile, built from the card
		/// tables; none without a profile.
		/// </summary>
		public List<Card> GetEquipedCardsFromProfile()
		{
			var cardsInventory = World.GetMetaGame()?.GetComponent<CardsInventoryComponent>();
			if (Profile == null || cardsInventory == null)
				return new List<Card>();
			return Profile.Cards.Select(x => cardsInventory.GetBuiltCard(x.Id, Profile)).ToList();
		}

		public override void OnStop()
		{
			base.OnStop();
			PlayerDisconnected?.Invoke();
		}
	}
}
