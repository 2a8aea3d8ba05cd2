/*
 * Offers a modal dialog whose OK path first runs the virtual Check hook: a subclass returns an
 * error text to keep the dialog open, or null to let it close with OK. The caller reads the typed
 * text with GetResult after ShowDialog. Cancel, clicked or chosen with Escape, closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elensCom
{
	/// <summary>
	/// Asks for one value: a label, a text box preset with the value, OK and Cancel.
	/// </summary>
	public class Prompt : Form
	{
		protected Label l_Label;
		protected TextBox tb_Value;
		protected Button b_OK;
		protected Button b_Cancel;

		public Prompt(string label, string title, string value)
		{
			InitializeComponent();
			l_Label.Text = label;
			this.Text = title;
			tb_Value.Text = value;
		}

		public string GetResult()
		{
			return tb_Value.Text;
		}

		/// <summary>
		/// Null when OK may take the typed value, else the message shown in place of the label.
		/// </summary>
		protected virtual string Check()
		{
			return null;
		}

		private void b_OK_Click(object sender, EventArgs e)
		{
			string error = Check();
			if (error != null)
			{
				// The dialog stays open with the refused text selected.
				l_Label.Text = error;
				// The red error text stays for later clicks; a passing check closes the form
				// without putting the label back.
				l_Label.ForeColor = Color.Red;
				tb_Value.Focus();
				tb_Value.SelectAll();
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.l_Label = new System.Windows.Forms.Label();
			this.tb_Value = new System.Windows.Forms.TextBox();
			this.b_OK = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// l_Label
			// 
			this.l_Label.Location = new System.Drawing.Point(12, 12);
			this.l_Label.Name = "l_Label";
			this.l_Label.Size = new System.Drawing.Size(270, 17);
			// 
			// tb_Value
			// 
			this.tb_Value.Location = new System.Drawing.Point(12, 32);
			this.tb_Value.Name = "tb_Value";
			this.tb_Value.Size = new System.Drawing.Size(270, 20);
			this.tb_Value.TabIndex = 0;
			// 
			// b_OK
			// 
			this.b_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.b_OK.Location = new System.Drawing.Point(126, 66);
			this.b_OK.Name = "b_OK";
			this.b_OK.Size = new System.Drawing.Size(75, 23);
			this.b_OK.TabIndex = 1;
			this.b_OK.Text = "OK";
			this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.b_Cancel.Location = new System.Drawing.Point(207, 66);
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.b_Cancel.TabIndex = 2;
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// Prompt
			// 
			this.AcceptButton = this.b_OK;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(294, 101);
			this.Controls.Add(this.l_Label);
			this.Controls.Add(this.tb_Value);
			this.Controls.Add(this.b_OK);
			this.Controls.Add(this.b_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Prompt";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
