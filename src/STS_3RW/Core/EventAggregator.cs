using System;
using System.Collections.Generic;

namespace STS_3RW.Core
{
    /// <summary>
    /// Publishes events between presenters that do not know each other. Handlers are keyed by the
    /// exact event type and run synchronously, in subscription order, on the publishing thread.
    /// </summary>
    public class EventAggregator
    {
        private readonly object gate = new object();

        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        public static EventAggregator Instance { get; } = new EventAggregator();

        public void Subscribe<TEvent>(Action<TEvent> handler)
        {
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

        public void Unsubscribe<TEvent>(Action<TEvent> handler)
        {
            lock (gate)
            {
                if (handlers.TryGetValue(typeof(TEvent), out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        public void Publish<TEvent>(TEvent eventData)
        {
            // A copy, so handlers may (un)subscribe while it runs; that counts from the next publish.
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

        public void Clear()
        {
            lock (gate)
            {
                handlers.Clear();
            }
        }
    }
}
