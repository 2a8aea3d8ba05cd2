/*
 * Runs a scan-and-trace dialog: the user picks a right or left side, can change the saved scan
 * settings, then scans through TwainMan and turns a blue outline in the scanned image into a ring
 * of radii in millimetres. b_Continue_Click starts the scan, and the ImageScanned event reaches
 * EndingScan, which calls ScanBlock and closes the form with OK or Cancel. ScanBlock casts rays
 * from the image centre in two passes, recentres and optionally smooths the outline, and converts
 * it to scaled millimetres. It then re-measures each ray against a polygon region of the outline
 * and shows the result in l_Preview. The public static fields hold the settings that
 * LoadElensConfig and b_Return_Click share with the scan code.
 */
namespace MivaVan
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;
	using Elens;
	using Elens.core;

	public class elens : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created on first need by b_Continue_Click or b_SelectScanner_Click, and released in
		/// Dispose.
		/// </summary>
		private TwainMan tm;
		private System.Windows.Forms.PictureBox b_Right;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox b_Left;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Continue;
		private System.Windows.Forms.Panel p_Start;
		private System.Windows.Forms.Label l_Status;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ProgressBar pb_Morph;
		private System.Windows.Forms.Panel p_Processing;
		/// <summary>
		/// Starts as NoSide, the enum's first value, so Continue refuses to scan until one of the
		/// side pictures has been clicked.
		/// </summary>
		private Side sidetouse;
		private System.Windows.Forms.Button b_SelectScanner;
		private System.Windows.Forms.Button b_Profiles;
		private System.Windows.Forms.Panel p_Profiles;
		private System.Windows.Forms.Button b_Return;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.ComboBox cb_DPI;
		private System.Windows.Forms.TextBox cb_MinED;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox8;
		public LensViewSimple l_Preview;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cb_TracingPoints;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.CheckBox cb_UseSmoothing;

		/// <summary>
		/// Holds the traced outline in pixels for the else branch of ScanBlock; EndingScan clears
		/// it before each trace, so the full trace runs.
		/// </summary>
		System.Drawing.PointF[] lastp = null;

		/// <summary>
		/// One radius per tracing point in millimetres, shared with l_Preview so the preview
		/// redraws as each ray is measured.
		/// </summary>
		double[] previewpt;

		public static int calibvalue = 0;
		public enum Side {NoSide, RightSide, LeftSide};
		public static int dpi = 600;
		public static double xremoval = 207;
		public static double yremoval = 228;
		public static double MinED = 9;
		/// <summary>
		/// Passed to tm.Scan with dpi for both axes; the trace code reads pixels at that dpi.
		/// </summary>
		public static RectangleF ScanRect = new RectangleF(1, 1, 3.5f, 3.5f);
		public static int TracingPoints = 1024;
		public static bool UseSmoothing = false;
		public static int DoubleCheck = 1;
		public static int BlueMode = 0;
		public static int ScannerType = 1;

		/// <summary>
		/// The config is loaded before InitializeComponent, so dpi, TracingPoints and the other
		/// statics are set before any handler uses them.
		/// </summary>
		public elens()
		{
			LoadElensConfig();
			InitializeComponent();

			//Setup and start
			l_Preview.rightsideonly = true;


			// The two side pictures come from GIFs embedded in the assembly; each stream is closed
			// once its image is loaded.
			System.Reflection.Assembly a = this.GetType().Assembly;

			System.IO.Stream s = a.GetManifestResourceStream("MivaVan.Resources.lln.gif");
			b_Left.Image = Image.FromStream(s);
			s.Close();
			s = a.GetManifestResourceStream("MivaVan.Resources.rln.gif");
			b_Right.Image = Image.FromStream(s);
			s.Close();

			// Only one of the three full-size panels is visible at a time; the handlers below
			// switch between them.
			p_Start.Visible = true;
			p_Profiles.Visible = false;
			p_Processing.Visible = false;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the scanner wrapper is released here, and tm is set to null so a later dispose
			// call skips it.
			if(disposing && tm != null)
			{
				tm.Dispose();
				tm = null;
			}
			base.Dispose(disposing);

		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(elens));
			this.b_Right = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.b_Left = new System.Windows.Forms.PictureBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Continue = new System.Windows.Forms.Button();
			this.p_Start = new System.Windows.Forms.Panel();
			this.b_SelectScanner = new System.Windows.Forms.Button();
			this.b_Profiles = new System.Windows.Forms.Button();
			this.p_Processing = new System.Windows.Forms.Panel();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.pb_Morph = new System.Windows.Forms.ProgressBar();
			this.l_Status = new System.Windows.Forms.Label();
			this.p_Profiles = new System.Windows.Forms.Panel();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.cb_UseSmoothing = new System.Windows.Forms.CheckBox();
			this.cb_TracingPoints = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cb_MinED = new System.Windows.Forms.TextBox();
			this.cb_DPI = new System.Windows.Forms.ComboBox();
			this.b_Return = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.l_Preview = new LensViewSimple();
			((System.ComponentModel.ISupportInitialize)(this.b_Right)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.b_Left)).BeginInit();
			this.p_Start.SuspendLayout();
			this.p_Processing.SuspendLayout();
			this.groupBox8.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.p_Profiles.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// b_Right
			// 
			this.b_Right.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_Right.Location = new System.Drawing.Point(0, 0);
			this.b_Right.Name = "b_Right";
			this.b_Right.Size = new System.Drawing.Size(247, 252);
			this.b_Right.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.b_Right.TabIndex = 0;
			this.b_Right.TabStop = false;
			this.b_Right.Click += new System.EventHandler(this.b_Right_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.splitContainer1);
			this.groupBox1.Location = new System.Drawing.Point(8, 7);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(512, 271);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Select side";
			// 
			// b_Left
			// 
			this.b_Left.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_Left.Location = new System.Drawing.Point(0, 0);
			this.b_Left.Name = "b_Left";
			this.b_Left.Size = new System.Drawing.Size(255, 252);
			this.b_Left.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.b_Left.TabIndex = 1;
			this.b_Left.TabStop = false;
			this.b_Left.Click += new System.EventHandler(this.b_Left_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.b_Cancel.Location = new System.Drawing.Point(136, 288);
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Size = new System.Drawing.Size(128, 23);
			this.b_Cancel.TabIndex = 3;
			this.b_Cancel.Text = "Abort";
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// b_Continue
			// 
			this.b_Continue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.b_Continue.Location = new System.Drawing.Point(8, 288);
			this.b_Continue.Name = "b_Continue";
			this.b_Continue.Size = new System.Drawing.Size(128, 23);
			this.b_Continue.TabIndex = 4;
			this.b_Continue.Text = "Continue";
			this.b_Continue.Click += new System.EventHandler(this.b_Continue_Click);
			// 
			// p_Start
			// 
			this.p_Start.Controls.Add(this.b_SelectScanner);
			this.p_Start.Controls.Add(this.b_Continue);
			this.p_Start.Controls.Add(this.b_Cancel);
			this.p_Start.Controls.Add(this.b_Profiles);
			this.p_Start.Controls.Add(this.groupBox1);
			this.p_Start.Dock = System.Windows.Forms.DockStyle.Fill;
			this.p_Start.Location = new System.Drawing.Point(0, 0);
			this.p_Start.Name = "p_Start";
			this.p_Start.Size = new System.Drawing.Size(528, 320);
			this.p_Start.TabIndex = 5;
			// 
			// b_SelectScanner
			// 
			this.b_SelectScanner.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.b_SelectScanner.Location = new System.Drawing.Point(264, 288);
			this.b_SelectScanner.Name = "b_SelectScanner";
			this.b_SelectScanner.Size = new System.Drawing.Size(128, 23);
			this.b_SelectScanner.TabIndex = 5;
			this.b_SelectScanner.Text = "Select Scanner";
			this.b_SelectScanner.Click += new System.EventHandler(this.b_SelectScanner_Click);
			// 
			// b_Profiles
			// 
			this.b_Profiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.b_Profiles.Location = new System.Drawing.Point(392, 288);
			this.b_Profiles.Name = "b_Profiles";
			this.b_Profiles.Size = new System.Drawing.Size(128, 23);
			this.b_Profiles.TabIndex = 1;
			this.b_Profiles.Text = "Advanced Config";
			this.b_Profiles.Click += new System.EventHandler(this.b_NewProfile_Click);
			// 
			// p_Processing
			// 
			this.p_Processing.Controls.Add(this.groupBox8);
			this.p_Processing.Controls.Add(this.groupBox3);
			this.p_Processing.Dock = System.Windows.Forms.DockStyle.Fill;
			this.p_Processing.Location = new System.Drawing.Point(0, 0);
			this.p_Processing.Name = "p_Processing";
			this.p_Processing.Size = new System.Drawing.Size(528, 320);
			this.p_Processing.TabIndex = 6;
			// 
			// groupBox8
			// 
			this.groupBox8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox8.Controls.Add(this.l_Preview);
			this.groupBox8.Location = new System.Drawing.Point(8, 0);
			this.groupBox8.Name = "groupBox8";
			this.groupBox8.Size = new System.Drawing.Size(512, 208);
			this.groupBox8.TabIndex = 2;
			this.groupBox8.TabStop = false;
			this.groupBox8.Text = "Processing Preview";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox3.Controls.Add(this.pb_Morph);
			this.groupBox3.Controls.Add(this.l_Status);
			this.groupBox3.Location = new System.Drawing.Point(8, 208);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(512, 100);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Processing Status";
			// 
			// pb_Morph
			// 
			this.pb_Morph.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pb_Morph.Location = new System.Drawing.Point(8, 56);
			this.pb_Morph.Name = "pb_Morph";
			this.pb_Morph.Size = new System.Drawing.Size(496, 23);
			this.pb_Morph.TabIndex = 1;
			// 
			// l_Status
			// 
			this.l_Status.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.l_Status.Location = new System.Drawing.Point(16, 24);
			this.l_Status.Name = "l_Status";
			this.l_Status.Size = new System.Drawing.Size(488, 23);
			this.l_Status.TabIndex = 0;
			this.l_Status.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p_Profiles
			// 
			this.p_Profiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.p_Profiles.Controls.Add(this.groupBox7);
			this.p_Profiles.Controls.Add(this.b_Return);
			this.p_Profiles.Location = new System.Drawing.Point(0, 0);
			this.p_Profiles.Name = "p_Profiles";
			this.p_Profiles.Size = new System.Drawing.Size(528, 320);
			this.p_Profiles.TabIndex = 7;
			// 
			// groupBox7
			// 
			this.groupBox7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox7.Controls.Add(this.cb_UseSmoothing);
			this.groupBox7.Controls.Add(this.cb_TracingPoints);
			this.groupBox7.Controls.Add(this.label5);
			this.groupBox7.Controls.Add(this.label4);
			this.groupBox7.Controls.Add(this.label3);
			this.groupBox7.Controls.Add(this.cb_MinED);
			this.groupBox7.Controls.Add(this.cb_DPI);
			this.groupBox7.Location = new System.Drawing.Point(8, 10);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(512, 84);
			this.groupBox7.TabIndex = 10;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = "e.lens Config";
			// 
			// cb_UseSmoothing
			// 
			this.cb_UseSmoothing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cb_UseSmoothing.Location = new System.Drawing.Point(264, 48);
			this.cb_UseSmoothing.Name = "cb_UseSmoothing";
			this.cb_UseSmoothing.Size = new System.Drawing.Size(240, 24);
			this.cb_UseSmoothing.TabIndex = 10;
			this.cb_UseSmoothing.Text = "Use shape smoothing";
			// 
			// cb_TracingPoints
			// 
			this.cb_TracingPoints.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cb_TracingPoints.Location = new System.Drawing.Point(368, 24);
			this.cb_TracingPoints.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_TracingPoints.Name = "cb_TracingPoints";
			this.cb_TracingPoints.Size = new System.Drawing.Size(136, 21);
			this.cb_TracingPoints.TabIndex = 9;
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.Location = new System.Drawing.Point(256, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 23);
			this.label5.TabIndex = 8;
			this.label5.Text = "TracingPoints";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 23);
			this.label4.TabIndex = 7;
			this.label4.Text = "Minimum ED";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 23);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "DPI";
			// 
			// cb_MinED
			// 
			this.cb_MinED.Location = new System.Drawing.Point(112, 48);
			this.cb_MinED.Name = "cb_MinED";
			this.cb_MinED.Size = new System.Drawing.Size(144, 20);
			this.cb_MinED.TabIndex = 4;
			this.cb_MinED.Text = "18";
			// 
			// cb_DPI
			// 
			this.cb_DPI.Location = new System.Drawing.Point(112, 24);
			this.cb_DPI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DPI.Name = "cb_DPI";
			this.cb_DPI.Size = new System.Drawing.Size(144, 21);
			this.cb_DPI.TabIndex = 2;
			// 
			// b_Return
			// 
			this.b_Return.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.b_Return.Location = new System.Drawing.Point(8, 296);
			this.b_Return.Name = "b_Return";
			this.b_Return.Size = new System.Drawing.Size(512, 23);
			this.b_Return.TabIndex = 0;
			this.b_Return.Text = "Return";
			this.b_Return.Click += new System.EventHandler(this.b_Return_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(3, 16);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.b_Right);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.b_Left);
			this.splitContainer1.Size = new System.Drawing.Size(506, 252);
			this.splitContainer1.SplitterDistance = 247;
			this.splitContainer1.TabIndex = 2;
			// 
			// l_Preview
			// 
			this.l_Preview.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.l_Preview.dbl = 0;
			this.l_Preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.l_Preview.Location = new System.Drawing.Point(3, 16);
			this.l_Preview.Name = "l_Preview";
			this.l_Preview.pt = new double[1];
			this.l_Preview.Size = new System.Drawing.Size(506, 189);
			this.l_Preview.TabIndex = 0;
			// 
			// elens
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 320);
			this.Controls.Add(this.p_Start);
			this.Controls.Add(this.p_Profiles);
			this.Controls.Add(this.p_Processing);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "elens";
			this.Text = "Scan Tracing";
			((System.ComponentModel.ISupportInitialize)(this.b_Right)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.b_Left)).EndInit();
			this.p_Start.ResumeLayout(false);
			this.p_Processing.ResumeLayout(false);
			this.groupBox8.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.p_Profiles.ResumeLayout(false);
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		

		/// <summary>
		/// Marks the right side as chosen and swaps in the other right-side picture, putting back
		/// the left picture the constructor loaded.
		/// </summary>
		private void b_Right_Click(object sender, System.EventArgs e)
		{
			sidetouse = Side.RightSide;
			System.Reflection.Assembly a = this.GetType().Assembly;

			System.IO.Stream s = a.GetManifestResourceStream("MivaVan.Resources.lln.gif");
			b_Left.Image = Image.FromStream(s);
			s.Close();
			s = a.GetManifestResourceStream("MivaVan.Resources.rlnh.gif");
			b_Right.Image = Image.FromStream(s);
			s.Close();
		}

		/// <summary>
		/// Mirror of b_Right_Click for the left side.
		/// </summary>
		private void b_Left_Click(object sender, System.EventArgs e)
		{
			sidetouse = Side.LeftSide;
			System.Reflection.Assembly a = this.GetType().Assembly;

			System.IO.Stream s = a.GetManifestResourceStream("MivaVan.Resources.llnh.gif");
			b_Left.Image = Image.FromStream(s);
			s.Close();
			s = a.GetManifestResourceStream("MivaVan.Resources.rln.gif");
			b_Right.Image = Image.FromStream(s);
			s.Close();
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Each ray radius in previewpt starts at 5.0 mm, so the preview shows a small circle until
		/// the trace replaces values.
		/// </summary>
		public void b_Continue_Click(object sender, System.EventArgs e)
		{
			if (sidetouse==Side.NoSide)
			{
				MessageBox.Show(this,"Please first select a side to use", "Can't continue scanning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			previewpt = new double[TracingPoints];
			for (int i = 0; i < previewpt.Length; i++)
			{
				previewpt[i] = 5.0;
			}
			l_Preview.pt = previewpt;

			p_Start.Visible = false;
			p_Profiles.Visible = false;
			p_Processing.Visible = true;

			// Relative paths such as elens.jpg and ElensConfig.xml resolve against the current
			// directory, so it is reset to the program folder here and after each scanner call.
			System.IO.Directory.SetCurrentDirectory(Application.StartupPath);

			if(tm == null)
			{
				tm = new TwainMan();
			}

			// The trace runs in EndingScan when the scanner raises ImageScanned, not in this
			// method.
			tm.ImageScanned+=new ImageScannedEventHandler(EndingScan);

			pb_Morph.Minimum	= 0;
			// Matches the increments made in ScanBlock: 100 for the grab, TracingPoints/2 for the
			// first pass, and TracingPoints each for the second pass and the region check. With
			// 512 points the maximum is 100 + 256 + 512 + 512 = 1380.
			pb_Morph.Maximum	= 100 +TracingPoints/2 + TracingPoints + TracingPoints;
			pb_Morph.Step		= 1;
			pb_Morph.Value		= 0;

			l_Status.Text		= "Retrieving image from scanner...";

			// Lets the panel switch and status text paint before the scan call blocks the UI
			// thread.
			Application.DoEvents();

			tm.Scan(ScanRect,dpi,dpi);
		}

		/// <summary>
		/// Maps a colour to Color.Blue when any of three RGB rules matches, else returns it
		/// unchanged. For example (100,120,60) passes the second rule, (190,190,250) the third,
		/// while (100,100,40) passes none. Because System.Drawing.Color equality also compares
		/// named-colour identity, callers' c==Color.Blue holds only for colours this method
		/// replaced.
		/// </summary>
		Color FixBlue(Color c)
		{
			if (
				((c.R<50) && (c.G<50) && (c.B>20)) ||
				((c.R<185) && (c.G<185) && (c.B>50)) ||
				((c.R<200) && (c.G<200) && (c.B>240))
				)
			{
				c = Color.Blue;
			}
			return c;
		}

		/// <summary>
		/// Returns false only when the first pass finds no outline on ray 0; every other miss is
		/// filled from a neighbour. Afterwards l_Preview shows the final radii in millimetres.
		/// </summary>
		private bool ScanBlock(Image imScan, string message)
		{
			double inc = 0.5;
			l_Preview.pt = previewpt;
			l_Preview.Invalidate();
			l_Preview.Update();

			System.IO.Directory.SetCurrentDirectory(Application.StartupPath);

			l_Status.Text		= message;
			Application.DoEvents();

			//Advance bar from grab
			pb_Morph.Value = 100;

			//Center
			l_Status.Text = "Centering image...";

			Application.DoEvents();
			PointF [] pta = new PointF[TracingPoints];

			double[] ptb = new double[TracingPoints];

			// The pixel trace runs only when no earlier outline is kept in lastp.
			if (lastp == null)
			{
				int reduceheight = 0;

				if (ScannerType == 1)
				{
					// Both scanner types trim the same dpi-proportional amount, half of it from
					// each edge. The scan is copied at its own scale, so a pixel stays 1/dpi inch.
					reduceheight = (int)(0.3165354330708661 * dpi);
				}
				else if (ScannerType == 2)
				{
					reduceheight = (int)(0.3165354330708661 * dpi);
				}

				// Crops reduceheight pixels from the width and height, half from each side,
				// without scaling. At 600 dpi reduceheight is (int)189.92 = 189, so the copy
				// starts 94 pixels in from the top-left.
				Bitmap newscan = new Bitmap(imScan.Width - reduceheight, imScan.Height - reduceheight, imScan.PixelFormat);
				Graphics g		= Graphics.FromImage(newscan);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g.DrawImage(imScan, new Rectangle(0, 0, newscan.Width, newscan.Height), reduceheight / 2, reduceheight / 2, newscan.Width, newscan.Height, GraphicsUnit.Pixel);
				g.Dispose();

				// When BlueMode is 1, every pixel is classified once and the result is written to
				// elens.jpg in the current directory.
				if (BlueMode == 1) 
				{ 
					//Clean up the image, its a bit more complext then we need, but it should work for most cases
					l_Status.Text = "Cleaning image...";
					Color cb;
					for (int y = 0; y < newscan.Height; y++) 
					{
						for (int x = 0; x < newscan.Width; x++) 
						{
							cb = newscan.GetPixel(x, y); 
							cb = FixBlue(cb);
							newscan.SetPixel(x, y, cb);
						}
					}

					newscan.Save("elens.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
				}

				// GetPixel on the UnsafeBitmap is used between StartGetPixel here and EndGetPixel
				// after the second pass.
				UnsafeBitmap bb = new UnsafeBitmap(newscan);
				bb.StartGetPixel();

				double MaxX = -100000;
				double MinX = 100000;
				double MaxY = -100000;
				double MinY = 100000;

				// The first pass measures from the middle of the cropped image; the outline's true
				// centre is worked out afterwards.
				double CenterX = (double)newscan.Width / 2;
				double CenterY = (double)newscan.Height /2;
			
				double MaxDistance = Math.Sqrt(Math.Pow(CenterX,2) + Math.Pow(CenterY,2));

				// MinED in millimetres turned into pixels: 9 mm at 600 dpi is 9 / 25.4 × 600 ≈
				// 212.6 pixels, the radius where second-pass rays start.
				double mindist = MinED / 25.4 * dpi;
				// The first pass only samples every fourth ray, enough to find the outline's
				// extents for recentring.
				for(int i=0;i<ptb.Length;i+=4)
				{
					bool found = false;
					double currx=0;
					double curry=0;

					if(((i)%2) == 0)
					{
						pb_Morph.Increment(2);
						Application.DoEvents();
					}
					double lastx=0;
					double lasty=0;
					// Rays start 10 pixels out and grow by inc (0.5 px); the inner do-while keeps
					// stepping until the integer pixel changes, so no pixel is tested twice.
					double dist = 10;
					while((!found) && (dist < MaxDistance))
					{
						int lasti = i;
						int lastj = 1; //Repeats (don't go forward, we know its already false at that)
						do
						{
							dist +=inc;
							currx = CenterX - Common.MySin(lasti,ptb.Length * lastj) * dist;
							curry = CenterY - Common.MyCos(lasti,ptb.Length * lastj) * dist;
						}
						while(((int)currx == (int)lastx) && ((int)curry == (int)lasty));
					
						lastx=currx;
						lasty=curry;

						if((currx > 0) && (curry > 0) && (currx < newscan.Width) && (curry < newscan.Height))
						{

							Color c;

							c = bb.GetPixel((int)currx, (int)curry);
							c = FixBlue(c);

							// A blue pixel counts only if the next DoubleCheck distinct pixels
							// further out on the same ray are also blue; with DoubleCheck = 1 that
							// is one more pixel.
							if(c==Color.Blue)
							{
								//If DoubleCheckBlue is checked, check for two blue's in a row...

								bool pass=true;
								{ //Block for local variables
									double lastdetx=currx;
									double lastdety=curry;
									double newdetx=currx;
									double newdety=curry;
									double lastdept=dist;
									for(int DblCheck=0;DblCheck<DoubleCheck;DblCheck++)
									{
										do
										{
											lastdept+=inc;
											newdetx = CenterX - Common.MySin(lasti,ptb.Length * lastj) * lastdept;
											newdety = CenterY - Common.MyCos(lasti,ptb.Length * lastj) * lastdept;
										} while (((int)newdetx == (int)lastdetx) && ((int)newdety == (int)lastdety));
									
										// A step past the image's edge ends the check: the pixel doesn't pass.
										if ((newdetx < 0) || (newdety < 0) || (newdetx >= newscan.Width) || (newdety >= newscan.Height))
										{
											pass = false;
											break;
										}
										c = bb.GetPixel((int)newdetx, (int)newdety);
									
										c = FixBlue(c);
										if (c!=Color.Blue)
										{
											pass = false;
										}
										lastdetx=newdetx;
										lastdety=newdety;
									}
								} // End block
							
								if (pass)
								{
									found=true;
								}
							}
						}
						else
						{
							// Leaving the image ends this ray's search with found still false.
							dist = MaxDistance;
						}
					}

					if(!found)
					{
						if(i!=0)
						{
							// Takes the radius of the previous ray of this pass, four places back.
							dist = Math.Sqrt(Math.Pow(pta[i-4].X,2) + Math.Pow(pta[i-4].Y,2));
							found=true;
						}
					}

					// Pixel radius to millimetres for the preview: 300 px at 600 dpi gives 12.7
					// mm.
					previewpt[i] = dist / dpi * 25.4;

					l_Preview.pt = previewpt;
					l_Preview.Invalidate();
					l_Preview.Update();

					if (found) //We have a point!
					{
						// Stored as offsets from the centre with the opposite sign to the pixel
						// step above; the second pass and region check use the same convention.
						currx = (Common.MySin(i,ptb.Length) * dist);
						curry = (Common.MyCos(i,ptb.Length) * dist);

						if (currx > MaxX)
						{
							MaxX = currx;
						}
						if (currx < MinX)
						{
							MinX = currx;
						}
						if (curry > MaxY)
						{
							MaxY = curry;
						}
						if (curry < MinY)
						{ 
							MinY = curry;
						}
						pta[i].X =  (float)currx;
						pta[i].Y =  (float)curry;
					}
					else //No point found!
					{
						bb.Dispose();
						bb=null;
						newscan.Dispose();
						newscan = null;
						MessageBox.Show(this,"Can't find point for radian " + i);
						return false;
					}
				}

				//Adjust center point
				l_Status.Text = "Generating shape from image...";
				int ErrorCount = 0;

				// Moves the centre to the middle of the found extents. With MaxX = 300 and MinX =
				// -200 the outline spans CenterX-300 to CenterX+200 in pixels, so CenterX drops by
				// (300-200)/2 = 50.
				CenterX = CenterX - ((Math.Abs(MaxX) - Math.Abs(MinX))/2);
				CenterY = CenterY - ((Math.Abs(MaxY) - Math.Abs(MinY))/2);

				MaxDistance = Math.Sqrt(Math.Pow(CenterX,2) + Math.Pow(CenterY,2)) + 10;

				MaxX = -100000;
				MinX = 100000;
				MaxY = -100000;
				MinY = 100000;
				// The second pass measures every ray from the new centre, starting at mindist so
				// anything closer to the centre is ignored.
				for(int i=0;i<ptb.Length;i++)
				{

					bool found = false;
					double lastx = 0.0;
					double lasty = 0.0;

					if(((i)%2) == 0)
					{
						pb_Morph.Increment(2);
						Application.DoEvents();
					}


					double currx=0;
					double curry=0;
					// Unlike the first pass, a step at or below zero does not end the ray; it
					// keeps growing until MaxDistance.
					double dist = mindist;
					while((!found) && (dist < MaxDistance))
					{
						int lasti = i;
						int lastj = 1; //Repeats (don't go forward, we know its already false at that)
						do
						{
							dist +=inc;
							currx = CenterX - Common.MySin(lasti,ptb.Length * lastj) * dist;
							curry = CenterY - Common.MyCos(lasti,ptb.Length * lastj) * dist;
						} while (((int)currx == (int)lastx) && ((int)curry == (int)lasty));
					
						lastx=currx;
						lasty=curry;

						if((currx > 0) && (curry > 0))
						{
							if((currx < Math.Abs(newscan.Width)) && (curry < Math.Abs(newscan.Height)))
							{
								Color c;
								c = bb.GetPixel((int)currx, (int)curry);
								c = FixBlue(c);
								if (c==Color.Blue)
								{
									//If DoubleCheckBlue is checked, check for two blue's in a row...
									bool pass=true;
								
									{ //Block for local variables
										double lastdetx=currx;
										double lastdety=curry;
										double newdetx=currx;
										double newdety=curry;
										double lastdept=dist;
										for(int DblCheck=0;DblCheck<DoubleCheck;DblCheck++)
										{
											do
											{
												lastdept+=inc;
												newdetx = CenterX - Common.MySin(lasti,ptb.Length * lastj) * lastdept;
												newdety = CenterY - Common.MyCos(lasti,ptb.Length * lastj) * lastdept;
											} while (((int)newdetx == (int)lastdetx) && ((int)newdety == (int)lastdety));
										
											if ((newdetx < 0) || (newdety < 0) || (newdetx >= newscan.Width) || (newdety >= newscan.Height))
											{
												pass = false;
												break;
											}
											c = bb.GetPixel((int)newdetx, (int)newdety);
										
											c = FixBlue(c);
											if (c!=Color.Blue)
											{
												pass = false;
											}
											lastdetx=newdetx;
											lastdety=newdety;
										}
									} // End block
								
									if (pass)
									{
										found=true;
									}
								}
							}
							else
							{
								dist = MaxDistance;
							}
						}
					}

					// For rays after the first, a miss reuses the previous ray's radius and counts
					// an error.
					if((!found) && (i > 0))
					{
						// Falls back to the previous ray's radius, converting its millimetre value
						// back to pixels, and counts it as an error.
						dist = previewpt[i-1] / 25.4 * dpi;
						ErrorCount++;
					}
					else if(!found)
					{
						// Ray 0 has no previous ray, so it probes the two directions a third of a
						// step either side, index 3i-1 and 3i+1 out of 3×ptb.Length.
						dist = mindist;
						while((!found) && (dist < MaxDistance))
						{
							int newi = (i*3)-1;
							int newj = 3;
							currx = CenterX - Common.MySin(newi,ptb.Length * newj) * dist;
							curry = CenterY - Common.MyCos(newi,ptb.Length * newj) * dist;
					
							if((currx > 0) && (curry > 0))
							{
								if((currx < newscan.Width) && (curry < newscan.Height))
								{
									Color c;
									c = bb.GetPixel((int)currx, (int)curry);
									c = FixBlue(c);
									if (c==Color.Blue)
									{
										//If DoubleCheckBlue is checked, check for two blue's in a row...
										bool pass=true;

										{
											//Block for local variables
											double lastdetx=currx;
											double lastdety=curry;
											double newdetx=currx;
											double newdety=curry;
											double lastdept=dist;
											for(int DblCheck=0;DblCheck<DoubleCheck;DblCheck++)
											{
												do
												{
													lastdept+=inc;
													newdetx = CenterX - Common.MySin(newi,ptb.Length * newj) * lastdept;
													newdety = CenterY - Common.MyCos(newi,ptb.Length * newj) * lastdept;
												} while (((int)newdetx == (int)lastdetx) && ((int)newdety == (int)lastdety));
											
												if ((newdetx < 0) || (newdety < 0) || (newdetx >= newscan.Width) || (newdety >= newscan.Height))
												{
													pass = false;
													break;
												}
												c = bb.GetPixel((int)newdetx, (int)newdety);
											
												c = FixBlue(c);
												if (c!=Color.Blue)
												{
													pass = false;
												}
												lastdetx=newdetx;
												lastdety=newdety;
											}
										} // End block
									
										if (pass)
										{
											found=true;
										}
									}
								}
								else
								{
									dist = MaxDistance;
								}
							}
							// This step also runs after a hit, so the stored radius is one inc
							// past the blue pixel.
							dist += inc;
						}

						if(found)
						{
							//Did one, do the other

							double goodd = dist;
							found = false;

							dist = mindist;
							while((!found) && (dist < MaxDistance))
							{
								int newi = (i*3)+1;
								int newj = 3;
								currx = CenterX - Common.MySin(newi,ptb.Length * newj) * dist;
								curry = CenterY - Common.MyCos(newi,ptb.Length * newj) * dist;
						
								if((currx > 0) && (curry > 0))
								{
									if((currx < newscan.Width) && (curry < newscan.Height))
									{
										Color c;
										c = bb.GetPixel((int)currx, (int)curry);
										c = FixBlue(c);
										if (c==Color.Blue)
										{
											//If DoubleCheckBlue is checked, check for two blue's in a row...
											bool pass=true;
										
											{
												//Block for local variables
												double lastdetx=currx;
												double lastdety=curry;
												double newdetx=currx;
												double newdety=curry;
												double lastdept=dist;
												for(int DblCheck=0;DblCheck<DoubleCheck;DblCheck++)
												{
													do
													{
														lastdept+=inc;
														newdetx = CenterX - Common.MySin(newi,ptb.Length * newj) * lastdept;
														newdety = CenterY - Common.MyCos(newi,ptb.Length * newj) * lastdept;
													} while (((int)newdetx == (int)lastdetx) && ((int)newdety == (int)lastdety));
												
													if ((newdetx < 0) || (newdety < 0) || (newdetx >= newscan.Width) || (newdety >= newscan.Height))
													{
														pass = false;
														break;
													}
													c = bb.GetPixel((int)newdetx, (int)newdety);
												
													c = FixBlue(c);
													if (c!=Color.Blue)
													{
														pass = false;
													}
													lastdetx=newdetx;
													lastdety=newdety;
												}
											} // End block
										
											if (pass)
											{
												found=true;
											}
										}
									}
									else
									{
										dist = MaxDistance;
									}
								}
								dist += inc;
							}
							if (found)
							{
								// Both neighbours hit: use their mean radius; if only the first
								// hit, its radius alone.
								dist = (goodd+dist)/2;
							}
							else
							{
								dist = goodd;
								found=true;
							}
						}
						else
						{
							// Neither neighbour hit: the user is told, but ray 0 takes mindist and
							// the trace carries on.
							ErrorCount++;
							MessageBox.Show(this,"Error in radian 0(bottom of tracing), unable to process tracing."
								,"Error Scanning Tracing",MessageBoxButtons.OK,MessageBoxIcon.Hand);
							dist = mindist;
							found = true;
						}
					}

					previewpt[i] = dist / dpi * 25.4;
					// Redrawing on every fourth ray keeps the repaint cost down in this per-point
					// loop.
					if (i % 4 == 0)
					{
						l_Preview.pt = previewpt;
						l_Preview.Invalidate();
						l_Preview.Update();
					}
					pta[i].X = (float)(Common.MySin(i,ptb.Length) * dist);
					pta[i].Y = (float)(Common.MyCos(i,ptb.Length) * dist);

					if (pta[i].X > MaxX)
					{
						MaxX = pta[i].X;
					}
					if (pta[i].X < MinX)
					{
						MinX = pta[i].X;
					}
					if (pta[i].Y > MaxY)
					{
						MaxY = pta[i].Y;
					}
					if (pta[i].Y < MinY)
					{
						MinY = pta[i].Y;
					}
				}

				bb.EndGetPixel();
				bb.Dispose();
				bb=null;
				newscan.Dispose();
				newscan = null;

				// Shifts the outline so its extents are symmetric: MaxX 260 and MinX -240 give
				// xrem 10, leaving 250 and -250.
				double xrem =(Math.Abs(MaxX) - Math.Abs(MinX))/2;

				double yrem =(Math.Abs(MaxY) - Math.Abs(MinY))/2;

				for(int i=0;i<ptb.Length;i++)
				{
					pta[i].X = (float)(pta[i].X - xrem);
					pta[i].Y = (float)(pta[i].Y - yrem);

				}

				if (ErrorCount > 5)
				{
					MessageBox.Show(this,"Please note that their where " + ErrorCount + " errors while scanning the tracing.  Its highly recommended you create a new--darker tracing and rescan"
						,"Errors in tracing",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				}

				// Smoothing ignores the first two and last two rays. The threshold is the mean gap
				// between a ray's radius and its neighbours' mean radius, plus 2 pixels. Any ray
				// beyond it is pulled to that neighbour mean along its own direction.
				if (UseSmoothing)
				{
					double averageerror = 0;
					int count = 0;
					for (int i = 0; i < ptb.Length; i++)
					{
						if ((i>1) && (i<ptb.Length - 2))
						{
							double m = Math.Sqrt(Math.Pow(pta[i].X,2) + Math.Pow(pta[i].Y,2));
							double m2 = Math.Sqrt(Math.Pow(pta[i-1].X,2) + Math.Pow(pta[i-1].Y,2));
							double m3 = Math.Sqrt(Math.Pow(pta[i+1].X,2) + Math.Pow(pta[i+1].Y,2));
							averageerror = averageerror + Math.Abs((((m2 + m3) / 2) ) - m); 
							count = count + 1;
						}
					}
					averageerror = (averageerror/count) + 2;
					for (int i = 0; i < ptb.Length; i++)
					{
						if ((i>1) && (i<ptb.Length - 2))
						{
							double m = Math.Sqrt(Math.Pow(pta[i].X,2) + Math.Pow(pta[i].Y,2));
							double m2 = Math.Sqrt(Math.Pow(pta[i-1].X,2) + Math.Pow(pta[i-1].Y,2));
							double m3 = Math.Sqrt(Math.Pow(pta[i+1].X,2) + Math.Pow(pta[i+1].Y,2));
							// pta is updated in place, so a ray changed here already counts as the
							// neighbour when the next ray is checked.
							if (Math.Abs((((m2 + m3) / 2) ) - m) > averageerror)
							{
								m = (m2 +m3) / 2;
								pta[i].X = (float)(Common.MySin(i,ptb.Length) * m);
								pta[i].Y = (float)(Common.MyCos(i,ptb.Length) * m);
							}
						}
					}
				}

				// A copy, not the pta array itself, since pta is rescaled below.
				lastp = new PointF[TracingPoints];
				for (int i = 0; i < TracingPoints; i++)
				{
					lastp[i].X = pta[i].X;
					lastp[i].Y = pta[i].Y;
				}
			}
			else //So we need to make small revisions
			{
				// Sets the bar as if both pixel passes had run, since they are skipped.
				pb_Morph.Value = 100 + TracingPoints / 2 + TracingPoints;
				for (int i = 0; i < TracingPoints; i++)
				{
					pta[i].X = lastp[i].X;
					pta[i].Y = lastp[i].Y;
				}
			}

			//We need to convert from pixels-->mm

			l_Status.Text = "Applying calibration values to shape...";
			
			System.Drawing.Drawing2D.GraphicsPath polypath = new System.Drawing.Drawing2D.GraphicsPath();

			PointF [] ptsb = new PointF[pta.Length];
			// Pixels become millimetres times 200, so one unit is 0.005 mm; the region and its
			// pixel-wise IsVisible test below then work at that resolution.
			double scalefactor = 200;
			double mind = 500 * scalefactor;
			double maxd = 0;

			for (int i =0; i < pta.Length; i++)
			{
				pta[i].X = (float)((double)pta[i].X / dpi * 25.4 * scalefactor);
				pta[i].Y = (float)((double)pta[i].Y / dpi * 25.4 * scalefactor);

				// Each coordinate moves toward zero by its share of the removal plus calibvalue,
				// weighted by the ray's sine or cosine size.
				if (pta[i].X < 0) 
				{
					pta[i].X = pta[i].X + (float)(Math.Abs(Common.MySin(i,pta.Length)) * (xremoval + calibvalue));
				}
				else
				{
					pta[i].X = pta[i].X - (float)(Math.Abs(Common.MySin(i,pta.Length)) * (xremoval + calibvalue));
				}
				if (pta[i].Y < 0)
				{
					pta[i].Y = pta[i].Y + (float)(Math.Abs(Common.MyCos(i,pta.Length)) * (yremoval + calibvalue));
				}
				else
				{
					pta[i].Y = pta[i].Y - (float)(Math.Abs(Common.MyCos(i,pta.Length)) * (yremoval + calibvalue));
				}

				// For the left side the outline is mirrored in X before the region is built.
				if (sidetouse == Side.RightSide)
				{
					ptsb[i].X = (int)pta[i].X;
				}
				else
				{
					ptsb[i].X = (int)(pta[i].X * -1);
				}
				ptsb[i].Y = (int)pta[i].Y;

				// mind and maxd bracket every radius with a 2-unit margin, so the region walk
				// below starts inside the outline and stops past it.
				double d = Math.Sqrt(Math.Pow(ptsb[i].X,2) + Math.Pow(ptsb[i].Y,2));
				if (d < mind)
				{
					mind = d -2;
				}
				if (d > maxd)
				{
					maxd = d +2;
				}
			}

			polypath.AddPolygon(ptsb);
			polypath.CloseAllFigures();
			// The polygon becomes a Region so each ray can find where it leaves the outline by
			// testing points.
			Region polyreg	= new Region(polypath);
			polypath.Dispose();

			Point drawPoint = new Point();

			l_Status.Text = "Verifying sizing(" + calibvalue + ")...";

			for (int i = 0; i < pta.Length; i++)
			{
				if (i % 2 == 0)
				{
					pb_Morph.Increment(2);
					Application.DoEvents();
				}

				bool found = true;
				int lastinalX = 0;
				int lastinalY = 0;

				double d = mind;

				// Walks out from mind in 0.5-unit steps, testing only when the integer point
				// changes, until the point leaves the region or maxd is reached.
				while((d < maxd) && (found != false))
				{
					int inalX = (int)(Common.MySin(i,pta.Length) * d);
					int inalY = (int)(Common.MyCos(i,pta.Length) * d);

					if ((inalX != lastinalX) || (inalY != lastinalY))
					{
						drawPoint.X = inalX;
						drawPoint.Y = inalY;
                        found = polyreg.IsVisible(drawPoint);
						lastinalX = inalX;
						lastinalY = inalY;
					}
					d += inc;
				}
				// Dividing by the scale factor gives the radius in millimetres.
				ptb[i] = d/scalefactor;
				previewpt[i] = ptb[i];
				if ((i % 4) == 0)
				{
					if (i < (previewpt.Length - 2))
						{
							// The next entry goes back to the 5 mm start value, marking where the
							// walk has reached in the preview.
							previewpt[i + 1] = 5;
						}
					l_Preview.pt = previewpt;
					l_Preview.Invalidate();
					l_Preview.Update();
				}

			} //End point loop
			polyreg.Dispose();
		
			// The preview keeps the ptb array; nulling the local variable below does not clear it.
			l_Preview.pt = ptb;
			l_Preview.dbl = 18;
			l_Preview.Invalidate();
			l_Preview.Update();
			pta=null;
			ptb=null;


			//If we made it this far, lets jump back
			this.Cursor	= Cursors.Arrow;

			return true; //Made it
		}

		/// <summary>
		/// Runs when TwainMan reports a scanned image; the trace result becomes the dialog result,
		/// and the form closes either way.
		/// </summary>
		private void EndingScan(Object sender, ImageScannedEventArgs e)
		{
			System.IO.Directory.SetCurrentDirectory(Application.StartupPath);

			// Clearing lastp forces ScanBlock to trace the new image from pixels.
			lastp = null;
			calibvalue = 0;
			bool worked= ScanBlock(e.Image,"Loading image...");
			this.Cursor	= Cursors.Arrow;
			if (worked)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}

	
		/// <summary>
		/// Opens the scanner's own selection through TwainMan, creating it if Continue has not yet.
		/// </summary>
		private void b_SelectScanner_Click(object sender, System.EventArgs e)
		{
			if (tm == null)
			{
				tm = new TwainMan();
			}

			tm.Select();

			System.IO.Directory.SetCurrentDirectory(Application.StartupPath);
		}

		/// <summary>The values chosen under Advanced Config, as ElensConfig.xml in the working directory holds them.</summary>
		public class ElensConfig
		{
			public int dpi = 600;
			public double MinED = 9.0;
			public int TracingPoints = 512;
			public bool UseSmoothing = true;
		}

		/// <summary>
		/// Relative path, read and written against the current directory.
		/// </summary>
		const string ElensConfigPath = "ElensConfig.xml";

		/// <summary>
		/// Overwrites the shared statics, so it undoes any unsaved change to them.
		/// </summary>
		private void LoadElensConfig()
		{
			// The saved values, or 600 dpi, 9 mm, 512 points and smoothing when ElensConfig.xml is absent
			// or unreadable. Xremoval and yremoval end up 0, so only calibvalue shifts the points.
			ElensConfig c = Configuration.ReadXml<ElensConfig>(ElensConfigPath);
			dpi = c.dpi;
			MinED = c.MinED;
			TracingPoints = c.TracingPoints;
			UseSmoothing = c.UseSmoothing;
			xremoval = yremoval = 0;
		}

		/// <summary>
		/// Writes the four settings the Advanced Config panel edits; the other statics are not
		/// saved.
		/// </summary>
		private void SaveElensConfig()
		{
			Configuration.WriteXml(ElensConfigPath, new ElensConfig { dpi = dpi, MinED = MinED, TracingPoints = TracingPoints, UseSmoothing = UseSmoothing });
		}

		/// <summary>
		/// Reloads the saved settings and fills the Advanced Config panel with them before showing
		/// it.
		/// </summary>
		private void b_NewProfile_Click(object sender, System.EventArgs e)
		{
			LoadElensConfig();

			cb_DPI.Items.Clear();
			cb_DPI.Sorted = true;
			// Six DPI choices, 400 to 900 in steps of 100; all have three digits, so the sorted
			// text order is numeric order.
			for(int x=400;x<=900;x+=100)
			{
				cb_DPI.Items.Add(x.ToString());
			}
			cb_DPI.SelectedItem = dpi.ToString();
			
			cb_TracingPoints.Items.Clear();
			cb_TracingPoints.Items.Add("100");
			cb_TracingPoints.Items.Add("128");
			cb_TracingPoints.Items.Add("400");
			cb_TracingPoints.Items.Add("512");
			cb_TracingPoints.Items.Add("800");
			cb_TracingPoints.Items.Add("1000");
			cb_TracingPoints.Items.Add("1024");
			cb_TracingPoints.SelectedItem = TracingPoints.ToString();

			cb_UseSmoothing.Checked = UseSmoothing;

			cb_MinED.Text	= MinED.ToString("N2");


			p_Processing.Visible	= false;
			p_Start.Visible			= false;
			p_Profiles.Visible		= true;
		}

		/// <summary>
		/// Reads the panel back into the statics, saves them, and returns to the start panel.
		/// </summary>
		private void b_Return_Click(object sender, System.EventArgs e)
		{
			// A minimum ED that isn't a number keeps the one before.
			MinED			= Double.TryParse(cb_MinED.Text, out double minED) ? minED : MinED;
			dpi				= int.Parse(cb_DPI.SelectedItem.ToString());
			TracingPoints	= int.Parse(cb_TracingPoints.SelectedItem.ToString());
			UseSmoothing	= cb_UseSmoothing.Checked;

			//All things calced
			SaveElensConfig();
			// Reloading after saving applies LoadElensConfig's other resets, such as xremoval and
			// yremoval, again.
			LoadElensConfig();
			p_Processing.Visible	= false;
			p_Profiles.Visible		= false;
			p_Start.Visible			= true;

			System.IO.Directory.SetCurrentDirectory(Application.StartupPath);
		}


	}
}
