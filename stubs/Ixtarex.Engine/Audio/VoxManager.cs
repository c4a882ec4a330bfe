// Stand-in for the Ixtarex engine's audio mixer (not the engine's source): nothing is heard; each
// snapshot request writes one log line ("sound snapshot: push|pop <name>").
namespace Ixtarex.Engine
{
    public static class VoxManager
    {
        /// <summary>Applies a mixer snapshot (e.g. muffled sounds) until it is popped.</summary>
        public static void PushGroupSnapshot(string snapshot)
        {
            Log.Info("sound snapshot: push " + snapshot);
        }

        public static void PopGroupSnapshot(string snapshot)
        {
            Log.Info("sound snapshot: pop " + snapshot);
        }
    }
}
