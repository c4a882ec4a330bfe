using System;
using System.Collections.Generic;

namespace Ixtarex.Util
{
    /// <summary>
    /// A node of the tree that routed events travel: a bubbling event goes from a node to its
    /// parent, a tunnelling one from the root down.
    /// </summary>
    public interface IRoutedEventNode
    {
        IRoutedEventNode Parent { get; }

        /// <summary>
        /// The node's handler store; with create false, null when the node has none yet.
        /// </summary>
        IRoutedEventNodeHandlers GetRoutedEventNodeHandlers(bool create);
    }

    /// <summary>
    /// The handlers that one node holds for each routed event.
    /// </summary>
    public interface IRoutedEventNodeHandlers
    {
        IEnumerable<Delegate> GetHandlers(object routedEvent);
        void AddHandler(object routedEvent, Delegate handler);
        void RemoveHandler(object routedEvent, Delegate handler);
    }

    public delegate void RoutedEventHandler<T>(object sender, T e) where T : RoutedEventArgs;

    /// <summary>
    /// How a routed event travels: to its source only, from the source up to the root, or from
    /// the root down to the source.
    /// </summary>
    public enum RoutingStrategy
    {
        Direct,
        Bubble,
        Tunnel,
    }
}
