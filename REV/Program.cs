/*
 * Sets up a per-user data folder, makes it the working directory, fills the shared container with
 * the application's components and user settings, and then runs the central presenter as the
 * WinForms message loop. Command-line arguments are made absolute before the working directory
 * changes. LoadSettings reads its XML files by relative name, so it must run after that change.
 * Any exception thrown during startup or while the loop runs ends up in one handler that logs it
 * to a file and shows a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SolvoTra.Process;
using Unity;
using Unity.Lifetime;
using REV.Interface;
using REV.UI;
using Application=System.Windows.Forms.Application;
using System.Xml.Serialization;
using EvriTec.Core;
using DevExpress.XtraEditors;
using System.Security.Permissions;

namespace SolvoTra
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [RegistryPermission(SecurityAction.Demand, Write = @"HKEY_CURRENT_USER\Software")]
        static void Main(string[] parameters)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string dataRootLocal = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\SolvoTra\REV";
            Directory.CreateDirectory(dataRootLocal);
            // The arguments are taken relative to where REV was started, before that changes.
            parameters = Array.ConvertAll(parameters, Path.GetFullPath);
            // From here on, relative names such as "UserSettings.xml" in LoadSettings resolve
            // inside the data folder.
            Directory.SetCurrentDirectory(dataRootLocal);

            try 
            { 
                new EvriTec.Core.Unity();

                EvriTec.UI.Core.Unity.Register(EvriTec.Core.Unity.UnityContainer, dataRootLocal);
                SolvoTra.Process.Unity.RegisterAll(EvriTec.Core.Unity.UnityContainer);
                // Settings and ReleaseConfig are registered here, before the presenter is
                // resolved, so the presenter and its dependencies can receive them.
                LoadSettings(EvriTec.Core.Unity.UnityContainer);

                var centralPresenter = EvriTec.Core.Unity.UnityContainer.Resolve<ICentralPresenter>();
                StartupWithParameters(centralPresenter,parameters);
                centralPresenter.Present();
                // The presenter must also be an ApplicationContext; if it is not, the cast throws
                // and control reaches the catch below.
                Application.Run((ApplicationContext)centralPresenter); // synchronous

                EvriTec.Core.Logging.SetupLogger(EvriTec.Core.Unity.UnityContainer, dataRootLocal); // reset logging since settings are properly loaded
                EvriTec.Core.Logging.Instance.Debug("Closing Rev Normally.");
            }
            catch (Exception error)
            {
                // A file logger is set up here because the failure may have happened before the
                // SetupLogger call at the end of the try block ran.
                EvriTec.Core.Logging.SetupFileLogger(dataRootLocal);
                MessageBox.Show("Exiting Rev REV.\n Check log file " + dataRootLocal + @"\logs\logfile.log"+ "\n\n" + error.Message);
                EvriTec.Core.Logging.Instance.ErrorException("REV failed to execute.\n", error);
            }
        }

        private static void StartupWithParameters(ICentralPresenter centralPresenter, string[] parameters)
        {
            // Only a single argument ending in ".model" opens a model, and EndsWith here is
            // case-sensitive, so "a.MODEL" or two arguments start REV with nothing open.
            if (parameters.Length == 1)
            {
                string modelFile = parameters[0];
                if (modelFile.EndsWith(".model"))
                {
                    centralPresenter.OpenModelOnStartup(modelFile);
                }
            }
        }

        /// <summary>
        /// Registers one Settings and one ReleaseConfig singleton, each deserialized from its XML
        /// file when that file exists and otherwise resolved from the container. If any step fails,
        /// both are replaced by fresh default instances, including one that had already loaded.
        /// </summary>
        private static void LoadSettings(UnityContainer unity)
        {
            try
            {
                if (File.Exists("UserSettings.xml")== false)
                {
                    Settings settings = unity.Resolve<Settings>();
                    unity.RegisterInstance<Settings>(settings, new ContainerControlledLifetimeManager());
                }
                else
                {
                    using (FileStream fs = File.OpenRead("UserSettings.xml"))
                    {
                        XmlSerializer p = new XmlSerializer(typeof(Settings));
                        Settings settings = p.Deserialize(fs) as Settings;
                        unity.RegisterInstance<Settings>(settings, new ContainerControlledLifetimeManager()); 
                    }
                }

                if (File.Exists("ReleaseConfig.xml") == true)
                {
                    try
                    {
                        using (FileStream fs = File.OpenRead("ReleaseConfig.xml"))
                        {
                            XmlSerializer p = new XmlSerializer(typeof(ReleaseConfig));
                            ReleaseConfig releaseConfig = p.Deserialize(fs) as ReleaseConfig;
                            unity.RegisterInstance<ReleaseConfig>(releaseConfig, new ContainerControlledLifetimeManager());
                        }
                    }
                    catch (Exception)
                    {
                        // Rethrowing sends a broken ReleaseConfig.xml to the outer catch, which
                        // falls back to defaults.
                        throw;
                    }
                }
                else
                {
                    ReleaseConfig releaseConfig = unity.Resolve<ReleaseConfig>();
                    unity.RegisterInstance<ReleaseConfig>(releaseConfig, new ContainerControlledLifetimeManager());
                }
            }
            catch
            {
                // This registration replaces any Settings instance registered earlier in the try
                // block.
                unity.RegisterInstance<Settings>(new Settings(), new ContainerControlledLifetimeManager()); 
                unity.RegisterInstance<ReleaseConfig>(new ReleaseConfig(), new ContainerControlledLifetimeManager());
            }
        }
    }
}
