using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// The root of a character's behaviour tree: it tells the world when the tree takes over the
	/// character (when the root starts) and when it lets go of it (when it stops, such as when a
	/// player takes the character).
	/// </summary>
	[Component("Game Specific/AI/BT Root", false)]
	public class BT_Root : Component
	{
		public class BtRootActivationEventArgs : RoutedEventArgs
		{
			public BtRootActivationEventArgs(BT_Root root)
			{
				Root = root;
			}

			public BT_Root Root { get; private set; }
		}

		public static readonly RoutedEvent<BtRootActivationEventArgs> BtRootActivateEvent = new RoutedEvent<BtRootActivationEventArgs>(RoutingStrategy.Bubble);
		public static readonly RoutedEvent<BtRootActivationEventArgs> BtRootDeactivateEvent = new RoutedEvent<BtRootActivationEventArgs>(RoutingStrategy.Bubble);

		public override void OnStart()
		{
			base.OnStart();
			CharacterComponent character = GetComponent<CharacterComponent>();
			if (character != null)
				character.BtRoot = this;
			GameObject.RaiseEvent(BtRootActivateEvent, new BtRootActivationEventArgs(this));
		}

		public override void OnStop()
		{
			base.OnStop();
			GameObject.RaiseEvent(BtRootDeactivateEvent, new BtRootActivationEventArgs(this));
		}
	}
}
