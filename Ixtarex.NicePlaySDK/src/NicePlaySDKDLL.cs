using Ixtarex.Templates;

namespace Ixtarex.NicePlaySDK
{
    internal static class NativeNicePlaySDK
    {
        public const string DllName = "NativeNicePlaySDK";
    }

    /// <summary>
    /// Handles the DLL initialization code.
    /// </summary>
    public static class NicePlaySDKDLL
    {
        public static bool Enabled
        {
            get 
            {
                // The SDK counts as enabled where its native library answers.
                return NativeNicePlayContext.IsAvailable;
            }
        }

        public static void OnInitialize()
        {
            Log.Info("Initializing 9sPlay DLL handler");

            // Continue with booting the plugin
            if (Enabled)
            {
                Log.Info("9sPlay sdk found. Booting native plugin...");
                PluginBootstrap.Boot();
                Log.Info("9sPlay native plugin booted.");
            }
        }

        public static void OnPause()
        {
        }

        public static void OnResume()
        {
        }
    }
}
