// Stand-in for the Ixtarex engine's Component (not the engine's source): the component's log and
// its cancellation token.
using System.Threading;

namespace Ixtarex.Engine
{
    public abstract partial class Component
    {
        private ComponentLog log;

        /// <summary>The log, with lines marked by the component's type.</summary>
        public ComponentLog Log
        {
            get { return log ?? (log = new ComponentLog(this)); }
        }

        /// <summary>Cancelled when the component's World ends.</summary>
        public CancellationToken CancellationToken
        {
            get { return World?.CancellationToken ?? CancellationToken.None; }
        }
    }

    /// <summary>
    /// A component's log: the engine log, each line marked with the component's type.
    /// </summary>
    public class ComponentLog
    {
        private readonly Component owner;

        internal ComponentLog(Component owner)
        {
            this.owner = owner;
        }

        public void Debug(string message) { Ixtarex.Log.Debug(message, owner.GetType().Name); }
        public void Info(string message) { Ixtarex.Log.Info(message, owner.GetType().Name); }
        public void Warning(string message) { Ixtarex.Log.Warning(message, owner.GetType().Name); }
        public void Error(string message) { Ixtarex.Log.Error(message, owner.GetType().Name); }
    }
}
