namespace MivaVan
{
    partial class SizeCalibration
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button b_Abort;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label l_Calibration;
        private System.Windows.Forms.Button b_Larger;
        private System.Windows.Forms.Button b_Smaller;
        private System.Windows.Forms.TrackBar tb_Calibration;
        private System.Windows.Forms.Button b_Auto;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizeCalibration));
            this.b_Abort = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.l_Calibration = new System.Windows.Forms.Label();
            this.b_Larger = new System.Windows.Forms.Button();
            this.b_Smaller = new System.Windows.Forms.Button();
            this.tb_Calibration = new System.Windows.Forms.TrackBar();
            this.b_Auto = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Calibration)).BeginInit();
            this.SuspendLayout();
            // 
            // b_Abort
            // 
            this.b_Abort.Location = new System.Drawing.Point(228, 158);
            this.b_Abort.Name = "b_Abort";
            this.b_Abort.Size = new System.Drawing.Size(210, 23);
            this.b_Abort.TabIndex = 3;
            this.b_Abort.Text = "Abort";
            this.b_Abort.UseVisualStyleBackColor = true;
            this.b_Abort.Click += new System.EventHandler(this.b_Abort_Click);
            // 
            // b_Save
            // 
            this.b_Save.Location = new System.Drawing.Point(12, 158);
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new System.Drawing.Size(210, 23);
            this.b_Save.TabIndex = 2;
            this.b_Save.Text = "Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.l_Calibration);
            this.groupBox1.Controls.Add(this.b_Larger);
            this.groupBox1.Controls.Add(this.b_Smaller);
            this.groupBox1.Controls.Add(this.tb_Calibration);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(426, 111);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Size Adjustment";
            // 
            // l_Calibration
            // 
            this.l_Calibration.Location = new System.Drawing.Point(163, 68);
            this.l_Calibration.Name = "l_Calibration";
            this.l_Calibration.Size = new System.Drawing.Size(100, 23);
            this.l_Calibration.TabIndex = 2;
            this.l_Calibration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // b_Larger
            // 
            this.b_Larger.Location = new System.Drawing.Point(310, 68);
            this.b_Larger.Name = "b_Larger";
            this.b_Larger.Size = new System.Drawing.Size(110, 23);
            this.b_Larger.TabIndex = 3;
            this.b_Larger.Text = "Make larger";
            this.b_Larger.UseVisualStyleBackColor = true;
            this.b_Larger.Click += new System.EventHandler(this.b_Larger_Click);
            // 
            // b_Smaller
            // 
            this.b_Smaller.Location = new System.Drawing.Point(8, 68);
            this.b_Smaller.Name = "b_Smaller";
            this.b_Smaller.Size = new System.Drawing.Size(110, 23);
            this.b_Smaller.TabIndex = 1;
            this.b_Smaller.Text = "Make smaller";
            this.b_Smaller.UseVisualStyleBackColor = true;
            this.b_Smaller.Click += new System.EventHandler(this.b_Smaller_Click);
            // 
            // tb_Calibration
            // 
            this.tb_Calibration.LargeChange = 3;
            this.tb_Calibration.Location = new System.Drawing.Point(8, 29);
            this.tb_Calibration.Maximum = 1000;
            this.tb_Calibration.Minimum = -1000;
            this.tb_Calibration.Name = "tb_Calibration";
            this.tb_Calibration.Size = new System.Drawing.Size(412, 45);
            this.tb_Calibration.TabIndex = 0;
            this.tb_Calibration.Scroll += new System.EventHandler(this.tb_Calibration_Scroll);
            // 
            // b_Auto
            // 
            this.b_Auto.Location = new System.Drawing.Point(12, 129);
            this.b_Auto.Name = "b_Auto";
            this.b_Auto.Size = new System.Drawing.Size(426, 23);
            this.b_Auto.TabIndex = 1;
            this.b_Auto.Text = "Auto-calibrate by adjusting circumference of last scanned";
            this.b_Auto.UseVisualStyleBackColor = true;
            this.b_Auto.Click += new System.EventHandler(this.b_Auto_Click);
            // 
            // SizeCalibration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(446, 187);
            this.Controls.Add(this.b_Auto);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Abort);
            this.Controls.Add(this.b_Save);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SizeCalibration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Size Calibration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Calibration)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
