// Stand-in for the Ixtarex engine's Component (not the engine's source): the hook that runs once
// every component started in the same frame has had OnStart.
namespace Ixtarex.Engine
{
    public abstract partial class Component
    {
        /// <summary>Runs after OnStart, once all the components started in that frame have started.</summary>
        public virtual void OnPostStart() { }
    }
}
