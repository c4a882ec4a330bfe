/*
 * Delivers an argument object to handlers registered on a tree of IRoutedEventNode objects, in one
 * of three orders. Direct calls only the source node. Bubble goes from the source up through each
 * parent. Tunnel starts at the topmost ancestor and ends at the source. In every order, setting
 * Handled inside a handler stops delivery, including to that node's remaining handlers.
 */
using System;

namespace Ixtarex.Util
{
    public class RoutedEvent<T>
        where T : RoutedEventArgs
    {
        /// <summary>
        /// Gives the next node up, which is the node's Parent. Bubble uses it to climb and Tunnel
        /// uses it to recurse.
        /// </summary>
        private Func<T, IRoutedEventNode, IRoutedEventNode> findNextNode = (a, c) => c.Parent;
        private RoutingStrategy strategy;

        public RoutedEvent() : this(RoutingStrategy.Bubble) { }
        public RoutedEvent(RoutingStrategy routingStrategy)
        {
            this.strategy = routingStrategy;
        }

        internal void Raise(IRoutedEventNode node, T args)
        {
            // Source is set before routing, and the Direct and Bubble paths start from it.
            args.Source = node;

            if(strategy == RoutingStrategy.Direct)
                DirectRaise(args);

            if(strategy == RoutingStrategy.Bubble)
                BubbleRaise(args);

            if(strategy == RoutingStrategy.Tunnel)
                TunnelRaise(args.Source, args);
        }

        void DirectRaise(T args)
        {
            HandleNode(args.Source, args);
        }

        void BubbleRaise(T args)
        {
            var node = args.Source;
            while(node != null)
            {
                if(!HandleNode(node, args))
                    break;

                node = findNextNode(args, node);
            }
        }

        /// <summary>
        /// Recurses to the topmost ancestor first and handles nodes on the way back down. For root,
        /// mid and leaf, handlers run on root, then mid, then leaf. A false result from any
        /// ancestor stops the descent, and recursion depth equals the tree depth.
        /// </summary>
        bool TunnelRaise(IRoutedEventNode node, T args)
        {
            var parent = findNextNode(args, node);
            if(parent != null)
            {
                if(!TunnelRaise(parent, args))
                    return false;
            }

            return HandleNode(node, args);
        }

        /// <summary>
        /// Returns false once a handler marks the event handled, which tells the caller to stop
        /// routing. Handlers are looked up with this event object as the key and cast back to
        /// RoutedEventHandler&lt;T&gt;.
        /// </summary>
        bool HandleNode(IRoutedEventNode node, T args)
        {
            var handler = node.GetRoutedEventNodeHandlers(false);
            if(handler != null)
            {
                foreach(var h in handler.GetHandlers(this))
                {
                    ((RoutedEventHandler<T>) h)(node, args);

                    if(args.Handled)
                        return false;
                }
            }

            return true;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
            this.Source = null;
            this.Handled = false;
        }

        [Newtonsoft.Json.JsonIgnore]
        public static RoutedEventArgs Empty => new RoutedEventArgs();

        [Newtonsoft.Json.JsonIgnore]
        public IRoutedEventNode Source { get; internal set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool Handled { get; set; }
    }

    public class ItemRoutedEventArgs<T> : RoutedEventArgs
    {
        public ItemRoutedEventArgs(T item)
        {
            Item = item;
        }
        public T Item { get; private set; }
    }
}
