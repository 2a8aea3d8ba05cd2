namespace MivaVan
{
    partial class FitInFramePrompt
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MivaVan.FitInFramePrompt));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_VeryTight = new System.Windows.Forms.Button();
            this.b_Tight = new System.Windows.Forms.Button();
            this.b_VeryLoose = new System.Windows.Forms.Button();
            this.b_LittleTight = new System.Windows.Forms.Button();
            this.b_Loose = new System.Windows.Forms.Button();
            this.b_PerfectFit = new System.Windows.Forms.Button();
            this.b_LittleLoose = new System.Windows.Forms.Button();
            this.b_Continue = new System.Windows.Forms.Button();
            this.b_Abort = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.l_Preview = new elensCom.LensView();
            this.groupBox1.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.b_VeryTight);
            this.groupBox1.Controls.Add(this.b_Tight);
            this.groupBox1.Controls.Add(this.b_VeryLoose);
            this.groupBox1.Controls.Add(this.b_LittleTight);
            this.groupBox1.Controls.Add(this.b_Loose);
            this.groupBox1.Controls.Add(this.b_PerfectFit);
            this.groupBox1.Controls.Add(this.b_LittleLoose);
            this.groupBox1.Location = new System.Drawing.Point(12, 237);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(584, 45);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Current fit in frame";
            // 
            // b_VeryTight
            // 
            this.b_VeryTight.Location = new System.Drawing.Point(497, 14);
            this.b_VeryTight.Name = "b_VeryTight";
            this.b_VeryTight.Size = new System.Drawing.Size(75, 23);
            this.b_VeryTight.TabIndex = 6;
            this.b_VeryTight.Text = "Very tight";
            this.b_VeryTight.UseVisualStyleBackColor = true;
            this.b_VeryTight.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_Tight
            // 
            this.b_Tight.Location = new System.Drawing.Point(416, 14);
            this.b_Tight.Name = "b_Tight";
            this.b_Tight.Size = new System.Drawing.Size(75, 23);
            this.b_Tight.TabIndex = 5;
            this.b_Tight.Text = "Tight";
            this.b_Tight.UseVisualStyleBackColor = true;
            this.b_Tight.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_VeryLoose
            // 
            this.b_VeryLoose.Location = new System.Drawing.Point(6, 15);
            this.b_VeryLoose.Name = "b_VeryLoose";
            this.b_VeryLoose.Size = new System.Drawing.Size(75, 23);
            this.b_VeryLoose.TabIndex = 0;
            this.b_VeryLoose.Text = "Very loose";
            this.b_VeryLoose.UseVisualStyleBackColor = true;
            this.b_VeryLoose.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_LittleTight
            // 
            this.b_LittleTight.Location = new System.Drawing.Point(334, 14);
            this.b_LittleTight.Name = "b_LittleTight";
            this.b_LittleTight.Size = new System.Drawing.Size(75, 23);
            this.b_LittleTight.TabIndex = 4;
            this.b_LittleTight.Text = "Little tight";
            this.b_LittleTight.UseVisualStyleBackColor = true;
            this.b_LittleTight.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_Loose
            // 
            this.b_Loose.Location = new System.Drawing.Point(88, 14);
            this.b_Loose.Name = "b_Loose";
            this.b_Loose.Size = new System.Drawing.Size(75, 23);
            this.b_Loose.TabIndex = 1;
            this.b_Loose.Text = "Loose";
            this.b_Loose.UseVisualStyleBackColor = true;
            this.b_Loose.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_PerfectFit
            // 
            this.b_PerfectFit.Location = new System.Drawing.Point(252, 14);
            this.b_PerfectFit.Name = "b_PerfectFit";
            this.b_PerfectFit.Size = new System.Drawing.Size(75, 23);
            this.b_PerfectFit.TabIndex = 3;
            this.b_PerfectFit.Text = "Perfect fit";
            this.b_PerfectFit.UseVisualStyleBackColor = true;
            this.b_PerfectFit.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_LittleLoose
            // 
            this.b_LittleLoose.Location = new System.Drawing.Point(170, 14);
            this.b_LittleLoose.Name = "b_LittleLoose";
            this.b_LittleLoose.Size = new System.Drawing.Size(75, 23);
            this.b_LittleLoose.TabIndex = 2;
            this.b_LittleLoose.Text = "Little loose";
            this.b_LittleLoose.UseVisualStyleBackColor = true;
            this.b_LittleLoose.Click += new System.EventHandler(this.b_EnableButton_Click);
            // 
            // b_Continue
            // 
            this.b_Continue.Location = new System.Drawing.Point(12, 288);
            this.b_Continue.Name = "b_Continue";
            this.b_Continue.Size = new System.Drawing.Size(284, 23);
            this.b_Continue.TabIndex = 2;
            this.b_Continue.Text = "Continue";
            this.b_Continue.UseVisualStyleBackColor = true;
            this.b_Continue.Click += new System.EventHandler(this.b_Continue_Click);
            // 
            // b_Abort
            // 
            this.b_Abort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Abort.Location = new System.Drawing.Point(306, 288);
            this.b_Abort.Name = "b_Abort";
            this.b_Abort.Size = new System.Drawing.Size(290, 23);
            this.b_Abort.TabIndex = 3;
            this.b_Abort.Text = "Abort";
            this.b_Abort.UseVisualStyleBackColor = true;
            this.b_Abort.Click += new System.EventHandler(this.b_Abort_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.l_Preview);
            this.groupBox8.Location = new System.Drawing.Point(12, 0);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(584, 233);
            this.groupBox8.TabIndex = 0;
            this.groupBox8.TabStop = false;
            // 
            // l_Preview
            // 
            this.l_Preview.BevelCurve_left = 0D;
            this.l_Preview.BevelCurve_right = 0D;
            this.l_Preview.BevelSize_left = 0D;
            this.l_Preview.BevelSize_right = 0D;
            this.l_Preview.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.l_Preview.dbl = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.l_Preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.l_Preview.EdgeType_left = -1;
            this.l_Preview.EdgeType_right = -1;
            this.l_Preview.FrameCurve_left = 0D;
            this.l_Preview.FrameCurve_right = 0D;
            this.l_Preview.FrameType_left = -1;
            this.l_Preview.FrameType_right = -1;
            this.l_Preview.GridBrightness = -0.03D;
            this.l_Preview.jobnum = "";
            this.l_Preview.LeftLensEnabled = true;
            this.l_Preview.Location = new System.Drawing.Point(3, 16);
            this.l_Preview.Name = "l_Preview";
            this.l_Preview.OrigData = "";
            this.l_Preview.pt = new double[] {
        0D};
            this.l_Preview.pt_left = new double[] {
        0D};
            this.l_Preview.pt_right = new double[] {
        0D};
            this.l_Preview.RealSizeScreenCalibration = 0D;
            this.l_Preview.RightLensEnabled = true;
            this.l_Preview.rightsideonly = false;
            this.l_Preview.Size = new System.Drawing.Size(578, 214);
            this.l_Preview.TabIndex = 0;
            this.l_Preview.textmessage = "";
            this.l_Preview.zpt = new double[] {
        0D};
            this.l_Preview.zpt_left = new double[] {
        0D};
            this.l_Preview.zpt_right = new double[] {
        0D};
            this.l_Preview.ZTilt_left = 0D;
            this.l_Preview.ZTilt_right = 0D;
            // 
            // FitInFramePrompt
            // 
            this.AcceptButton = this.b_Continue;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Abort;
            this.ClientSize = new System.Drawing.Size(604, 315);
            this.Controls.Add(this.b_Abort);
            this.Controls.Add(this.b_Continue);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox8);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FitInFramePrompt";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select fit in frame";
            this.groupBox1.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox8;
        private elensCom.LensView l_Preview;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button b_Continue;
        private System.Windows.Forms.Button b_Abort;
        private System.Windows.Forms.Button b_VeryLoose;
        private System.Windows.Forms.Button b_Loose;
        private System.Windows.Forms.Button b_LittleLoose;
        private System.Windows.Forms.Button b_PerfectFit;
        private System.Windows.Forms.Button b_LittleTight;
        private System.Windows.Forms.Button b_Tight;
        private System.Windows.Forms.Button b_VeryTight;
    }
}
