// Stand-in for the Ixtarex engine's template loading results (not the engine's source).
using System;
using System.Threading;

namespace Ixtarex.Engine
{
    public static class GameObjectLoadExtensions
    {
        /// <summary>Throws when the load was cancelled or gave no object.</summary>
        public static void ThrowOnFail(this GameObject go, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            if (go == null)
                throw new InvalidOperationException("The object could not be loaded");
        }
    }
}
