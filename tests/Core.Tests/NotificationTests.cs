/*
 * Checks the notification manager resolved from the static Unity container. A handler registered
 * for a message type has run by the time Notify returns when its last argument is true, and hears
 * nothing after RemoveInterest. A second test registers with no synchronization context set. It
 * then shows that handlers typed by sender interface filter on what the sender implements.
 */
using System.Threading;
using EvriTec.Core.Services;
using Unity;
using Xunit;

namespace REV.Tests
{
    public class NotificationTests
    {
        class Ping { public int Value; }
        class Tick { }
        interface IBaseSender { }
        interface IDerivedSender : IBaseSender { }
        class BaseSender : IBaseSender { }
        class DerivedSender : IDerivedSender { }

        [Fact]
        public void NotifyDeliversToRegisteredInterestAndStopsAfterRemove()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // Constructing EvriTec.Core.Unity makes UnityContainer ready for Resolve; Rev does the
            // same before its registrations.
            new EvriTec.Core.Unity();
            var manager = EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>();
            int received = 0;
            // Kept in a variable so that RemoveInterest gets the same delegate instance that was
            // registered.
            NotifyHandler<object, Ping> handler = (s, m) => received += m.Value;
            manager.RegisterInterest(handler);
            manager.Notify(this, new Ping { Value = 3 }, true);
            Assert.Equal(3, received);
            manager.RemoveInterest(handler);
            manager.Notify(this, new Ping { Value = 3 }, true);
            Assert.Equal(3, received);
        }

        [Fact]
        public void InterestRegisteredWithoutContextIsNotifiedAndDerivedSendersKeepTheirOwnTopic()
        {
            new EvriTec.Core.Unity();
            var manager = EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>();

            // Registered from a thread with no synchronization context, as in a console program.
            SynchronizationContext.SetSynchronizationContext(null);
            int received = 0;
            // This handler is registered while the current synchronization context is null, yet
            // the Notify below still reaches it.
            manager.RegisterInterest<object, Ping>((s, m) => received += m.Value);
            manager.Notify(this, new Ping { Value = 2 }, true);
            Assert.Equal(2, received);

            // A handler for a derived interface, registered after the base one, hears only
            // senders of the derived interface.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            int toBase = 0, toDerived = 0;
            manager.RegisterInterest<IBaseSender, Tick>((s, m) => toBase++);
            manager.RegisterInterest<IDerivedSender, Tick>((s, m) => toDerived++);
            manager.Notify(new BaseSender(), new Tick(), true);
            manager.Notify(new DerivedSender(), new Tick(), true);
            // BaseSender reaches only the IBaseSender handler. DerivedSender is also an
            // IBaseSender, so it reaches both handlers, giving toBase 2 and toDerived 1.
            Assert.Equal(2, toBase);
            Assert.Equal(1, toDerived);
        }
    }
}
