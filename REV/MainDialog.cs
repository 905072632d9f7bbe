/*
 * The application's main window: a form with Analysis, Model and Simulation tabs whose services
 * Unity injects as properties, after which OnSetup builds up child controls, embeds the spectrum
 * view and control panel into the bottom split container, and loads settings into the controls.
 * Initialize then supplies the central presenter, and most user actions are forwarded to it or
 * broadcast through NotificationManager. The expected order is construction, injection with
 * OnSetup, Initialize, then the Shown event; handlers that call Presenter without a null check
 * would throw before Initialize. DisplayPartialDoc pushes a document into the bindings and views,
 * and Lockdown disables editing controls while no document is open.
 */
using System;
using System.Diagnostics;
using System.IO;
using SolvoTra.Core;
using SolvoTra.Data.Messages;
using SolvoTra.Drawing;
using SolvoTra.Forms;
using SolvoTra.Forms.OpenDialog;
using SolvoTra.Presenter;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Unity;
using NLog;
using EvriTec.Core;
using EvriTec.Core.Services;
using REV;
using REV.Interface;

namespace SolvoTra
{
    public partial class MainDialog : System.Windows.Forms.Form, IMainDialog
    {
        /// <summary>
        /// Backing field for Lockdown; read back by the getter only.
        /// </summary>
        private bool _lockdown;

        public MainDialog()
        {
            InitializeComponent();
            // Both harmonic track bars are limited to 1..Constants.KMaxHarmonicToTrack here, after
            // InitializeComponent, because the designer only binds them to MinimumPartialTracking
            // and MaximumPartialTracking and leaves their range at the control defaults.
            trackBarControlMinPartial.Properties.Maximum = Constants.KMaxHarmonicToTrack;
            trackBarControlMaxPartial.Properties.Maximum = Constants.KMaxHarmonicToTrack;
            trackBarControlMinPartial.Properties.Minimum = 1;
            trackBarControlMaxPartial.Properties.Minimum = 1;
        }

