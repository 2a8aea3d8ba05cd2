/*
 * Calibrates the screen so tracings can be drawn at real size. The user types the measured length
 * in mm of each 200 pixel ruler, and Save stores 200 divided by each length as pixels per mm
 * through Configuration.WriteXml. On opening, stored factors are turned back into lengths the same
 * way, so the boxes show the last measurement. Both entries must parse as finite numbers above 0,
 * or nothing is saved and a message asks again.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MivaVan
{
	/// <summary>
	/// The user measures the two 200 pixel rulers on the screen; Save stores the pixels per mm that
	/// LensViewSimple uses to draw tracings at real size.
	/// </summary>
	public class DisplayCalibration : Form
	{
		private CalibControl c_Horizontal;
		private CalibControl c_Vertical;
		private Label l_Help;
		private Label l_Horizontal;
		private Label l_Vertical;
		private TextBox tb_Horizontal;
		private TextBox tb_Vertical;
		private Button b_Save;
		private Button b_Abort;

		/// <summary>Length in pixels of each ruler (marks 0, 100 and 200).</summary>
		const double RulerPixels = 200;

		/// <summary>0 means not calibrated.</summary>
		[XmlRoot("DisplayCalibration")]
		public class ScreenCalibration
		{
			[XmlElement("HorizontalPixelsPerMM")]
			public double HorizontalPixelsPerMM;

			[XmlElement("VerticalPixelsPerMM")]
			public double VerticalPixelsPerMM;
		}

		/// <summary>
		/// The relative path resolves against the current working directory.
		/// </summary>
		static string ConfigPath = "DisplayCalibration.xml";
		/// <summary>
		/// Uses ReadXml, so a missing or unreadable file gives zeros, which the constructor treats
		/// as uncalibrated.
		/// </summary>
		public static ScreenCalibration LoadDisplayCalibration()
		{
			return Configuration.ReadXml<ScreenCalibration>(ConfigPath);
		}

		public DisplayCalibration()
		{
			InitializeComponent();

			ScreenCalibration sc = LoadDisplayCalibration();
			// A zero factor leaves the box empty; otherwise the length is shown with two decimals.
			if (sc.HorizontalPixelsPerMM > 0)
				tb_Horizontal.Text = (RulerPixels / sc.HorizontalPixelsPerMM).ToString("F2");
			if (sc.VerticalPixelsPerMM > 0)
				tb_Vertical.Text = (RulerPixels / sc.VerticalPixelsPerMM).ToString("F2");
		}

		private void InitializeComponent()
		{
			this.c_Horizontal = new CalibControl(true);
			this.c_Vertical = new CalibControl(false);
			this.l_Help = new Label();
			this.l_Horizontal = new Label();
			this.l_Vertical = new Label();
			this.tb_Horizontal = new TextBox();
			this.tb_Vertical = new TextBox();
			this.b_Save = new Button();
			this.b_Abort = new Button();
			this.SuspendLayout();
			// 
			// c_Horizontal
			// 
			this.c_Horizontal.Location = new System.Drawing.Point(12, 12);
			this.c_Horizontal.Name = "c_Horizontal";
			this.c_Horizontal.Size = new System.Drawing.Size(260, 50);
			this.c_Horizontal.TabIndex = 0;
			// 
			// c_Vertical
			// 
			this.c_Vertical.Location = new System.Drawing.Point(290, 12);
			this.c_Vertical.Name = "c_Vertical";
			this.c_Vertical.Size = new System.Drawing.Size(90, 240);
			this.c_Vertical.TabIndex = 1;
			// 
			// l_Horizontal
			// 
			this.l_Horizontal.Location = new System.Drawing.Point(12, 72);
			this.l_Horizontal.Name = "l_Horizontal";
			this.l_Horizontal.Size = new System.Drawing.Size(260, 16);
			this.l_Horizontal.Text = "Horizontal ruler, 0 to 200, measured in mm:";
			// 
			// tb_Horizontal
			// 
			this.tb_Horizontal.Location = new System.Drawing.Point(12, 90);
			this.tb_Horizontal.Name = "tb_Horizontal";
			this.tb_Horizontal.Size = new System.Drawing.Size(100, 20);
			this.tb_Horizontal.TabIndex = 2;
			// 
			// l_Vertical
			// 
			this.l_Vertical.Location = new System.Drawing.Point(12, 122);
			this.l_Vertical.Name = "l_Vertical";
			this.l_Vertical.Size = new System.Drawing.Size(260, 16);
			this.l_Vertical.Text = "Vertical ruler, 0 to 200, measured in mm:";
			// 
			// tb_Vertical
			// 
			this.tb_Vertical.Location = new System.Drawing.Point(12, 140);
			this.tb_Vertical.Name = "tb_Vertical";
			this.tb_Vertical.Size = new System.Drawing.Size(100, 20);
			this.tb_Vertical.TabIndex = 3;
			// 
			// l_Help
			// 
			this.l_Help.Location = new System.Drawing.Point(12, 172);
			this.l_Help.Name = "l_Help";
			this.l_Help.Size = new System.Drawing.Size(260, 80);
			this.l_Help.Text = "Hold a ruler to the screen and type the length of each line from 0 to 200. " +
				"After Save, tracings are shown at real size.";
			// 
			// b_Save
			// 
			this.b_Save.Location = new System.Drawing.Point(12, 262);
			this.b_Save.Name = "b_Save";
			this.b_Save.Size = new System.Drawing.Size(75, 23);
			this.b_Save.TabIndex = 4;
			this.b_Save.Text = "Save";
			this.b_Save.Click += new EventHandler(this.b_Save_Click);
			// 
			// b_Abort
			// 
			this.b_Abort.DialogResult = DialogResult.Cancel;
			this.b_Abort.Location = new System.Drawing.Point(97, 262);
			this.b_Abort.Name = "b_Abort";
			this.b_Abort.Size = new System.Drawing.Size(75, 23);
			this.b_Abort.TabIndex = 5;
			this.b_Abort.Text = "Abort";
			this.b_Abort.Click += new EventHandler(this.b_Abort_Click);
			// 
			// DisplayCalibration
			// 
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Abort;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 297);
			this.Controls.Add(this.c_Horizontal);
			this.Controls.Add(this.c_Vertical);
			this.Controls.Add(this.l_Horizontal);
			this.Controls.Add(this.tb_Horizontal);
			this.Controls.Add(this.l_Vertical);
			this.Controls.Add(this.tb_Vertical);
			this.Controls.Add(this.l_Help);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Abort);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DisplayCalibration";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Display calibration";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		static bool ReadLength(TextBox tb, out double mm)
		{
			// Rejects empty text, zero, negatives, infinity and NaN; TryParse uses the current
			// culture, so the decimal separator follows the user's locale.
			return double.TryParse(tb.Text.Trim(), out mm) && mm > 0 && !double.IsInfinity(mm);
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			double h, v;
			if (!ReadLength(tb_Horizontal, out h) || !ReadLength(tb_Vertical, out v))
			{
				MessageBox.Show(this, "Please type the measured length of each ruler in mm, a number above 0.",
					"Can't save", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			ScreenCalibration sc = new ScreenCalibration();
			// Example: a horizontal ruler measured as 52.91 mm gives 200 / 52.91, about 3.78
			// pixels per mm.
			sc.HorizontalPixelsPerMM = RulerPixels / h;
			sc.VerticalPixelsPerMM = RulerPixels / v;

			Configuration.WriteXml(ConfigPath, sc);

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_Abort_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
