/*
 * Routes messages by type to subscribed handlers while holding the handlers' targets only weakly.
 * Subscribe wraps each action in a Subscription and files it under its message type in one
 * dictionary guarded by a single lock. Publish copies that list under the lock, then rebuilds and
 * runs each handler outside it, dropping subscriptions whose target has been collected. Disposing
 * a Subscription, directly or from its finalizer, removes it through Unsubscribe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorraRo.Helpers
{
    public class Subscription<TMessage> : IDisposable
    {
        public readonly System.Reflection.MethodInfo MethodInfo;
        private readonly EventAggregator EventAggregator;
        public readonly WeakReference TargetObject;
        public readonly bool IsStatic;

        private bool isDisposed;

        /// <summary>
        /// Stores only the method and a weak reference to the target, so the subscription alone
        /// does not keep the subscriber alive; a null target marks a static method.
        /// </summary>
        public Subscription(Action<TMessage> action, EventAggregator eventAggregator)
        {
            MethodInfo = action.Method;
            if (action.Target == null)
                IsStatic = true;
            TargetObject = new WeakReference(action.Target);
            EventAggregator = eventAggregator;
        }
        /// <summary>
        /// The aggregator list holds the subscription, so Publish unsubscribes one whose target has
        /// been collected; the finalizer unsubscribes one that has left the list undisposed.
        /// </summary>
        ~Subscription()
        {
            if (!isDisposed)
                Dispose();
        }

        public void Dispose()
        {            
            EventAggregator.Unsubscribe(this);
            isDisposed = true;
        }

        public Action<TMessage> CreateAction()
        {            
            // Rebuilds the delegate on every publish: bound to the live target for instance
            // methods, unbound for static ones, and null once an instance target has been
            // collected.
            if (TargetObject.Target != null && TargetObject.IsAlive)
                return (Action<TMessage>)Delegate.CreateDelegate(typeof(Action<TMessage>), TargetObject.Target, MethodInfo);
            else if (IsStatic)
                return (Action<TMessage>)Delegate.CreateDelegate(typeof(Action<TMessage>), MethodInfo);
            else
                return null;
        }
    }

    public class EventAggregator
    {
        private Dictionary<Type, IList> subscriber;
        private readonly object lockObj = new object();

        public EventAggregator()
        {
            subscriber = new Dictionary<Type, IList>();
        }
        public void Publish<TMessageType>(TMessageType message)
        {
            // Lookup uses the compile-time type argument, so a derived message published as its
            // base type reaches only the subscribers of the base type.
            var messageType = typeof(TMessageType);
            bool subscribed;
            lock (lockObj)
                subscribed = subscriber.ContainsKey(messageType);
            if (subscribed)
            {
                IList listSubscriptions;
                lock (lockObj)
                {
                    // Handlers run on this copy outside the lock, so a handler may subscribe or
                    // unsubscribe without altering the list being enumerated.
                    listSubscriptions = new List<Subscription<TMessageType>>(subscriber[messageType].Cast<Subscription<TMessageType>>());
                }
                foreach (Subscription<TMessageType> subscription in listSubscriptions)
                {
                    var action = subscription.CreateAction();
                    // A null action means the target is gone, so the subscription removes itself
                    // from the shared list and nothing is invoked.
                    if (action == null)
                        subscription.Dispose();
                    action?.Invoke(message);
                }
            }
        }
        public Subscription<TMessageType> Subscribe<TMessageType>(Action<TMessageType> action)
        {
            var messageType = typeof(TMessageType);
            IList subscriptions;
            // Each call adds a new entry, so subscribing the same action twice runs it twice on
            // every publish.
            var res = new Subscription<TMessageType>(action, this);         
            lock (lockObj)
            {
                if (!subscriber.TryGetValue(messageType, out subscriptions))
                {
                    subscriptions = new List<Subscription<TMessageType>>();
                    subscriptions.Add(res);
                    subscriber.Add(messageType, subscriptions);
                }
                else
                {
                    subscriptions.Add(res);
                }
            }
            return res;
        }
        public void Unsubscribe<TMessageType>(Subscription<TMessageType> subscription)
        {
            var messageType = typeof(TMessageType);
            bool subscribed;
            lock (lockObj)
                subscribed = subscriber.ContainsKey(messageType);
            if (subscribed)
            {
                lock (lockObj)
                {
                    // Removal is by reference; removing an absent subscription, as a second
                    // Dispose does, leaves the list unchanged.
                    subscriber[messageType].Remove(subscription);
                }
                subscription = null;
            }
        }

    }
}
