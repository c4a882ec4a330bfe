// Stand-in for the Ixtarex engine's networking authority and synchronization (not the engine's
// source): one process is server, client and local player at once, so this peer is master of
// every object and no state is sent anywhere.
using System;

namespace Ixtarex.Engine
{
    public static class Authority
    {
        /// <summary>True where this peer decides the world's state: the server.</summary>
        public static bool IsMaster(World world)
        {
            return world != null && world.IsServer();
        }
    }

    /// <summary>The World's synchronization state.</summary>
    public class Synchronization
    {
        private readonly World world;

        public Synchronization(World world)
        {
            this.world = world;
        }

        public bool IsServer { get { return world.IsServer(); } }
        public bool IsClient { get { return world.IsClient; } }

        /// <summary>A server that follows another server; never, in one process.</summary>
        public bool IsServerSlave { get { return false; } }

        /// <summary>Asks for a full state sync; there is no other peer to sync with.</summary>
        public void RequestSynchronization()
        {
        }
    }

    public partial class World
    {
        private Synchronization synchronization;

        public Synchronization Synchronization { get { return synchronization ?? (synchronization = new Synchronization(this)); } }
    }

    public class SyncAttribute : Attribute
    {
        public enum DirtyAttributeMode
        {
            OnValueSet,
            UseSceneTime,
            AllBut,
            BROADCAST
        }

        public DirtyAttributeMode dirtyMode;
    }

    /// <summary>Marks a member that the server sends reliably to the clients.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SyncReliableAttribute : SyncAttribute
    {
        public SyncReliableAttribute(bool enabled = true, int priority = 0, DirtyAttributeMode mode = DirtyAttributeMode.OnValueSet)
        {
            Enabled = enabled;
            Priority = priority;
            dirtyMode = mode;
        }

        public bool Enabled { get; private set; }
        public int Priority { get; private set; }
    }
}
