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

        public void Debug(string message, object category = null) { Ixtarex.Log.Debug(message, category ?? owner.GetType().Name); }
        public void Info(string message, object category = null) { Ixtarex.Log.Info(message, category ?? owner.GetType().Name); }
        public void Warning(string message, object category = null) { Ixtarex.Log.Warning(message, category ?? owner.GetType().Name); }
        public void Error(string message, object category = null, object context = null, System.Exception exception = null) { Ixtarex.Log.Error(message, category ?? owner.GetType().Name, context, exception); }
        public void Error(System.Exception exception) { Ixtarex.Log.Error(exception.Message, owner.GetType().Name, null, exception); }
    }
}
