namespace REV.UI
{
    partial class PhysicsControl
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
            this.bindingSourcePhyicsControlData = new System.Windows.Forms.BindingSource();
            this.sliderTexteditWeight = new REV.UI.SliderTextedit();
            this.sliderTexteditEngineTorque = new REV.UI.SliderTextedit();
            this.sliderTexteditBrakingForce = new REV.UI.SliderTextedit();
            this.gridControlGearRatios = new DevExpress.XtraGrid.GridControl();
            this.gridViewGearRatios = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnGearRatios = new DevExpress.XtraGrid.Columns.GridColumn();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePhyicsControlData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlGearRatios)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewGearRatios)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bindingSourcePhyicsControlData
            // 
            this.bindingSourcePhyicsControlData.DataSource = typeof(SolvoTra.Wrappers.VehiclePhysicsControlData);
            this.bindingSourcePhyicsControlData.CurrentItemChanged += new System.EventHandler(this.bindingSourcePhyicsControlData_CurrentItemChanged);
            // 
            // sliderTexteditWeight
            // 
            this.sliderTexteditWeight.DataBindings.Add(new System.Windows.Forms.Binding("FloatValue", this.bindingSourcePhyicsControlData, "Weight", true));
            this.sliderTexteditWeight.FloatValue = 0F;
            this.sliderTexteditWeight.Label = "Weight";
            this.sliderTexteditWeight.Location = new System.Drawing.Point(3, 23);
            this.sliderTexteditWeight.Margin = new System.Windows.Forms.Padding(1);
            this.sliderTexteditWeight.MaxRange = 2500F;
            this.sliderTexteditWeight.MinRange = 100F;
            this.sliderTexteditWeight.Name = "sliderTextedit1";
            this.sliderTexteditWeight.Size = new System.Drawing.Size(135, 41);
            this.sliderTexteditWeight.TabIndex = 0;
            this.sliderTexteditWeight.ToolTip = "The pseudo mass of the vehicle.";
            // 
            // sliderTexteditEngineTorque
            // 
            this.sliderTexteditEngineTorque.DataBindings.Add(new System.Windows.Forms.Binding("FloatValue", this.bindingSourcePhyicsControlData, "EngineTorque", true));
            this.sliderTexteditEngineTorque.FloatValue = 0F;
            this.sliderTexteditEngineTorque.Label = "Engine Torque";
            this.sliderTexteditEngineTorque.Location = new System.Drawing.Point(3, 66);
            this.sliderTexteditEngineTorque.Margin = new System.Windows.Forms.Padding(1);
            this.sliderTexteditEngineTorque.MaxRange = 3000F;
            this.sliderTexteditEngineTorque.Name = "sliderTextedit2";
            this.sliderTexteditEngineTorque.Size = new System.Drawing.Size(135, 41);
            this.sliderTexteditEngineTorque.TabIndex = 1;
            this.sliderTexteditEngineTorque.ToolTip = "The engine strength. Large values accelerate a given mass more quickly.";
            // 
            // sliderTexteditBrakingForce
            // 
            this.sliderTexteditBrakingForce.DataBindings.Add(new System.Windows.Forms.Binding("FloatValue", this.bindingSourcePhyicsControlData, "BreakingHorsePower", true));
            this.sliderTexteditBrakingForce.FloatValue = 0F;
            this.sliderTexteditBrakingForce.Label = "Braking Force";
            this.sliderTexteditBrakingForce.Location = new System.Drawing.Point(3, 109);
            this.sliderTexteditBrakingForce.Margin = new System.Windows.Forms.Padding(1);
            this.sliderTexteditBrakingForce.MaxRange = 10000F;
            this.sliderTexteditBrakingForce.Name = "sliderTextedit3";
            this.sliderTexteditBrakingForce.Size = new System.Drawing.Size(135, 41);
            this.sliderTexteditBrakingForce.TabIndex = 2;
            this.sliderTexteditBrakingForce.ToolTip = "The braking force of the vehicle when the vehicle is decerlating.";
            // 
            // gridControlGearRatios
            // 
            this.gridControlGearRatios.Location = new System.Drawing.Point(3, 154);
            this.gridControlGearRatios.MainView = this.gridViewGearRatios;
            this.gridControlGearRatios.Name = "gridControlGearRatios";
            this.gridControlGearRatios.Size = new System.Drawing.Size(135, 166);
            this.gridControlGearRatios.TabIndex = 3;
            this.gridControlGearRatios.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewGearRatios});
            // 
            // gridViewGearRatios
            // 
            this.gridViewGearRatios.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnGearRatios});
            this.gridViewGearRatios.GridControl = this.gridControlGearRatios;
            this.gridViewGearRatios.IndicatorWidth = 20;
            this.gridViewGearRatios.Name = "gridViewGearRatios";
            this.gridViewGearRatios.OptionsView.ShowGroupPanel = false;
            this.gridViewGearRatios.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridViewGearRatios_CustomDrawRowIndicator);
            this.gridViewGearRatios.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewGearRatios_CellValueChanged);
            this.gridViewGearRatios.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewGearRatios_CellValueChanging);
            this.gridViewGearRatios.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridViewGearRatios_CustomColumnDisplayText);
            // 
            // gridColumnGearRatios
            // 
            this.gridColumnGearRatios.Caption = "Gear Ratios";
            this.gridColumnGearRatios.Name = "gridColumnGearRatios";
            this.gridColumnGearRatios.Visible = true;
            this.gridColumnGearRatios.VisibleIndex = 0;
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.sliderTexteditWeight);
            this.groupControl1.Controls.Add(this.gridControlGearRatios);
            this.groupControl1.Controls.Add(this.sliderTexteditEngineTorque);
            this.groupControl1.Controls.Add(this.sliderTexteditBrakingForce);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(144, 337);
            this.groupControl1.TabIndex = 4;
            this.groupControl1.Text = "Physics Controls";
            // 
            // PhysicsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupControl1);
            this.Name = "PhysicsControl";
            this.Size = new System.Drawing.Size(144, 337);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePhyicsControlData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlGearRatios)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewGearRatios)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.BindingSource bindingSourcePhyicsControlData;
        private SliderTextedit sliderTexteditWeight;
        private SliderTextedit sliderTexteditEngineTorque;
        private SliderTextedit sliderTexteditBrakingForce;
        private DevExpress.XtraGrid.GridControl gridControlGearRatios;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewGearRatios;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnGearRatios;
        private DevExpress.XtraEditors.GroupControl groupControl1;
    }
}