        /// <summary>
        /// The [Dependency] properties are filled by Unity after the constructor returns, so they
        /// are still null inside the constructor and are first usable in OnSetup.
        /// </summary>
        [Dependency]
        public Settings Settings { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public PaintCoordinator PaintCoordinator { get; set; }

        [Dependency]
        public IDelayedReactionManager DelayedReactionManager { get; set; }
        
        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        [Dependency]
        public REV.UI.ToolTipHelper ToolTipHelper { get; set; }

        [Dependency]
        public ReleaseConfig ReleaseConfig { get; set; }

        #region IMainDialog Members
        
        public IPartialsDisplay PartialDisplay
        {
            get { return partialsDisplay1; }
        }

        public SpectrumPhaseView SpectrumPhaseView { get; set; }

        public ControlPanel ControlPanel { get; private set; }

        /// <summary>
        /// Creates a default-constructed control, adds it to the given collection and returns it so
        /// the caller can dock it and let Unity build it up.
        /// </summary>
        private TType EmbedControl<TType>(System.Windows.Forms.Control.ControlCollection controls)
            where TType : System.Windows.Forms.Control, new()
        {
            var control = new TType();
            controls.Add(control);
            return control;
        }

        /// <summary>
        /// Marked [InjectionMethod], so Unity calls it once the dependency properties are set; it
        /// reads Settings, UnityContainer and ToolTipHelper directly.
        /// </summary>
        [InjectionMethod]
        public void OnSetup()
        {
            UnityContainer.BuildUp(partialsDisplay1);
            UpdateTaggingButtonText();

            if (!DesignMode)
            {
                // SpectrumPhaseView and ControlPanel exist only at run time; in design mode these
                // properties stay null.
                SpectrumPhaseView = EmbedControl<SpectrumPhaseView>(splitContainerControl1.Panel2.Controls);
                SpectrumPhaseView.Dock = System.Windows.Forms.DockStyle.Fill;
                UnityContainer.BuildUp(SpectrumPhaseView);

                // Replaces the designer's type placeholder with the live Settings instance, so the
                // three option check boxes read and write it.
                bindingSourceSettings.DataSource = Settings;
                ControlPanel = EmbedControl<ControlPanel>(splitContainerControl1.Panel1.Controls);
                ControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                UnityContainer.BuildUp(ControlPanel);

                UnityContainer.BuildUp(SimulationControl);

                // Settings.Contrast is a fraction of the track bar's range; for example 0.5 with a
                // maximum of 10 gives position 5, and the change handler divides back to 0.5.
                trackBarControlContrast.Value = (int)(Settings.Contrast*trackBarControlContrast.Properties.Maximum);
                comboBoxEditWindowSize.Properties.Items.AddRange(Constants.KWindowSizes);
                comboBoxEditWindowSize.SelectedItem = Constants.KDefaultWindowSize;

                // Checking one item runs its CheckedChanged handler, which unchecks the other, so
                // exactly one ramp mode is selected at start.
                if (Settings.AccelerationDecomp)
                {
                    barCheckItemAccelRamp.Checked = true;
                }
                else
                {
                    barCheckItemTimebasedRamp.Checked = true;
                }
            }

            ToolTipHelper.ToolTipController = toolTipController1;
        }

        #endregion

        [Dependency]
        public Logger Logger { get; set; }

        /// <summary>
        /// Routes log output into the rich text box, then calls Presenter, so Initialize must have
        /// run before the form is shown.
        /// </summary>
        private void Main_Shown(object sender, System.EventArgs e)
        {
            Logging.SetRichTextLogger(richTextBoxLog, this, Directory.GetCurrentDirectory());
            Presenter.OnMainDialogShown();
        }

        private ICentralPresenter Presenter { get; set; }
        /// <summary>
        /// Builds up SpectrumPhaseView, which OnSetup creates, and SimulationControl again before
        /// storing the presenter and passing it on to the partials display.
        /// </summary>
        public void Initialize(ICentralPresenter centralPresenter)
        {
            UnityContainer.BuildUp(SpectrumPhaseView);
            UnityContainer.BuildUp(SimulationControl);

            Presenter = centralPresenter;
            PartialDisplay.Initialize(centralPresenter);
        }

        public ISimulationControl SimulationControl
        {
            get { return simulationControl1; }
        }

        public IModelControl ModelControl
        {
            get { return modelControl1; }
        }

        /// <summary>
        /// A null document clears the property bindings and the spectrum view and locks the editing
        /// controls. Otherwise the form unlocks, and null Properties or CompileOptions leave the
        /// controls showing their previous values.
        /// </summary>
        public void DisplayPartialDoc(SolvoTra.Core.Data.PartialDocument document)
        {
            if (document == null)
            {
                bindingSourceProperties.Clear();
                SpectrumPhaseView.DisplayPartialDoc(null);
                Lockdown = true;
                return;
            }

            Lockdown = false;
            if (document.Properties != null)
            {
                bindingSourceProperties.DataSource = document.Properties;   
            }

            if (document.CompileOptions != null)
            {
                compileOptionsControl1.SetCompileOptions(document.CompileOptions);
            }
            
            // Setting the combo raises SelectedIndexChanged, which writes the value back into
            // Presenter.PartialDocument when one is set.
            comboBoxEditWindowSize.SelectedItem = document.WindowSize;
            SpectrumPhaseView.DisplayPartialDoc(document);

            if (document.Properties != null)
            {
                floatTrackerGrainPhase.FloatValue = document.Properties.GrainPhase;
            }
        }

        public CompileOptionsControl CompileOptionsControl
        {
            get { return compileOptionsControl1; }
        }

        /// <summary>
        /// ResetBindings(false) makes every control bound to bindingSourceProperties re-read its
        /// value, for changes made to Properties outside the form.
        /// </summary>
        public void RefreshDataSource()
        {
            bindingSourceProperties.ResetBindings(false);
        }

        /// <summary>
        /// Runs the save handler directly; it ignores both arguments, so nulls are accepted.
        /// </summary>
        public void ForceClickSave()
        {
            simpleButtonSavePartialDoc_Click(null, null);
        }

        public void ActivateSimulationTab()
        {
            xtraTabControlModel2.SelectedTabPage = xtraTabPageSimulation;
        }

        public void ActivateModelTab()
        {
            xtraTabControlModel2.SelectedTabPage = xtraTabPageModel;
        }

        /// <summary>
        /// Setting true disables the partials display, the side panel, the bottom panel and the
        /// Tools menu. Export is enabled only when ReleaseConfig.UnlockExport is set and the form
        /// is unlocked; otherwise it is always disabled.
        /// </summary>
        public bool Lockdown
        {
            get { return _lockdown; }
            set
            {
                _lockdown = value;
                partialsDisplay1.Enabled = !value;
                navBarControl1.Enabled = !value;
                panelControlBottom.Enabled = !value;
                barSubItemtoolMenu.Enabled = !value;

                if (ReleaseConfig.UnlockExport)
                {
                    barButtonItemExportPartial.Enabled = !value;
                }
                else
                {
                    barButtonItemExportPartial.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Any page other than the three known ones is reported as Partials (the analysis tab).
        /// </summary>
        public CurrentView CurrentView
        {
            get
            {
                if (xtraTabControlModel2.SelectedTabPage == xtraTabPageAnalysis)
                {
                    return CurrentView.Partials;
                }

                if (xtraTabControlModel2.SelectedTabPage == xtraTabPageModel)
                {
                    return CurrentView.Model;
                }

                if (xtraTabControlModel2.SelectedTabPage == xtraTabPageSimulation)
                {
                    return CurrentView.Simulation;
                }

                return CurrentView.Partials;
            }
        }

        /// <summary>
        /// Explicit interface members forward to the Form's own methods, so callers holding only
        /// IMainDialog can use them.
        /// </summary>
        System.Windows.Forms.DialogResult IMainDialog.ShowDialog()
        {
            return ShowDialog();
        }

        bool IMainDialog.Focus()
        {
            return Focus();
        }

        void IMainDialog.Close()
        {
            Close();
        }

        #region File Operations

        /// <summary>
        /// The wav dialog is disposed on both branches. LastOpenedWaveFile is stored before the
        /// presenter loads the file, so the next dialog starts in that folder even if loading
        /// fails.
        /// </summary>
        private void simpleButtonNewPartialDoc_Click(object sender, ItemClickEventArgs e)
        {
            var openDialog = new OpenWavFileDialog();

            if (!string.IsNullOrEmpty(Settings.LastOpenedWaveFile))
            {
                openDialog.FileDlgInitialDirectory = Path.GetDirectoryName(Settings.LastOpenedWaveFile);
            }

            openDialog.FileDlgFilter = "Wave File(*.wav,*.aif)|*.wav;*.aif";
            openDialog.FileDlgRestoreDirectory = true;
            openDialog.FileDlgCaption = "Open Files";

            if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = openDialog.FileDlgFileName;
                int windowSize = openDialog.WindowSize;
                Settings.LastOpenedWaveFile = fileName;
                openDialog.Dispose();

                Presenter.OnNewDocument(fileName, windowSize);
            }
            else
            {
                openDialog.Dispose();
            }
        }

        /// <summary>
        /// Does nothing when no document is open. The dialog starts in the folder of the document's
        /// current FileName and proposes Properties.Name as the file name.
        /// </summary>
        private void simpleButtonSavePartialDoc_Click(object sender, ItemClickEventArgs e)
        {
            if (Presenter.PartialDocument == null)
            {
                return;
            }
            var saveFile = new System.Windows.Forms.SaveFileDialog();

            if (!string.IsNullOrEmpty(Presenter.PartialDocument.FileName))
            {
                saveFile.InitialDirectory = Path.GetDirectoryName(Presenter.PartialDocument.FileName);
            }

            saveFile.Filter = "Partial File|*.partial";
            saveFile.FileName = Presenter.PartialDocument.Properties.Name;
            saveFile.RestoreDirectory = true;
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Presenter.OnSaveDocument(saveFile.FileName);
            }
            saveFile.Dispose();
        }

        private void simpleButtonOpenPartialDoc_Click(object sender, ItemClickEventArgs e)
        {
            var openFile = new System.Windows.Forms.OpenFileDialog();
            if (!string.IsNullOrEmpty(Settings.LastOpenedPartialsFile))
            {
                // GetFullPath resolves a relative stored path against the current directory before
                // the folder is extracted.
                openFile.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(Settings.LastOpenedPartialsFile));
            }

            openFile.Filter = "Partial File|*.partial";
            openFile.RestoreDirectory = true;
            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Presenter.OnOpenDocument(openFile.FileName);
            }
            openFile.Dispose();
        }

