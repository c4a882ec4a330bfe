// Stand-in for the online platform's profile component (not its source): a player's profile as
// the back end keeps it, known by the player's FedId. The back end's saved profiles are the data
// file data/Profiles.json (an object keyed by FedId whose entries name the profile's members);
// when the component starts (sign-in) the player's entry fills the profile, and ProfileLoaded
// goes up from its object to the World. Nothing is written back.
using System;
using System.IO;
using Ixtarex.OnlinePlatform;
using Ixtarex.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "Profiles.json")))[FedId.ToString()];
            if (saved != null)
                JsonConvert.PopulateObject(saved.ToString(), this);
            GameObject.RaiseEvent(ProfileLoaded, new ProfileEventArgs { Profile = this });
        }
    }
}
