// Stand-in for the Ixtarex engine's Component (not the engine's source): its creation state.
namespace Ixtarex.Engine
{
    public abstract partial class Component
    {
        /// <summary>True once OnCreate has run.</summary>
        public bool Created { get { return IsCreated; } }
    }
}
