/*
 * Opens the pitch remapper dialog and, when the user confirms, exports remapped files for the
 * chosen master and slave ramps. Present does all the work. The output folder and the
 * edge-clipping choice come from Settings, and any failure is logged instead of being thrown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolvoTra.Core.Process;
using SolvoTra.Forms;
using Unity;
using NLog;
using EvriTec.Core.Services;

namespace SolvoTra.Presenter
{
    class ReMapperPresenter : IReMapperPresenter
    {
        #region Unity

        [Dependency]
        public Logger Logger { get; set; }

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public Settings Settings { get; set; }

        #endregion

        #region Implementation of IPresenter
        public void Initialize()
        {
        }
        #endregion

        #region Implementation of IReMapperPresenter
        public void Present()
        {
            try
            {
                ReMapperControl reMapperControl = UnityContainer.Resolve<ReMapperControl>();
                // Export runs only when the dialog closes with OK, and the dialog is disposed
                // afterwards whether or not the user confirmed.
                if (reMapperControl.ShowDialog() == DialogResult.OK)
                {
                    var masterSlavePitchRemapper = UnityContainer.Resolve<MasterSlavePitchRemapper>();
                    // The stored folder gets a trailing backslash added before it is passed, so
                    // the remapper receives a path that already ends in a separator.
                    masterSlavePitchRemapper.ExportRemappedFiles(reMapperControl.MasterRamp,
                            reMapperControl.SlaveRamps.ToArray(), Settings.LastFolderPitchRemapper + "\\", Settings.ClipEdgesWithRemapper);
                }
                reMapperControl.Dispose();
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to present Pitch Remapper", ex);
            }
        }

        public bool SelectMaster(string filename)
        {
            return true;
        }

        public bool SelectSlave(string filename)
        {
            return true;
        }

        public void Run()
        {
            
        }

        #endregion
    }
}
