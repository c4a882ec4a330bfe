// Stand-in for the online platform's profile component (not its source): a player's profile as
// the back end keeps it, known by the player's FedId. The back end would load it when the
// component starts; nothing is stored here, so it is loaded as the game set it up, and
// ProfileLoaded goes up from its object to the World.
using Ixtarex.OnlinePlatform;
using Ixtarex.Util;

namespace Ixtarex.Engine
{
    public class ProfileComponent : Component
    {
        public class ProfileEventArgs : RoutedEventArgs
        {
            public ProfileComponent Profile { get; set; }
        }

        /// <summary>Raised when a player's profile has been loaded.</summary>
        public static readonly RoutedEvent<ProfileEventArgs> ProfileLoaded = new RoutedEvent<ProfileEventArgs>();

        public Credential FedId { get; set; }

        public override void OnStart()
        {
            base.OnStart();
            GameObject.RaiseEvent(ProfileLoaded, new ProfileEventArgs { Profile = this });
        }
    }
}
