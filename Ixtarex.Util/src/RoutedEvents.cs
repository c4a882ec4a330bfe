/*
 * Extension methods register, remove and raise routed events on a node, and
 * RoutedEventNodeHandlers stores one node's handlers. AddHandler asks the node to create its store
 * if needed, while RemoveHandler only uses an existing one. RaiseEvent hands routing to the
 * RoutedEvent itself. The store maps each event object to a LinkedHashSet of delegates, and all
 * access is guarded by a lock on the dictionary.
 */
using Ixtarex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Util
{
    public static class RoutedEvents
    {
        public static void AddHandler<T>(this IRoutedEventNode node, RoutedEvent<T> routedEvent, RoutedEventHandler<T> handler)
            where T : RoutedEventArgs
        {
            // Passing true lets the node create its handler store on first registration.
            var handlers = node.GetRoutedEventNodeHandlers(true);
            handlers.AddHandler(routedEvent, handler);
        }

        public static void RemoveHandler<T>(this IRoutedEventNode node, RoutedEvent<T> routedEvent, RoutedEventHandler<T> handler)
            where T : RoutedEventArgs
        {
            // Passing false means removing from a node that has no handlers does not create a
            // store.
            var handlers = node.GetRoutedEventNodeHandlers(false);
            if(handlers != null)
                handlers.RemoveHandler(routedEvent, handler);
        }

        public static void RaiseEvent<T>(this IRoutedEventNode node, RoutedEvent<T> routedEvent, T args)
            where T : RoutedEventArgs
        {
            routedEvent.Raise(node, args);
        }
    }

    public class RoutedEventNodeHandlers : IRoutedEventNodeHandlers
    {
        private Dictionary<object, LinkedHashSet<Delegate>> routedEvents = new Dictionary<object, LinkedHashSet<Delegate>>();

        /// <summary>
        /// Returns a snapshot list taken under the lock. Handlers added or removed during routing
        /// therefore do not affect the pass in progress, and handlers run outside the lock. An
        /// event with no handlers yields an empty sequence.
        /// </summary>
        public IEnumerable<Delegate> GetHandlers(object routedEvent)
        {
            lock(routedEvents)
            {
                LinkedHashSet<Delegate> handlers;
                if(!routedEvents.TryGetValue(routedEvent, out handlers))
                    return Enumerable.Empty<Delegate>();

                return handlers.ToList();
            }
        }

        /// <summary>
        /// The per-event set is created on first registration for that event object.
        /// </summary>
        public void AddHandler(object routedEvent, Delegate handler)
        {
            lock(routedEvents)
            {
                LinkedHashSet<Delegate> handlers;
                if(!routedEvents.TryGetValue(routedEvent, out handlers))
                {
                    handlers = new LinkedHashSet<Delegate>();
                    routedEvents[routedEvent] = handlers;
                }

                handlers.Add(handler);
            }
        }

        public void RemoveHandler(object routedEvent, Delegate handler)
        {
            lock(routedEvents)
            {
                LinkedHashSet<Delegate> handlers;
                if(routedEvents.TryGetValue(routedEvent, out handlers))
                {
                    handlers.Remove(handler);
                    // Cleanup the dictionary when removing last handler
                    if(handlers.Count == 0)
                        routedEvents.Remove(routedEvent);
                }
            }
        }
    }
}
