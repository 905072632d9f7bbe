using System.Threading;
using EvriTec.Core.Services;
using Unity;
using Xunit;

namespace REV.Tests
{
    public class NotificationTests
    {
        class Ping { public int Value; }

        [Fact]
        public void NotifyDeliversToRegisteredInterestAndStopsAfterRemove()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            new EvriTec.Core.Unity();
            var manager = EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>();
            int received = 0;
            NotifyHandler<object, Ping> handler = (s, m) => received += m.Value;
            manager.RegisterInterest(handler);
            manager.Notify(this, new Ping { Value = 3 }, true);
            Assert.Equal(3, received);
            manager.RemoveInterest(handler);
            manager.Notify(this, new Ping { Value = 3 }, true);
            Assert.Equal(3, received);
        }
    }
}
