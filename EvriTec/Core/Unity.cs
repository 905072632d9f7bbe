/*
 * Builds the dependency container and registers the notification and delayed-reaction services in
 * it. The container is kept in a static property, so the one from the most recently constructed
 * instance is the shared one.
 */
using System;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;
using EvriTec.Core.Services;

namespace EvriTec.Core
{
    public class Unity
    {
        static UnityContainer _unityContainer;

        public Unity()
        {
            UnityContainer = new UnityContainer();

            Register();
        }

        public static UnityContainer UnityContainer
        {
            get { return Unity._unityContainer; }
            set
            {
                Unity._unityContainer = value;
            }
        }

        public void Register()
        {
            try
            {
                UnityContainer.RegisterInstance<IUnityContainer>(UnityContainer, new ContainerControlledLifetimeManager());
                UnityContainer.RegisterInstance<List<NotificationManager.Topic>>("Topics", new List<NotificationManager.Topic>());
                // NotificationManager has no lifetime manager, so each resolve creates a new one,
                // and all of them share the "Topics" list above.
                UnityContainer.RegisterType<INotificationManager, NotificationManager>();

                // Must come after the two registrations above, because resolving injects
                // INotificationManager and runs SetupTimer. Any exception in this block is caught
                // and dropped, leaving only the registrations made before it.
                var delayManager = UnityContainer.Resolve<DelayedReactionManager>();
                UnityContainer.RegisterInstance<IDelayedReactionManager>(delayManager, new ContainerControlledLifetimeManager());


            }
            catch (Exception e)
            {

            }
        }
    }
}
