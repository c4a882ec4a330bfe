/*
 * Keeps insertion order with a linked list and fast lookup with a dictionary that maps each item
 * to its list node. Add, Contains and Remove therefore take constant time, and removal needs no
 * search of the list. The two structures must always change together, and Count comes from the
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ixtarex.Collections
{
    /// <summary>
    /// A set that enumerates its items in the order they were first added.
    /// </summary>
    public class LinkedHashSet<T> : ICollection<T>
    {
        private readonly Dictionary<T, LinkedListNode<T>> nodes = new Dictionary<T, LinkedListNode<T>>();
        private readonly LinkedList<T> order = new LinkedList<T>();

        public int Count { get { return nodes.Count; } }
        public bool IsReadOnly { get { return false; } }

        /// <summary>Adds the item at the end; false when it is already there.</summary>
        public bool Add(T item)
        {
            // A duplicate keeps its original place, while an item removed and added again goes to
            // the end. A null item makes the dictionary throw.
            if (nodes.ContainsKey(item))
                return false;
            nodes[item] = order.AddLast(item);
            return true;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public bool Remove(T item)
        {
            LinkedListNode<T> node;
            if (!nodes.TryGetValue(item, out node))
                return false;
            nodes.Remove(item);
            order.Remove(node);
            return true;
        }

        public bool Contains(T item)
        {
            return nodes.ContainsKey(item);
        }

        public void Clear()
        {
            nodes.Clear();
            order.Clear();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            order.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Changing the set while enumerating makes the list's enumerator throw.
            return order.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
