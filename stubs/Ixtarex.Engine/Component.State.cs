// Stand-in for the Ixtarex engine's Component (not the engine's source): its creation state and
// the token of its lifetime.
using System.Threading;

namespace Ixtarex.Engine
{
    public abstract partial class Component
    {
        /// <summary>True once OnCreate has run.</summary>
        public bool Created { get { return IsCreated; } }

        /// <summary>Cancelled when the level the component lives in is unloaded.</summary>
        public CancellationToken CancellationToken
        {
            get { return World != null ? World.LevelCancellationToken : CancellationToken.None; }
        }
    }
}
