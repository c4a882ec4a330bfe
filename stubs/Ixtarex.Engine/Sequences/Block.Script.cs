// Stand-in for the Ixtarex engine's Sequences runtime (not the engine's source): the calls a block
// gets when the sequence that holds it starts and stops.
namespace Ixtarex.Sequences
{
    public abstract partial class Block
    {
        /// <summary>Called once when the sequence that holds the block starts, before its first run.</summary>
        public virtual void Init(IScriptContext context)
        {
        }

        /// <summary>Called when the sequence that holds the block stops.</summary>
        public virtual void OnStop(IScriptContext context)
        {
        }
    }
}
