namespace REV.UI
{
    partial class Scrubber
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
            this.panelControlDrawingScrubber = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDrawingScrubber )).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlDrawingScrubber
            // 
            this.panelControlDrawingScrubber.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.panelControlDrawingScrubber.Appearance.Options.UseBackColor = true;
            this.panelControlDrawingScrubber.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.panelControlDrawingScrubber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlDrawingScrubber.Location = new System.Drawing.Point(2, 2);
            this.panelControlDrawingScrubber.Name = "panelControlDrawingScrubber";
            this.panelControlDrawingScrubber.Size = new System.Drawing.Size(668, 49);
            this.panelControlDrawingScrubber.TabIndex = 2;
            this.panelControlDrawingScrubber.Paint += new System.Windows.Forms.PaintEventHandler(this.panelControlDrawing_Paint);
            this.panelControlDrawingScrubber.Leave += new System.EventHandler(this.panelControlDrawing_Leave);
            this.panelControlDrawingScrubber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelControlDrawing_MouseDown);
            this.panelControlDrawingScrubber.MouseLeave += new System.EventHandler(this.panelControlDrawing_MouseLeave);
            this.panelControlDrawingScrubber.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelControlDrawing_MouseMove);
            this.panelControlDrawingScrubber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelControlDrawing_MouseUp);
            // 
            // Scrubber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panelControlDrawingScrubber);
            this.Name = "Scrubber";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(672, 53);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDrawingScrubber)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControlDrawingScrubber;

    }
}
