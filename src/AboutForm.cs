/*
 * Shows the title from Common.GetTitle in a fixed dialog whose one button closes it with OK,
 * whether clicked or chosen with Enter or Escape.
 */
using System;
using System.Windows.Forms;

namespace MivaVan
{
	public class AboutForm : Form
	{
		private Label l_Title;
		private Button b_OK;

		public AboutForm()
		{
			InitializeComponent();
			l_Title.Text = Common.GetTitle();
		}

		private void b_OK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.l_Title = new System.Windows.Forms.Label();
			this.b_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// l_Title
			// 
			this.l_Title.Location = new System.Drawing.Point(12, 12);
			this.l_Title.Name = "l_Title";
			this.l_Title.Size = new System.Drawing.Size(360, 40);
			this.l_Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// b_OK
			// 
			this.b_OK.Location = new System.Drawing.Point(154, 62);
			this.b_OK.Name = "b_OK";
			this.b_OK.Size = new System.Drawing.Size(75, 23);
			this.b_OK.TabIndex = 0;
			this.b_OK.Text = "OK";
			this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
			// 
			// AboutForm
			// 
			this.AcceptButton = this.b_OK;
			this.CancelButton = this.b_OK;
			this.ClientSize = new System.Drawing.Size(384, 97);
			this.Controls.Add(this.l_Title);
			this.Controls.Add(this.b_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
