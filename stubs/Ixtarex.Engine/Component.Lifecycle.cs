// Stand-in for the Ixtarex engine's Component (not the engine's source): its lifecycle state and
// its property-change notification.
using System;

namespace Ixtarex.Engine
{
    public abstract partial class Component
    {
        /// <summary>Raised by NotifySet with the name of the property that changed.</summary>
        public event Action<Component, string> PropertyChanged;

        /// <summary>True between OnStart and OnStop.</summary>
        public bool Started { get { return IsStarted; } }

        /// <summary>True once OnDestroy has run.</summary>
        public bool Destroyed { get { return IsDestroyed; } }

        /// <summary>Same as IsActive.</summary>
        public bool Active { get { return IsActive; } }
    }
}
