using System;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// Carries the character the first-person view now follows; null when it follows none.
	/// </summary>
	public class CameraFollowChangedEventArgs : EventArgs
	{
		public readonly CharacterComponent CharacterFollowed;

		public CameraFollowChangedEventArgs(CharacterComponent characterFollowed)
		{
			CharacterFollowed = characterFollowed;
		}
	}

	/// <summary>
	/// The local player's first-person view: it follows the local player's current character once
	/// spawned, sets that character's first-person view (which gives it its merc's weapon), and
	/// tells when the followed character changes.
	/// </summary>
	[KeepInHeadlessMode(false)]
	[Component("Game Specific/Character/First Person/First Person Manager", false)]
	public class FirstPersonManagerComponent : Component
	{
		public event EventHandler<CameraFollowChangedEventArgs> FirstPersonCharacterChangedEvent;

		public CharacterComponent CharacterFollowed { get; private set; }

		/// <summary>
		/// Raised on the manager's object when it starts, so that parts made before it can find it.
		/// </summary>
		public static readonly RoutedEvent<FirstPersonManagerStartedEventArgs> FirstPersonManagerStartedEvent = new RoutedEvent<FirstPersonManagerStartedEventArgs>(RoutingStrategy.Bubble);

		public override void OnStart()
		{
			base.OnStart();
			GameObject.RaiseEvent(FirstPersonManagerStartedEvent, new FirstPersonManagerStartedEventArgs(this));
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			var character = World.LevelComponents.GetComponent<MultiplayerComponent>()?.MyPlayer?.CurrentCharacter;
			// A character is followed once it has spawned.
			if (character == CharacterFollowed || (character != null && !character.IsSpawned))
				return;
			CharacterFollowed = character;
			character?.SetPointOfView(new PointOfViewConfig(PointOfView.FirstPerson), true, CancellationToken);
			FirstPersonCharacterChangedEvent?.Invoke(this, new CameraFollowChangedEventArgs(character));
		}
	}

	public class FirstPersonManagerStartedEventArgs : RoutedEventArgs
	{
		public readonly FirstPersonManagerComponent FirstPersonManager;

		public FirstPersonManagerStartedEventArgs(FirstPersonManagerComponent firstPersonManager)
		{
			FirstPersonManager = firstPersonManager;
		}
	}
}
