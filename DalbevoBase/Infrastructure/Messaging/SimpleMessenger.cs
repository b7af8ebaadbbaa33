/*
 * Keeps a process-wide list of message types paired with handlers; Send calls, on the sender's
 * thread and in subscription order, each handler registered for exactly the message's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalbevo.Base.Infrastructure.Messaging
{
    /// <summary>
    /// Hands a sent message to every subscriber of its type.
    /// </summary>
    public static class SimpleMessenger
    {
        private static readonly List<KeyValuePair<Type, Delegate>> Subscribers = new List<KeyValuePair<Type, Delegate>>();

        public static void Subscribe<T>(Action<T> action)
        {
            lock (Subscribers)
            {
                Subscribers.Add(new KeyValuePair<Type, Delegate>(typeof(T), action));
            }
        }

        public static void Send<T>(T message)
        {
            List<Action<T>> actions;
            lock (Subscribers)
            {
                // Matching is by exact type, so a handler for a base type gets no derived
                // messages. The copy lets handlers run outside the lock.
                actions = Subscribers.Where(s => s.Key == typeof(T)).Select(s => (Action<T>)s.Value).ToList();
            }
            actions.ForEach(a => a(message));
        }
    }

    public class ActivityResultMessage
    {
        public int RequestCode { get; set; }
        public object ResultCode { get; set; }
        public object Data { get; set; }
    }
}
