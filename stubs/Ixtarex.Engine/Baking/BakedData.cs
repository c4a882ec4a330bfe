// Stand-in for the Ixtarex engine's baked data (not the engine's source): what a component bakes
// in the editor and reads at run time, kept per level and component in this process's memory
// instead of a file beside the level.
using System.Collections.Generic;
using System.IO;

namespace Ixtarex.Engine
{
    /// <summary>A component that bakes data from its level.</summary>
    public interface IBakeable
    {
        bool IsDirty { get; }

        void Bake();
    }

    public class BakedData
    {
        private class Entry
        {
            public int Version;
            public int Hash;
            public byte[] Bytes;
        }

        private static readonly Dictionary<string, Entry> store = new Dictionary<string, Entry>();
        private readonly Component owner;

        private BakedData(Component owner)
        {
            this.owner = owner;
        }

        public static BakedData Create(IBakeable owner)
        {
            return new BakedData((Component)owner);
        }

        public int Version { get; set; }
        public int Hash { get; set; }

        /// <summary>The level, object and component the data belongs to.</summary>
        private string Key
        {
            get { return owner.World?.CurrentLevelPath + "|" + owner.GameObject?.Name + "|" + owner.GetType().FullName; }
        }

        public bool Exists
        {
            get { return store.ContainsKey(Key); }
        }

        /// <summary>Whether the data is missing or was baked by another version or from other inputs.</summary>
        public bool IsDirty(int version, int hash)
        {
            Entry entry;
            return !store.TryGetValue(Key, out entry) || entry.Version != version || entry.Hash != hash;
        }

        public Stream Read()
        {
            return new MemoryStream(store[Key].Bytes, false);
        }

        /// <summary>A stream whose bytes replace the data, with Version and Hash, when it is closed.</summary>
        public Stream Write()
        {
            return new BakeStream(this);
        }

        private class BakeStream : MemoryStream
        {
            private readonly BakedData data;

            public BakeStream(BakedData data)
            {
                this.data = data;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && data != null)
                    store[data.Key] = new Entry { Version = data.Version, Hash = data.Hash, Bytes = ToArray() };
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>A hash of a bake's inputs.</summary>
    public struct HashSum
    {
        public HashSum(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        public static HashSum Default { get { return new HashSum(0); } }

        public static HashSum FromObjects(params object[] objects)
        {
            var hash = 17;
            foreach (var o in objects)
                hash = unchecked(hash * 31 + (o == null ? 0 : o.GetHashCode()));
            return new HashSum(hash);
        }
    }
}
