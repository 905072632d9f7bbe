namespace REVManagedWWise
{
    partial class REVModelControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel();
            this.engineSimulationControl1 = new REV.UI.EngineSimulationControl();
            this.granularDataControl1 = new REV.UI.GranularDataControl();
            this.xtraTabControlEngineControls = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControlEngineControls)).BeginInit();
            this.xtraTabControlEngineControls.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "DevExpress Dark Style";
            // 
            // engineSimulationControl1
            // 
            this.engineSimulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.engineSimulationControl1.Location = new System.Drawing.Point(0, 0);
            this.engineSimulationControl1.Name = "engineSimulationControl1";
            this.engineSimulationControl1.NotificationManager = null;
            this.engineSimulationControl1.Presenter = null;
            this.engineSimulationControl1.Size = new System.Drawing.Size(438, 320);
            this.engineSimulationControl1.TabIndex = 1;
            // 
            // granularDataControl1
            // 
            this.granularDataControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.granularDataControl1.Appearance.Options.UseBackColor = true;
            this.granularDataControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.granularDataControl1.ControlData = null;
            this.granularDataControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.granularDataControl1.Location = new System.Drawing.Point(0, 0);
            this.granularDataControl1.Name = "granularDataControl1";
            this.granularDataControl1.NotificationManager = null;
            this.granularDataControl1.Size = new System.Drawing.Size(438, 320);
            this.granularDataControl1.TabIndex = 0;
            // 
            // xtraTabControlEngineControls
            // 
            this.xtraTabControlEngineControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControlEngineControls.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControlEngineControls.Name = "xtraTabControlEngineControls";
            this.xtraTabControlEngineControls.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControlEngineControls.Size = new System.Drawing.Size(444, 346);
            this.xtraTabControlEngineControls.TabIndex = 2;
            this.xtraTabControlEngineControls.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.engineSimulationControl1);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(438, 320);
            this.xtraTabPage1.Text = "Engine";
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.granularDataControl1);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(438, 320);
            this.xtraTabPage2.Text = "Model";
            // 
            // REVModelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.xtraTabControlEngineControls);
            this.Name = "REVModelControl";
            this.Size = new System.Drawing.Size(444, 346);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControlEngineControls)).EndInit();
            this.xtraTabControlEngineControls.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private REV.UI.GranularDataControl granularDataControl1;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private REV.UI.EngineSimulationControl engineSimulationControl1;
        private DevExpress.XtraTab.XtraTabControl xtraTabControlEngineControls;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
    }
}
