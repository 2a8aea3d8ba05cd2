using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web.Services.Protocols;

using elensCom;

namespace MivaVan
{
    partial class Form1
    {
        private MivaVan.LensViewSimple lensViewSimple1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Button b_ShowHide;
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Mono finalizes the tray icon again at exit, even after Dispose, and that finalizer
                // hangs or crashes the exit while the icon still counts as visible.
                notifyIcon1.Visible = false;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            groupBox1 = new System.Windows.Forms.GroupBox();
            lensViewSimple1 = new MivaVan.LensViewSimple();
            notifyIcon1 = new System.Windows.Forms.NotifyIcon(components);
            b_ShowHide = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(b_ShowHide);
            groupBox1.Controls.Add(lensViewSimple1);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox1.Location = new System.Drawing.Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(592, 366);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Tracing";
            // 
            // lensViewSimple1
            // 
            lensViewSimple1.Cursor = System.Windows.Forms.Cursors.Arrow;
            lensViewSimple1.dbl = 0D;
            lensViewSimple1.Dock = System.Windows.Forms.DockStyle.Fill;
            lensViewSimple1.Location = new System.Drawing.Point(3, 16);
            lensViewSimple1.Name = "lensViewSimple1";
            lensViewSimple1.pt = new double[] {
        0D};
            lensViewSimple1.Size = new System.Drawing.Size(586, 347);
            lensViewSimple1.TabIndex = 0;
            // 
            // notifyIcon1
            // 
            notifyIcon1.Text = "e.lens Tracer";
            notifyIcon1.Visible = true;
            notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon1_MouseClick);
            notifyIcon1.DoubleClick += new System.EventHandler(notifyIcon1_DoubleClick);
            // 
            // b_ShowHide
            // 
            b_ShowHide.Dock = System.Windows.Forms.DockStyle.Bottom;
            b_ShowHide.Location = new System.Drawing.Point(3, 340);
            b_ShowHide.Name = "b_ShowHide";
            b_ShowHide.Size = new System.Drawing.Size(586, 23);
            b_ShowHide.TabIndex = 1;
            b_ShowHide.Text = "Hide this window";
            b_ShowHide.UseVisualStyleBackColor = true;
            b_ShowHide.Click += new System.EventHandler(b_ShowHide_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 366);
            this.ControlBox = false;
            this.Controls.Add(groupBox1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(manager.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "e.lens Tracer v3.0";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Resize += new System.EventHandler(this.Form1_Resize);
            groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
