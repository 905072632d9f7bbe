namespace SolvoTra
{
    partial class MainDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDialog));
            this.bindingSourceProperties = new System.Windows.Forms.BindingSource(this.components);
            this.popupMenuGranularDecomp = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barCheckItemAccelRamp = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItemTimebasedRamp = new DevExpress.XtraBars.BarCheckItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItemAccelRamp = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemTimebasedRamp = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemManullyTag = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAutoTagHarmonics = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemTextEditStatusText = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.dropDownButtonTagHarmonics = new DevExpress.XtraEditors.DropDownButton();
            this.popupMenuHarmonicTaggings = new DevExpress.XtraBars.PopupMenu(this.components);
            this.xtraTabControlModel2 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPageAnalysis = new DevExpress.XtraTab.XtraTabPage();
            this.panelControlAnalysisPanel = new DevExpress.XtraEditors.PanelControl();
            this.partialsDisplay1 = new SolvoTra.PartialsDisplay();
            this.navBarControl1 = new DevExpress.XtraNavBar.NavBarControl();
            this.navBarGroup1 = new DevExpress.XtraNavBar.NavBarGroup();
            this.navBarGroupControlContainer2 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.trackBarControlContrast = new DevExpress.XtraEditors.TrackBarControl();
            this.checkEdit2 = new DevExpress.XtraEditors.CheckEdit();
            this.bindingSourceSettings = new System.Windows.Forms.BindingSource(this.components);
            this.checkEditTrackGrain = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
            this.navBarGroupControlContainer1 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.comboBoxEditWindowSize = new DevExpress.XtraEditors.ComboBoxEdit();
            this.simpleButtonGranularDecomp = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.textEdit1 = new DevExpress.XtraEditors.TextEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.trackBarControlMaxPartial = new DevExpress.XtraEditors.TrackBarControl();
            this.trackBarControlMinPartial = new DevExpress.XtraEditors.TrackBarControl();
            this.navBarGroupControlContainer3 = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.floatTrackerGrainPhase = new REV.UI.FloatTracker();
            this.compileOptionsControl1 = new SolvoTra.Forms.CompileOptionsControl();
            this.navBarGroup2 = new DevExpress.XtraNavBar.NavBarGroup();
            this.navBarGroupPostProcess = new DevExpress.XtraNavBar.NavBarGroup();
            this.panelControlBottom = new DevExpress.XtraEditors.PanelControl();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.xtraTabPageModel = new DevExpress.XtraTab.XtraTabPage();
            this.modelControl1 = new SolvoTra.Forms.ModelControl();
            this.xtraTabPageSimulation = new DevExpress.XtraTab.XtraTabPage();
            this.simulationControl1 = new SolvoTra.Forms.SimulationControl();
            this.richTextBoxLog = new System.Windows.Forms.RichTextBox();
            this.barManager2 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barSubItemFileMenu = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemExportPartial = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItemtoolMenu = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItemMasterSlaveRemapper = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemExportGrains = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem3 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItemAbout = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemQuickStartGuide = new DevExpress.XtraBars.BarButtonItem();
            this.textEditStatusBar = new DevExpress.XtraEditors.TextEdit();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuGranularDecomp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditStatusText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuHarmonicTaggings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControlModel2)).BeginInit();
            this.xtraTabControlModel2.SuspendLayout();
            this.xtraTabPageAnalysis.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlAnalysisPanel)).BeginInit();
            this.panelControlAnalysisPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).BeginInit();
            this.navBarControl1.SuspendLayout();
            this.navBarGroupControlContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlContrast.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTrackGrain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            this.navBarGroupControlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditWindowSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMaxPartial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMaxPartial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMinPartial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMinPartial.Properties)).BeginInit();
            this.navBarGroupControlContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.floatTrackerGrainPhase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.floatTrackerGrainPhase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).BeginInit();
            this.panelControlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.xtraTabPageModel.SuspendLayout();
            this.xtraTabPageSimulation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStatusBar.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // bindingSourceProperties
            // 
            this.bindingSourceProperties.DataSource = typeof(SolvoTra.Core.Data.Properties);
            // 
            // popupMenuGranularDecomp
            // 
            this.popupMenuGranularDecomp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemAccelRamp),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemTimebasedRamp)});
            this.popupMenuGranularDecomp.Manager = this.barManager1;
            this.popupMenuGranularDecomp.Name = "popupMenuGranularDecomp";
            // 
            // barCheckItemAccelRamp
            // 
            this.barCheckItemAccelRamp.Caption = "Acceleration/Deceleration Ramp";
            this.barCheckItemAccelRamp.Id = 2;
            this.barCheckItemAccelRamp.Name = "barCheckItemAccelRamp";
            this.barCheckItemAccelRamp.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemAccelRamp_CheckedChanged);
            // 
            // barCheckItemTimebasedRamp
            // 
            this.barCheckItemTimebasedRamp.Caption = "Timebased track";
            this.barCheckItemTimebasedRamp.Id = 3;
            this.barCheckItemTimebasedRamp.Name = "barCheckItemTimebasedRamp";
            this.barCheckItemTimebasedRamp.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemTimebasedRamp_CheckedChanged);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemAccelRamp,
            this.barButtonItemTimebasedRamp,
            this.barCheckItemAccelRamp,
            this.barCheckItemTimebasedRamp,
            this.barButtonItemManullyTag,
            this.barButtonItemAutoTagHarmonics,
            this.barEditItem1});
            this.barManager1.LayoutVersion = "1";
            this.barManager1.MaxItemId = 9;
            this.barManager1.RegistryPath = "SolvoTra\\REV";
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemTextEditStatusText});
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1248, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 993);
            this.barDockControlBottom.Size = new System.Drawing.Size(1248, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 993);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1248, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 993);
            // 
            // barButtonItemAccelRamp
            // 
            this.barButtonItemAccelRamp.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItemAccelRamp.Caption = "Acceleration/Deceleration Ramp";
            this.barButtonItemAccelRamp.DropDownControl = this.popupMenuGranularDecomp;
            this.barButtonItemAccelRamp.Id = 0;
            this.barButtonItemAccelRamp.Name = "barButtonItemAccelRamp";
            // 
            // barButtonItemTimebasedRamp
            // 
            this.barButtonItemTimebasedRamp.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItemTimebasedRamp.Caption = "Time based Ramp";
            this.barButtonItemTimebasedRamp.Id = 1;
            this.barButtonItemTimebasedRamp.Name = "barButtonItemTimebasedRamp";
            // 
            // barButtonItemManullyTag
            // 
            this.barButtonItemManullyTag.Caption = "Manually tag harmonics";
            this.barButtonItemManullyTag.Id = 4;
            this.barButtonItemManullyTag.Name = "barButtonItemManullyTag";
            this.barButtonItemManullyTag.Tag = "manual";
            this.barButtonItemManullyTag.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTag_ItemClick);
            // 
            // barButtonItemAutoTagHarmonics
            // 
            this.barButtonItemAutoTagHarmonics.Caption = "Auto tag harmonics";
            this.barButtonItemAutoTagHarmonics.Id = 5;
            this.barButtonItemAutoTagHarmonics.Name = "barButtonItemAutoTagHarmonics";
            this.barButtonItemAutoTagHarmonics.Tag = "auto";
            this.barButtonItemAutoTagHarmonics.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItemAutoTagHarmonics.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTag_ItemClick);
            // 
            // barEditItem1
            // 
            this.barEditItem1.Caption = "Test Bar";
            this.barEditItem1.Edit = this.repositoryItemTextEditStatusText;
            this.barEditItem1.Id = 8;
            this.barEditItem1.Name = "barEditItem1";
            this.barEditItem1.Width = 1193;
            // 
            // repositoryItemTextEditStatusText
            // 
            this.repositoryItemTextEditStatusText.AutoHeight = false;
            this.repositoryItemTextEditStatusText.Name = "repositoryItemTextEditStatusText";
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // dropDownButtonTagHarmonics
            // 
            this.dropDownButtonTagHarmonics.Appearance.Font = new System.Drawing.Font("Impact", 10F);
            this.dropDownButtonTagHarmonics.Appearance.Options.UseFont = true;
            this.dropDownButtonTagHarmonics.DropDownControl = this.popupMenuHarmonicTaggings;
            this.dropDownButtonTagHarmonics.Location = new System.Drawing.Point(3, 44);
            this.dropDownButtonTagHarmonics.MenuManager = this.barManager1;
            this.dropDownButtonTagHarmonics.Name = "dropDownButtonTagHarmonics";
            this.dropDownButtonTagHarmonics.Size = new System.Drawing.Size(166, 23);
            this.dropDownButtonTagHarmonics.TabIndex = 10;
            this.dropDownButtonTagHarmonics.Text = "Auto tag harmonics";
            this.dropDownButtonTagHarmonics.ToolTip = "Tag the harmonic structure of the ramp in order to being tracking.";
            this.dropDownButtonTagHarmonics.Click += new System.EventHandler(this.simpleButtonSelectHarmonics_Click);
            // 
            // popupMenuHarmonicTaggings
            // 
            this.popupMenuHarmonicTaggings.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemManullyTag),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemAutoTagHarmonics)});
            this.popupMenuHarmonicTaggings.Manager = this.barManager1;
            this.popupMenuHarmonicTaggings.Name = "popupMenuHarmonicTaggings";
            // 
            // xtraTabControlModel2
            // 
            this.xtraTabControlModel2.Appearance.BackColor = System.Drawing.Color.DarkGray;
            this.xtraTabControlModel2.Appearance.Options.UseBackColor = true;
            this.xtraTabControlModel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControlModel2.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControlModel2.Name = "xtraTabControlModel2";
            this.xtraTabControlModel2.SelectedTabPage = this.xtraTabPageAnalysis;
            this.xtraTabControlModel2.Size = new System.Drawing.Size(1248, 879);
            this.xtraTabControlModel2.TabIndex = 9;
            this.xtraTabControlModel2.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPageAnalysis,
            this.xtraTabPageModel,
            this.xtraTabPageSimulation});
            this.xtraTabControlModel2.Selecting += new DevExpress.XtraTab.TabPageCancelEventHandler(this.xtraTabControlModel2_Selecting);
            // 
            // xtraTabPageAnalysis
            // 
            this.xtraTabPageAnalysis.Controls.Add(this.panelControlAnalysisPanel);
            this.xtraTabPageAnalysis.Name = "xtraTabPageAnalysis";
            this.xtraTabPageAnalysis.Size = new System.Drawing.Size(1242, 853);
            this.xtraTabPageAnalysis.Text = "Analysis";
            // 
            // panelControlAnalysisPanel
            // 
            this.panelControlAnalysisPanel.Controls.Add(this.partialsDisplay1);
            this.panelControlAnalysisPanel.Controls.Add(this.navBarControl1);
            this.panelControlAnalysisPanel.Controls.Add(this.panelControlBottom);
            this.panelControlAnalysisPanel.Controls.Add(this.barDockControl3);
            this.panelControlAnalysisPanel.Controls.Add(this.barDockControl4);
            this.panelControlAnalysisPanel.Controls.Add(this.barDockControl2);
            this.panelControlAnalysisPanel.Controls.Add(this.barDockControl1);
            this.panelControlAnalysisPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlAnalysisPanel.Location = new System.Drawing.Point(0, 0);
            this.panelControlAnalysisPanel.Name = "panelControlAnalysisPanel";
            this.panelControlAnalysisPanel.Size = new System.Drawing.Size(1242, 853);
            this.panelControlAnalysisPanel.TabIndex = 0;
            // 
            // partialsDisplay1
            // 
            this.partialsDisplay1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.partialsDisplay1.Location = new System.Drawing.Point(187, 24);
            this.partialsDisplay1.Logger = null;
            this.partialsDisplay1.Name = "partialsDisplay1";
            this.partialsDisplay1.NotificationManager = null;
            this.partialsDisplay1.PaintCoordinator = null;
            this.partialsDisplay1.Presenter = null;
            this.partialsDisplay1.Settings = null;
            this.partialsDisplay1.Size = new System.Drawing.Size(1053, 644);
            this.partialsDisplay1.TabIndex = 1;
            this.partialsDisplay1.ZoomRectangle = ((System.Drawing.RectangleF)(resources.GetObject("partialsDisplay1.ZoomRectangle")));
            // 
            // navBarControl1
            // 
            this.navBarControl1.ActiveGroup = this.navBarGroup1;
            this.navBarControl1.Controls.Add(this.navBarGroupControlContainer1);
            this.navBarControl1.Controls.Add(this.navBarGroupControlContainer2);
            this.navBarControl1.Controls.Add(this.navBarGroupControlContainer3);
            this.navBarControl1.Dock = System.Windows.Forms.DockStyle.Left;
            this.navBarControl1.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.navBarGroup2,
            this.navBarGroupPostProcess,
            this.navBarGroup1});
            this.navBarControl1.Location = new System.Drawing.Point(2, 24);
            this.navBarControl1.Name = "navBarControl1";
            this.navBarControl1.OptionsNavPane.ExpandedWidth = 180;
            this.navBarControl1.Size = new System.Drawing.Size(185, 644);
            this.navBarControl1.TabIndex = 4;
            this.navBarControl1.Text = "navBarControl1";
            // 
            // navBarGroup1
            // 
            this.navBarGroup1.Caption = "Options";
            this.navBarGroup1.ControlContainer = this.navBarGroupControlContainer2;
            this.navBarGroup1.Expanded = true;
            this.navBarGroup1.GroupClientHeight = 167;
            this.navBarGroup1.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.navBarGroup1.Name = "navBarGroup1";
            // 
            // navBarGroupControlContainer2
            // 
            this.navBarGroupControlContainer2.Controls.Add(this.labelControl4);
            this.navBarGroupControlContainer2.Controls.Add(this.trackBarControlContrast);
            this.navBarGroupControlContainer2.Controls.Add(this.checkEdit2);
            this.navBarGroupControlContainer2.Controls.Add(this.checkEditTrackGrain);
            this.navBarGroupControlContainer2.Controls.Add(this.checkEdit1);
            this.navBarGroupControlContainer2.Name = "navBarGroupControlContainer2";
            this.navBarGroupControlContainer2.Size = new System.Drawing.Size(177, 160);
            this.navBarGroupControlContainer2.TabIndex = 1;
            this.navBarGroupControlContainer2.Text = "Fit ramp to line";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(5, 74);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(42, 13);
            this.labelControl4.TabIndex = 15;
            this.labelControl4.Text = "Contrast";
            // 
            // trackBarControlContrast
            // 
            this.trackBarControlContrast.EditValue = null;
            this.trackBarControlContrast.Location = new System.Drawing.Point(-1, 93);
            this.trackBarControlContrast.MenuManager = this.barManager1;
            this.trackBarControlContrast.Name = "trackBarControlContrast";
            this.trackBarControlContrast.Size = new System.Drawing.Size(156, 45);
            this.trackBarControlContrast.TabIndex = 6;
            this.trackBarControlContrast.ToolTip = "Adjust the contrast of drawing of the partials. This can increase the ease with which you can identify the strong harmonics.";
            this.trackBarControlContrast.EditValueChanged += new System.EventHandler(this.trackBarControlContrast_EditValueChanged);
            // 
            // checkEdit2
            // 
            this.checkEdit2.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSourceSettings, "AutostartSynthAfterDecomp", true));
            this.checkEdit2.Location = new System.Drawing.Point(3, 49);
            this.checkEdit2.MenuManager = this.barManager1;
            this.checkEdit2.Name = "checkEdit2";
            this.checkEdit2.Properties.Caption = "Autostart after tracking";
            this.checkEdit2.Size = new System.Drawing.Size(159, 19);
            this.checkEdit2.TabIndex = 5;
            this.checkEdit2.ToolTip = "The ramp will start auditioning immediately after it is successfully tracked.";
            // 
            // bindingSourceSettings
            // 
            this.bindingSourceSettings.DataSource = typeof(SolvoTra.Settings);
            // 
            // checkEditTrackGrain
            // 
            this.checkEditTrackGrain.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSourceSettings, "TrackGrain", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkEditTrackGrain.Location = new System.Drawing.Point(3, 24);
            this.checkEditTrackGrain.MenuManager = this.barManager1;
            this.checkEditTrackGrain.Name = "checkEditTrackGrain";
            this.checkEditTrackGrain.Properties.Caption = "Snap cursor to Grain";
            this.checkEditTrackGrain.Size = new System.Drawing.Size(159, 19);
            this.checkEditTrackGrain.TabIndex = 1;
            this.checkEditTrackGrain.ToolTip = "When scrubbing along the drawing plane, the cursor will snap to the start of each grain.";
            // 
            // checkEdit1
            // 
            this.checkEdit1.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSourceSettings, "PlayBetweenMarker", true));
            this.checkEdit1.Location = new System.Drawing.Point(3, 3);
            this.checkEdit1.MenuManager = this.barManager1;
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = "Playback between Markers";
            this.checkEdit1.Size = new System.Drawing.Size(171, 19);
            this.checkEdit1.TabIndex = 0;
            this.checkEdit1.ToolTip = "When auditioning the sample <spacebar>, the playback will occur between the start and end markers only.";
            // 
            // navBarGroupControlContainer1
            // 
            this.navBarGroupControlContainer1.Controls.Add(this.comboBoxEditWindowSize);
            this.navBarGroupControlContainer1.Controls.Add(this.dropDownButtonTagHarmonics);
            this.navBarGroupControlContainer1.Controls.Add(this.simpleButtonGranularDecomp);
            this.navBarGroupControlContainer1.Controls.Add(this.labelControl3);
            this.navBarGroupControlContainer1.Controls.Add(this.textEdit1);
            this.navBarGroupControlContainer1.Controls.Add(this.labelControl5);
            this.navBarGroupControlContainer1.Controls.Add(this.labelControl2);
            this.navBarGroupControlContainer1.Controls.Add(this.labelControl1);
            this.navBarGroupControlContainer1.Controls.Add(this.trackBarControlMaxPartial);
            this.navBarGroupControlContainer1.Controls.Add(this.trackBarControlMinPartial);
            this.navBarGroupControlContainer1.Name = "navBarGroupControlContainer1";
            this.navBarGroupControlContainer1.Size = new System.Drawing.Size(177, 222);
            this.navBarGroupControlContainer1.TabIndex = 0;
            // 
            // comboBoxEditWindowSize
            // 
            this.comboBoxEditWindowSize.Location = new System.Drawing.Point(2, 198);
            this.comboBoxEditWindowSize.MenuManager = this.barManager1;
            this.comboBoxEditWindowSize.Name = "comboBoxEditWindowSize";
            this.comboBoxEditWindowSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditWindowSize.Size = new System.Drawing.Size(167, 20);
            this.comboBoxEditWindowSize.TabIndex = 11;
            this.comboBoxEditWindowSize.ToolTip = resources.GetString("comboBoxEditWindowSize.ToolTip");
            this.comboBoxEditWindowSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxEditWindowSize_SelectedIndexChanged);
            // 
            // simpleButtonGranularDecomp
            // 
            this.simpleButtonGranularDecomp.Appearance.Font = new System.Drawing.Font("Impact", 10F);
            this.simpleButtonGranularDecomp.Appearance.ForeColor = System.Drawing.Color.White;
            this.simpleButtonGranularDecomp.Appearance.Options.UseFont = true;
            this.simpleButtonGranularDecomp.Appearance.Options.UseForeColor = true;
            this.simpleButtonGranularDecomp.Location = new System.Drawing.Point(3, 73);
            this.simpleButtonGranularDecomp.Name = "simpleButtonGranularDecomp";
            this.simpleButtonGranularDecomp.Size = new System.Drawing.Size(166, 25);
            this.simpleButtonGranularDecomp.TabIndex = 2;
            this.simpleButtonGranularDecomp.Text = "Start Cycle Tracking";
            this.simpleButtonGranularDecomp.ToolTip = "Once the harmonic structure is tagged, begin tracking the ramp.";
            this.simpleButtonGranularDecomp.Click += new System.EventHandler(this.simpleButtonGranularDecomp_Click);
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(2, 0);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(27, 13);
            this.labelControl3.TabIndex = 10;
            this.labelControl3.Text = "Name";
            // 
            // textEdit1
            // 
            this.textEdit1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceProperties, "Name", true));
            this.textEdit1.Location = new System.Drawing.Point(3, 19);
            this.textEdit1.MenuManager = this.barManager1;
            this.textEdit1.Name = "textEdit1";
            this.textEdit1.Size = new System.Drawing.Size(166, 20);
            this.textEdit1.TabIndex = 3;
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(4, 182);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(59, 13);
            this.labelControl5.TabIndex = 1;
            this.labelControl5.Text = "Window size";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(2, 142);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(107, 13);
            this.labelControl2.TabIndex = 1;
            this.labelControl2.Text = "Max Harmonic to track";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(2, 107);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(103, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Min Harmonic to track";
            // 
            // trackBarControlMaxPartial
            // 
            this.trackBarControlMaxPartial.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSourceProperties, "MaximumPartialTracking", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.trackBarControlMaxPartial.EditValue = null;
            this.trackBarControlMaxPartial.Location = new System.Drawing.Point(-6, 149);
            this.trackBarControlMaxPartial.Name = "trackBarControlMaxPartial";
            this.trackBarControlMaxPartial.Size = new System.Drawing.Size(172, 45);
            this.trackBarControlMaxPartial.TabIndex = 0;
            this.trackBarControlMaxPartial.ToolTip = "Adjust the maximum harmonic to track.";
            this.trackBarControlMaxPartial.EditValueChanged += new System.EventHandler(this.trackBarControlMaxPartial_EditValueChanged);
            // 
            // trackBarControlMinPartial
            // 
            this.trackBarControlMinPartial.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSourceProperties, "MinimumPartialTracking", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.trackBarControlMinPartial.EditValue = null;
            this.trackBarControlMinPartial.Location = new System.Drawing.Point(-6, 117);
            this.trackBarControlMinPartial.MenuManager = this.barManager1;
            this.trackBarControlMinPartial.Name = "trackBarControlMinPartial";
            this.trackBarControlMinPartial.Size = new System.Drawing.Size(172, 45);
            this.trackBarControlMinPartial.TabIndex = 0;
            this.trackBarControlMinPartial.ToolTip = "Adjust the minimum harmonic to track if the recording is windy or subby.";
            this.trackBarControlMinPartial.EditValueChanged += new System.EventHandler(this.trackBarControlMinPartial_EditValueChanged);
            // 
            // navBarGroupControlContainer3
            // 
            this.navBarGroupControlContainer3.Controls.Add(this.labelControl6);
            this.navBarGroupControlContainer3.Controls.Add(this.floatTrackerGrainPhase);
            this.navBarGroupControlContainer3.Controls.Add(this.compileOptionsControl1);
            this.navBarGroupControlContainer3.Name = "navBarGroupControlContainer3";
            this.navBarGroupControlContainer3.Size = new System.Drawing.Size(177, 211);
            this.navBarGroupControlContainer3.TabIndex = 2;
            this.navBarGroupControlContainer3.Click += new System.EventHandler(this.navBarGroupControlContainer3_Click);
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(13, 149);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(29, 13);
            this.labelControl6.TabIndex = 6;
            this.labelControl6.Text = "Phase";
            this.labelControl6.ToolTip = "Adjusts the phase of the grains. Effects the zero crossing.";
            // 
            // floatTrackerGrainPhase
            // 
            this.floatTrackerGrainPhase.FloatValue = 0F;
            this.floatTrackerGrainPhase.Location = new System.Drawing.Point(7, 160);
            this.floatTrackerGrainPhase.MaxRange = 1F;
            this.floatTrackerGrainPhase.MenuManager = this.barManager1;
            this.floatTrackerGrainPhase.MinRange = 0F;
            this.floatTrackerGrainPhase.Name = "floatTrackerGrainPhase";
            this.floatTrackerGrainPhase.Properties.Maximum = 100;
            this.floatTrackerGrainPhase.Size = new System.Drawing.Size(162, 45);
            this.floatTrackerGrainPhase.TabIndex = 5;
            this.floatTrackerGrainPhase.ToolTip = "Adjusts the phase of the grains. Effects the zero crossing. Very subtle";
            this.floatTrackerGrainPhase.FloatValueChanged += new System.EventHandler(this.floatTrackerGrainPhase_FloatValueChanged);
            // 
            // compileOptionsControl1
            // 
            this.compileOptionsControl1.Location = new System.Drawing.Point(6, 3);
            this.compileOptionsControl1.Name = "compileOptionsControl1";
            this.compileOptionsControl1.Size = new System.Drawing.Size(162, 142);
            this.compileOptionsControl1.TabIndex = 4;
            // 
            // navBarGroup2
            // 
            this.navBarGroup2.Caption = "Analysis";
            this.navBarGroup2.ControlContainer = this.navBarGroupControlContainer1;
            this.navBarGroup2.Expanded = true;
            this.navBarGroup2.GroupClientHeight = 229;
            this.navBarGroup2.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.navBarGroup2.Name = "navBarGroup2";
            // 
            // navBarGroupPostProcess
            // 
            this.navBarGroupPostProcess.Caption = "Post Process";
            this.navBarGroupPostProcess.ControlContainer = this.navBarGroupControlContainer3;
            this.navBarGroupPostProcess.Expanded = true;
            this.navBarGroupPostProcess.GroupClientHeight = 218;
            this.navBarGroupPostProcess.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.navBarGroupPostProcess.Name = "navBarGroupPostProcess";
            // 
            // panelControlBottom
            // 
            this.panelControlBottom.Controls.Add(this.splitContainerControl1);
            this.panelControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlBottom.Location = new System.Drawing.Point(2, 668);
            this.panelControlBottom.Name = "panelControlBottom";
            this.panelControlBottom.Size = new System.Drawing.Size(1238, 183);
            this.panelControlBottom.TabIndex = 5;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(2, 2);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Text = "PanelGrainControl";
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1234, 179);
            this.splitContainerControl1.SplitterPosition = 420;
            this.splitContainerControl1.TabIndex = 4;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl3.Location = new System.Drawing.Point(2, 24);
            this.barDockControl3.Size = new System.Drawing.Size(0, 827);
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl4.Location = new System.Drawing.Point(1240, 24);
            this.barDockControl4.Size = new System.Drawing.Size(0, 827);
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl2.Location = new System.Drawing.Point(2, 851);
            this.barDockControl2.Size = new System.Drawing.Size(1238, 0);
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl1.Location = new System.Drawing.Point(2, 2);
            this.barDockControl1.Size = new System.Drawing.Size(1238, 22);
            // 
            // xtraTabPageModel
            // 
            this.xtraTabPageModel.Controls.Add(this.modelControl1);
            this.xtraTabPageModel.Name = "xtraTabPageModel";
            this.xtraTabPageModel.Size = new System.Drawing.Size(1242, 853);
            this.xtraTabPageModel.Text = "Model";
            // 
            // modelControl1
            // 
            this.modelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modelControl1.Location = new System.Drawing.Point(0, 0);
            this.modelControl1.Name = "modelControl1";
            this.modelControl1.Presenter = null;
            this.modelControl1.ReleaseConfig = null;
            this.modelControl1.SamplePlayer = null;
            this.modelControl1.Settings = null;
            this.modelControl1.Size = new System.Drawing.Size(1242, 853);
            this.modelControl1.TabIndex = 0;
            // 
            // xtraTabPageSimulation
            // 
            this.xtraTabPageSimulation.Controls.Add(this.simulationControl1);
            this.xtraTabPageSimulation.Name = "xtraTabPageSimulation";
            this.xtraTabPageSimulation.Size = new System.Drawing.Size(1242, 853);
            this.xtraTabPageSimulation.Text = "Simulation";
            // 
            // simulationControl1
            // 
            this.simulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simulationControl1.Location = new System.Drawing.Point(0, 0);
            this.simulationControl1.Name = "simulationControl1";
            this.simulationControl1.NotifcationManager = null;
            this.simulationControl1.PaintCoordinator = null;
            this.simulationControl1.Settings = null;
            this.simulationControl1.Size = new System.Drawing.Size(1242, 853);
            this.simulationControl1.TabIndex = 0;
            this.simulationControl1.UnityContainer = null;
            // 
            // richTextBoxLog
            // 
            this.richTextBoxLog.BackColor = System.Drawing.Color.LightGray;
            this.richTextBoxLog.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.richTextBoxLog.Location = new System.Drawing.Point(0, 879);
            this.richTextBoxLog.Name = "richTextBoxLog";
            this.richTextBoxLog.Size = new System.Drawing.Size(1248, 94);
            this.richTextBoxLog.TabIndex = 10;
            this.richTextBoxLog.Text = "";
            // 
            // barManager2
            // 
            this.barManager2.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
            this.barManager2.DockControls.Add(this.barDockControl1);
            this.barManager2.DockControls.Add(this.barDockControl2);
            this.barManager2.DockControls.Add(this.barDockControl3);
            this.barManager2.DockControls.Add(this.barDockControl4);
            this.barManager2.Form = this.panelControlAnalysisPanel;
            this.barManager2.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItemFileMenu,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barButtonItem3,
            this.barButtonItem4,
            this.barSubItemtoolMenu,
            this.barButtonItemMasterSlaveRemapper,
            this.barButtonItemExportGrains,
            this.barSubItem3,
            this.barButtonItemAbout,
            this.barButtonItemExportPartial,
            this.barButtonItemQuickStartGuide});
            this.barManager2.MainMenu = this.bar2;
            this.barManager2.MaxItemId = 13;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemFileMenu),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemtoolMenu),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem3)});
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // barSubItemFileMenu
            // 
            this.barSubItemFileMenu.Caption = "File";
            this.barSubItemFileMenu.Id = 1;
            this.barSubItemFileMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem2),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem3),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem4),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExportPartial, true)});
            this.barSubItemFileMenu.Name = "barSubItemFileMenu";
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "Open wav file";
            this.barButtonItem1.Id = 2;
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.simpleButtonNewPartialDoc_Click);
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Open Partial Document";
            this.barButtonItem2.Id = 3;
            this.barButtonItem2.Name = "barButtonItem2";
            this.barButtonItem2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.simpleButtonOpenPartialDoc_Click);
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "Save Partial Document";
            this.barButtonItem3.Id = 4;
            this.barButtonItem3.Name = "barButtonItem3";
            this.barButtonItem3.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.simpleButtonSavePartialDoc_Click);
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "Close Partial Document";
            this.barButtonItem4.Id = 5;
            this.barButtonItem4.Name = "barButtonItem4";
            this.barButtonItem4.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem4_ItemClick);
            // 
            // barButtonItemExportPartial
            // 
            this.barButtonItemExportPartial.Caption = "Export";
            this.barButtonItemExportPartial.Id = 11;
            this.barButtonItemExportPartial.Name = "barButtonItemExportPartial";
            this.barButtonItemExportPartial.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemExportPartial_ItemClick);
            // 
            // barSubItemtoolMenu
            // 
            this.barSubItemtoolMenu.Caption = "Tools";
            this.barSubItemtoolMenu.Id = 6;
            this.barSubItemtoolMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemMasterSlaveRemapper),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExportGrains)});
            this.barSubItemtoolMenu.Name = "barSubItemtoolMenu";
            // 
            // barButtonItemMasterSlaveRemapper
            // 
            this.barButtonItemMasterSlaveRemapper.Caption = "Master/Slave remapper";
            this.barButtonItemMasterSlaveRemapper.Id = 7;
            this.barButtonItemMasterSlaveRemapper.Name = "barButtonItemMasterSlaveRemapper";
            this.barButtonItemMasterSlaveRemapper.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemMasterSlaveRemapper_ItemClick);
            // 
            // barButtonItemExportGrains
            // 
            this.barButtonItemExportGrains.Caption = "Export Grains";
            this.barButtonItemExportGrains.Id = 8;
            this.barButtonItemExportGrains.Name = "barButtonItemExportGrains";
            this.barButtonItemExportGrains.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemExportGrains_ItemClick);
            // 
            // barSubItem3
            // 
            this.barSubItem3.Caption = "Help";
            this.barSubItem3.Id = 9;
            this.barSubItem3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemAbout),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemQuickStartGuide)});
            this.barSubItem3.Name = "barSubItem3";
            // 
            // barButtonItemAbout
            // 
            this.barButtonItemAbout.Caption = "About";
            this.barButtonItemAbout.Id = 10;
            this.barButtonItemAbout.Name = "barButtonItemAbout";
            this.barButtonItemAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAbout_ItemClick);
            // 
            // barButtonItemQuickStartGuide
            // 
            this.barButtonItemQuickStartGuide.Caption = "Quick start guide";
            this.barButtonItemQuickStartGuide.Id = 12;
            this.barButtonItemQuickStartGuide.Name = "barButtonItemQuickStartGuide";
            this.barButtonItemQuickStartGuide.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemQuickStartGuide_ItemClick);
            // 
            // textEditStatusBar
            // 
            this.textEditStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textEditStatusBar.Location = new System.Drawing.Point(0, 973);
            this.textEditStatusBar.MenuManager = this.barManager1;
            this.textEditStatusBar.Name = "textEditStatusBar";
            this.textEditStatusBar.Properties.Appearance.BackColor = System.Drawing.Color.LightGray;
            this.textEditStatusBar.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.textEditStatusBar.Properties.Appearance.Options.UseBackColor = true;
            this.textEditStatusBar.Properties.Appearance.Options.UseForeColor = true;
            this.textEditStatusBar.Properties.ReadOnly = true;
            this.textEditStatusBar.Size = new System.Drawing.Size(1248, 20);
            this.textEditStatusBar.TabIndex = 15;
            // 
            // toolTipController1
            // 
            this.toolTipController1.InitialDelay = 300;
            this.toolTipController1.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(this.toolTipController1_BeforeShow);
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "DevExpress Dark Style";
            // 
            // MainDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1248, 993);
            this.Controls.Add(this.xtraTabControlModel2);
            this.Controls.Add(this.richTextBoxLog);
            this.Controls.Add(this.textEditStatusBar);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainDialog";
            this.Text = "REV";
            this.Shown += new System.EventHandler(this.Main_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuGranularDecomp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditStatusText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuHarmonicTaggings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControlModel2)).EndInit();
            this.xtraTabControlModel2.ResumeLayout(false);
            this.xtraTabPageAnalysis.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlAnalysisPanel)).EndInit();
            this.panelControlAnalysisPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).EndInit();
            this.navBarControl1.ResumeLayout(false);
            this.navBarGroupControlContainer2.ResumeLayout(false);
            this.navBarGroupControlContainer2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlContrast.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTrackGrain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.navBarGroupControlContainer1.ResumeLayout(false);
            this.navBarGroupControlContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditWindowSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMaxPartial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMaxPartial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMinPartial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarControlMinPartial)).EndInit();
            this.navBarGroupControlContainer3.ResumeLayout(false);
            this.navBarGroupControlContainer3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.floatTrackerGrainPhase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.floatTrackerGrainPhase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).EndInit();
            this.panelControlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.xtraTabPageModel.ResumeLayout(false);
            this.xtraTabPageSimulation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStatusBar.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarManager barManager1;
        private System.Windows.Forms.BindingSource bindingSourceProperties;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAccelRamp;
        private DevExpress.XtraBars.PopupMenu popupMenuGranularDecomp;
        private DevExpress.XtraBars.BarButtonItem barButtonItemTimebasedRamp;
        private DevExpress.XtraBars.BarCheckItem barCheckItemAccelRamp;
        private DevExpress.XtraBars.BarCheckItem barCheckItemTimebasedRamp;
        private SolvoTra.PartialsDisplay partialsDisplay1;
        private DevExpress.XtraTab.XtraTabControl xtraTabControlModel2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPageAnalysis;
        private DevExpress.XtraEditors.PanelControl panelControlAnalysisPanel;
        private DevExpress.XtraTab.XtraTabPage xtraTabPageSimulation;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private DevExpress.XtraNavBar.NavBarControl navBarControl1;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer1;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroup2;
        private DevExpress.XtraEditors.PanelControl panelControlBottom;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.TrackBarControl trackBarControlMaxPartial;
        private DevExpress.XtraEditors.TrackBarControl trackBarControlMinPartial;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarManager barManager2;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarSubItem barSubItemFileMenu;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraEditors.SimpleButton simpleButtonGranularDecomp;
        private DevExpress.XtraEditors.TextEdit textEdit1;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer2;
        private DevExpress.XtraEditors.CheckEdit checkEdit1;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroup1;
        private System.Windows.Forms.BindingSource bindingSourceSettings;
        private DevExpress.XtraTab.XtraTabPage xtraTabPageModel;
        private SolvoTra.Forms.SimulationControl simulationControl1;
        private SolvoTra.Forms.ModelControl modelControl1;
        private DevExpress.XtraEditors.CheckEdit checkEditTrackGrain;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarSubItem barSubItemtoolMenu;
        private DevExpress.XtraBars.BarButtonItem barButtonItemMasterSlaveRemapper;
        private DevExpress.XtraBars.BarButtonItem barButtonItemExportGrains;
        private DevExpress.XtraEditors.CheckEdit checkEdit2;
        private DevExpress.XtraEditors.TrackBarControl trackBarControlContrast;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraBars.BarSubItem barSubItem3;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAbout;
        private DevExpress.XtraEditors.DropDownButton dropDownButtonTagHarmonics;
        private DevExpress.XtraBars.PopupMenu popupMenuHarmonicTaggings;
        private DevExpress.XtraBars.BarButtonItem barButtonItemManullyTag;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAutoTagHarmonics;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraBars.BarEditItem barEditItem1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEditStatusText;
        private DevExpress.XtraEditors.TextEdit textEditStatusBar;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemExportPartial;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditWindowSize;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupControlContainer3;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroupPostProcess;
        private SolvoTra.Forms.CompileOptionsControl compileOptionsControl1;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private REV.UI.FloatTracker floatTrackerGrainPhase;
        private DevExpress.XtraBars.BarButtonItem barButtonItemQuickStartGuide;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
    }
}
