using System.Threading;
using System.Windows.Forms;
using REV.Interface;
using SolvoTra.Presenter;
using Unity;
using Unity.Lifetime;

namespace SolvoTra.Process
{
    /// <summary>
    /// Registers the program's presenters and dialogs (Program.Main calls this after
    /// EvriTec.UI.Core.Unity.Register and before LoadSettings).
    /// </summary>
    public class Unity
    {
        public static void RegisterAll(UnityContainer container)
        {
            // NotificationManager keeps SynchronizationContext.Current of each interest it
            // registers, and the presenters register theirs when they are resolved, before any
            // Control has installed the WinForms context.
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }

            container.RegisterType<IMainDialog, MainDialog>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICentralPresenter, CentralPresenter>(new ContainerControlledLifetimeManager());
            container.RegisterType<IModelPresenter, ModelPresenter>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISimulationPresenter, SimulationPresenter>(new ContainerControlledLifetimeManager());
            container.RegisterType<IReMapperPresenter, ReMapperPresenter>();
            container.RegisterInstance<VehicleControlDataList>(new VehicleControlDataList(), new ContainerControlledLifetimeManager());
        }
    }
}
