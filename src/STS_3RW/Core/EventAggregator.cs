using System;
using System.Collections.Generic;
using STS_3RW.Helpers;

namespace STS_3RW.Core
{
    /// <summary>
    /// Publishes events between presenters that do not know each other. Handlers are keyed by the
    /// exact event type and run synchronously, in subscription order, on the publishing thread.
    /// Subscribing and unsubscribing are safe from several threads and from inside a handler.
    /// The engine uses Instance; a separate instance (new EventAggregator()) serves isolated use.
    /// </summary>
    public class EventAggregator
    {
        private static readonly EventAggregator instance = new EventAggregator();

        private readonly object gate = new object();

        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        /// <summary>
        /// The aggregator shared by the engine and all presenters.
        /// </summary>
        public static EventAggregator Instance => instance;

        /// <summary>
        /// Adds <paramref name="handler"/> for events of type <typeparamref name="TEvent"/>. The
        /// same handler added twice runs twice.
        /// </summary>
        public void Subscribe<TEvent>(Action<TEvent> handler)
        {
            ArgumentHelper.IsArgumentNull(handler);

            lock (gate)
            {
                if (!handlers.TryGetValue(typeof(TEvent), out var list))
                {
                    list = new List<Delegate>();
                    handlers.Add(typeof(TEvent), list);
                }

                list.Add(handler);
            }
        }

        /// <summary>
        /// Removes the last subscription equal to <paramref name="handler"/> (same method and
        /// target, as with events); an unknown handler is ignored.
        /// </summary>
        public void Unsubscribe<TEvent>(Action<TEvent> handler)
        {
            ArgumentHelper.IsArgumentNull(handler);

            lock (gate)
            {
                if (!handlers.TryGetValue(typeof(TEvent), out var list))
                {
                    return;
                }

                var index = list.FindLastIndex(d => d.Equals(handler));
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }

                if (list.Count == 0)
                {
                    handlers.Remove(typeof(TEvent));
                }
            }
        }

        /// <summary>
        /// Runs every handler of <typeparamref name="TEvent"/> with <paramref name="eventData"/>.
        /// The handlers are taken when publishing starts, so a handler (un)subscribed by another
        /// handler takes effect from the next publish.
        /// </summary>
        public void Publish<TEvent>(TEvent eventData)
        {
            ArgumentHelper.IsArgumentNull(eventData);

            Delegate[] current;
            lock (gate)
            {
                if (!handlers.TryGetValue(typeof(TEvent), out var list))
                {
                    return;
                }

                current = list.ToArray();
            }

            foreach (var handler in current)
            {
                ((Action<TEvent>)handler)(eventData);
            }
        }

        /// <summary>
        /// Removes every subscription (when the engine is disposed).
        /// </summary>
        public void Clear()
        {
            lock (gate)
            {
                handlers.Clear();
            }
        }
    }
}
