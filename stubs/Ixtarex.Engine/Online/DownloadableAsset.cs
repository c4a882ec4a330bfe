// Stand-in for the online platform's downloadable assets (not its source): a file of the back
// end's content store, named by its file name, that the platform downloads into the
// application's download folder. No content store is reached: a download ends at once, the file
// being taken as fetched.
using System;

namespace Ixtarex.OnlinePlatform
{
    public class DownloadableAsset
    {
        private DownloadableAsset(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsLoaded { get; private set; }

        /// <summary>Raised when a download ends.</summary>
        public event EventHandler OnFinally;

        /// <summary>The asset of that file name; none for no name.</summary>
        public static explicit operator DownloadableAsset(string name)
        {
            return name == null ? null : new DownloadableAsset(name);
        }

        /// <summary>
        /// True when the asset is already here; otherwise downloads it (OnFinally tells when that
        /// ends) and answers false.
        /// </summary>
        public bool LoadAssetIfNeeded(Ixtarex.Engine.World world)
        {
            if (IsLoaded)
                return true;
            IsLoaded = true;
            OnFinally?.Invoke(this, EventArgs.Empty);
            return false;
        }

        /// <summary>The downloaded file's path, or defaultPath while it is not here.</summary>
        public string GetAssetPath(string defaultPath)
        {
            return IsLoaded ? "Downloads/" + Name : defaultPath;
        }
    }
}