        #endregion

        #region Partial Controls

        private void simpleButtonGranularDecomp_Click(object sender, System.EventArgs e)
        {
            Presenter.OnGranularDecomp();    
        }

        private void trackBarControlMaxPartial_EditValueChanged(object sender, System.EventArgs e)
        {
            PartialDisplay.RePaint(eUpdateLayer.Everything);
        }

        private void trackBarControlMinPartial_EditValueChanged(object sender, System.EventArgs e)
        {
            PartialDisplay.RePaint(eUpdateLayer.Everything);
        }

        /// <summary>
        /// Keeps the two ramp items mutually exclusive: unchecking one checks the other. Each
        /// assignment to the other item raises its own handler, which sets this one to the opposite
        /// state, leaving the pair and Settings.AccelerationDecomp in agreement.
        /// </summary>
        private void barCheckItemAccelRamp_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (barCheckItemAccelRamp.Checked)
            {
                barCheckItemTimebasedRamp.Checked = false;
                Settings.AccelerationDecomp = true;
                return;
            }
            barCheckItemTimebasedRamp.Checked = true;
            Settings.AccelerationDecomp = false;
        }

        /// <summary>
        /// Mirror of the acceleration handler with the roles swapped.
        /// </summary>
        private void barCheckItemTimebasedRamp_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (barCheckItemTimebasedRamp.Checked)
            {
                Settings.AccelerationDecomp = false;
                barCheckItemAccelRamp.Checked = false;
                return;
            }
            Settings.AccelerationDecomp = true;
            barCheckItemAccelRamp.Checked = true;
        }

        private void barButtonItem4_ItemClick(object sender, ItemClickEventArgs e)
        {
            Presenter.ClosePartialDocument();
        }


        private void barButtonItemMasterSlaveRemapper_ItemClick(object sender, ItemClickEventArgs e)
        {
          Presenter.LaunchMasterSlaveRemapper();
        }
        #endregion

        /// <summary>
        /// Runs before every tab change. It announces the switch and drops pending work in
        /// PaintCoordinator's queue.
        /// </summary>
        private void xtraTabControlModel2_Selecting(object sender, DevExpress.XtraTab.TabPageCancelEventArgs e)
        {
            NotificationManager.Notify(this, new SwitchingTabMenu(), true);
            PaintCoordinator.ClearQueue();
        }

        private void trackBarControlContrast_EditValueChanged(object sender, System.EventArgs e)
        {
            // Maps the position back to a 0..1 fraction; for example 3 of a maximum 10 gives 0.3,
            // which is saved to Settings immediately.
            float contrast = (float) trackBarControlContrast.Value/(float) trackBarControlContrast.Properties.Maximum;
            Settings.Contrast = contrast;

            var changed = new ChangeContrast {Contrast = contrast};

            // The ChangeContrast message is not sent directly; it is handed to
            // DelayedReactionManager wrapped in a DelayMessage of 200.
            DelayedReactionManager.OnRegisterNotificationCallback(
                this, new DelayMessage(200, changed), true);
        }

        private void barButtonItemAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            var about = new AboutDialog();
            about.ShowDialog(this);
        }

        /// <summary>
        /// Starts tagging in whichever mode Settings.TaggingType currently holds.
        /// </summary>
        private void simpleButtonSelectHarmonics_Click(object sender, System.EventArgs e)
        {
            NotificationManager.Notify(this, new StartTagging(Settings.TaggingType), false);
        }

        /// <summary>
        /// For "auto" or "manual", the drop-down button shows that mode's caption and its popup
        /// lists only the other mode. Any other value leaves the button and menu unchanged.
        /// </summary>
        private void UpdateTaggingButtonText()
        {
            if (Settings.TaggingType == "auto")
            {
                dropDownButtonTagHarmonics.Text = barButtonItemAutoTagHarmonics.Caption;
                barButtonItemManullyTag.Visibility = BarItemVisibility.Always;
                barButtonItemAutoTagHarmonics.Visibility = BarItemVisibility.Never;
            }
            else if (Settings.TaggingType == "manual")
            {
                dropDownButtonTagHarmonics.Text = barButtonItemManullyTag.Caption;
                barButtonItemAutoTagHarmonics.Visibility = BarItemVisibility.Always;
                barButtonItemManullyTag.Visibility = BarItemVisibility.Never;
            }
        }

        /// <summary>
        /// The clicked item's Tag, "manual" or "auto" as set in the designer, becomes the tagging
        /// type; the button is relabelled and tagging starts at once.
        /// </summary>
        private void barButtonItemTag_ItemClick(object sender, ItemClickEventArgs e)
        {
            Settings.TaggingType = e.Item.Tag.ToString();
            UpdateTaggingButtonText();
            simpleButtonSelectHarmonics_Click(sender, null);
        }

        /// <summary>
        /// Suppresses every tooltip popup and shows its text in the read-only status bar instead.
        /// </summary>
        private void toolTipController1_BeforeShow(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
        {
            e.Show = false;
            textEditStatusBar.Text = e.ToolTip;
        }

        private void barButtonItemExportPartial_ItemClick(object sender, ItemClickEventArgs e)
        {
            Presenter.OnClickExport();
        }

        private void floatTrackerGrainPhase_FloatValueChanged(object sender, System.EventArgs e)
        {
            NotificationManager.Notify(this, new ChangeGrainPhase
                                                 {
                                                     Phase = floatTrackerGrainPhase.FloatValue
                                                 }, false);
        }

        private void barButtonItemQuickStartGuide_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The guide is expected next to the executable; Process.Start opens it with the
            // program associated with PDF files, and a missing file produces a message box
            // instead.
            var pdfDocument = System.Windows.Forms.Application.StartupPath + @"\REVQuickstartGuide.pdf";

            if (File.Exists(pdfDocument))
            {
                System.Diagnostics.Process.Start(pdfDocument);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Failed to find help file at {0}", pdfDocument), "Failed to find help file");
            }
        }

        private void barButtonItemExportGrains_ItemClick(object sender, ItemClickEventArgs e)
        {
            Presenter.OnSaveGrains();
        }

        private void comboBoxEditWindowSize_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Ignored until a presenter and document exist, which also covers the default
            // selection made in OnSetup before Initialize. The unboxing cast requires the selected
            // item to be an int.
            if (Presenter != null && Presenter.PartialDocument != null)
            {
                Presenter.PartialDocument.WindowSize = (int) comboBoxEditWindowSize.SelectedItem;
            }
        }

        private void navBarGroupControlContainer3_Click(object sender, System.EventArgs e)
        {
        }
    }
}
