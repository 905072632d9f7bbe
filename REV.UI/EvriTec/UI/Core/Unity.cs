using System.Threading;
using System.Windows.Forms;
using Unity;
using Unity.Lifetime;
using REV;
using REV.UI;

namespace EvriTec.UI.Core
{
    /// <summary>
    /// Registers the services the UI layer shares: the logger, the paint coordinator and the
    /// tooltip helper, which the tooltip extension fills with every control the container builds.
    /// </summary>
    public static class Unity
    {
        public static void Register(IUnityContainer container, string folder)
        {
            // Notification callbacks post to the context captured when interest is registered,
            // which happens before any control exists.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }

            EvriTec.Core.Logging.SetupLogger(container, folder);
            container.RegisterType<PaintCoordinator>(new ContainerControlledLifetimeManager());

            var toolTipHelper = new ToolTipHelper();
            container.RegisterInstance(toolTipHelper);
            container.AddExtension(new ToolTipContainerExtension(toolTipHelper));
        }
    }
}
