// Stand-in for the Ixtarex engine's remote calls (not the engine's source): a [Remote] method
// asks RemoteCall/RemoteRequest whether to forward itself to another peer. In this stand-in one
// process is server, client and the local player at once, so nothing is forwarded and every
// [Remote] method runs in place.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixtarex.Engine
{
    /// <summary>
    /// Marks a method that may be called from one kind of peer (source) and runs on another
    /// (target).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteAttribute : Attribute
    {
        [Flags]
        public enum Permission
        {
            Server = 1,
            Client = 2,
            ServerAndClient = Server | Client,
            Owner = 4,
            ServerOrOwner = Server | Owner,
            Authority = 8,
            Master = 16,
            ClientCanInvokeFromAnyPeer = 32,
            ServerCanInvokeFromAnyPeer = 64,
            All = Server | Client | Owner | Authority | Master,
        }

        public RemoteAttribute(Permission source, Permission target, bool reliable)
        {
            Source = source;
            Target = target;
            Reliable = reliable;
        }

        public Permission Source { get; private set; }
        public Permission Target { get; private set; }
        public bool Reliable { get; private set; }
    }

    /// <summary>The peer that called a remote method; null when the call was made in place.</summary>
    public class RemoteSource
    {
    }

    /// <summary>
    /// A [Remote] method's call: whether it must be sent to another peer.
    /// </summary>
    public class RemoteCallContext
    {
        internal RemoteCallContext(Component component, string methodName, bool reliable)
        {
            Component = component;
            MethodName = methodName;
            Reliable = reliable;
        }

        public Component Component { get; private set; }
        public string MethodName { get; private set; }
        public bool Reliable { get; private set; }

        /// <summary>False: there is no other peer, so the method runs here.</summary>
        public bool ShouldInvoke { get { return false; } }

        /// <summary>Sends the call to the other peers; there are none in this stand-in.</summary>
        public void Invoke(params object[] args)
        {
        }

        /// <summary>Sends the call when it must run elsewhere (true); false lets it run here.</summary>
        public bool CheckAndInvoke(params object[] args)
        {
            if (!ShouldInvoke)
                return false;
            Invoke(args);
            return true;
        }
    }

    /// <summary>
    /// A [Remote] method's request that answers with a result.
    /// </summary>
    public class RemoteRequestContext
    {
        internal RemoteRequestContext(Component component, string methodName)
        {
            Component = component;
            MethodName = methodName;
        }

        public Component Component { get; private set; }
        public string MethodName { get; private set; }

        /// <summary>False: there is no other peer, so the method runs here.</summary>
        public bool ShouldInvoke { get { return false; } }

        /// <summary>Sends the request to the other peer; there is none in this stand-in.</summary>
        public Task<object> InvokeAsync(params object[] args)
        {
            return Task.FromResult<object>(null);
        }
    }

    public abstract partial class Component
    {
        public RemoteCallContext RemoteCall(bool reliable, [CallerMemberName] string methodName = null)
        {
            return new RemoteCallContext(this, methodName, reliable);
        }

        public RemoteRequestContext RemoteRequest([CallerMemberName] string methodName = null)
        {
            return new RemoteRequestContext(this, methodName);
        }
    }
}
