// Stand-in for the Ixtarex engine's remote calls (not the engine's source): in this stand-in one
// process is server, client and local player at once, so a [Remote] method always runs in place:
// RemoteRequest answers ShouldInvoke false and the method goes on with its own body.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixtarex.Engine
{
    /// <summary>Marks a method that may be called across the network.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteAttribute : Attribute
    {
        /// <summary>Who may call, and where the method runs.</summary>
        public enum Permission
        {
            All,
            Owner,
            Server,
        }

        public RemoteAttribute(Permission source, Permission target, bool reliable = false)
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

    /// <summary>A remote method's request to run where its attribute says.</summary>
    public class RemoteRequestContext
    {
        internal RemoteRequestContext(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; private set; }

        /// <summary>False: the caller is where the method runs, so its body goes on in place.</summary>
        public bool ShouldInvoke { get { return false; } }

        public Task<object> InvokeAsync(params object[] args)
        {
            throw new InvalidOperationException(MethodName + " runs in place: there is no remote peer");
        }
    }

    public abstract partial class Component
    {
        /// <summary>The request of the calling [Remote] method.</summary>
        protected RemoteRequestContext RemoteRequest([CallerMemberName] string methodName = null)
        {
            return new RemoteRequestContext(methodName);
        }
    }
}
