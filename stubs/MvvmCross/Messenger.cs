// Stand-in for MvvmCross's Messenger plugin (MvvmCross.Plugin.Messenger): publish/subscribe by
// message type, delivered on the publishing thread until the subscription token is disposed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Disposing it ends the subscription.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));

            // MvvmCross holds the delivery action weakly by default, so a subscription whose token
            // is no longer referenced stops receiving once it is collected. Here the list holds
            // the action strongly, so a dropped token never unsubscribes, and only Dispose ends
            // delivery.
            var subscription = new Subscription(typeof(TMessage), message => deliveryAction((TMessage)message));
            lock (_lock)
                _subscriptions.Add(subscription);

            return new MvxSubscriptionToken(() =>
            {
                subscription.IsActive = false;
                lock (_lock)
                    _subscriptions.Remove(subscription);
            });
        }

        /// <summary>
        /// Delivers to every subscriber of the message's type (or a base type), in subscription
        /// order; a subscription disposed meanwhile gets nothing more.
        /// </summary>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            List<Subscription> targets;
            lock (_lock)
                targets = _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).ToList();

            foreach (var target in targets.Where(t => t.IsActive))
                target.Deliver(message);
        }

        private sealed class Subscription
        {
            public Subscription(Type messageType, Action<MvxMessage> deliver)
            {
                MessageType = messageType;
                Deliver = deliver;
            }

            public Type MessageType { get; }

            public Action<MvxMessage> Deliver { get; }

            public volatile bool IsActive = true;
        }
    }
}
