/*
 * Loads and saves two XML settings files through XmlSerializer and lets the user edit both in one
 * dialog. The constructor reads the port file and the settings file, getting defaults when a file
 * is absent or fails to parse, and copies each value into its control. Save builds fresh objects
 * from the controls, overwrites both files and closes with OK. ReadXml and WriteXml are also used
 * by the display calibration form. The controls are placed in code by Row, which stacks each new
 * control under the last one in its group box, so the order of the Row calls fixes both position
 * and tab order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MivaVan
{
	/// <summary>
	/// Edits the tracer's port (TracerComConfig.xml) and the program's settings (TracerConfig.xml).
	/// </summary>
	public class Configuration : Form
	{
		/// <summary>
		/// The field names are the element names of TracerConfig.xml.
		/// </summary>
		public class MivaVanCfg
		{
			/// <summary>
			/// Written by name in the XML; a missing element, like a new MivaVanCfg, leaves the
			/// zero value Envoy_WTracer, and the combo box lists the values in declaration order.
			/// </summary>
			public enum TraceStyles { Envoy_WTracer, Direct, Online }

			public bool AutoStartTracer;
			public bool bRestrictMaxTraceModeToAscii;
			public TraceStyles TraceStyle;
			public string DirectStationID = "";
			public string OnlineUserName = "";
			public string OnlinePassword = "";
			public string OnlineSite = "";
			public string OnlineSiteFile = "";
			public string OnlineDefaultJobClass = "";
			public decimal FitInFrameVeryLoose;
			public decimal FitInFrameLoose;
			public decimal FitInFrameLittleLoose;
			public decimal FitInFramePerfectFit;
			public decimal FitInFrameLittleTight;
			public decimal FitInFrameTight;
			public decimal FitInFrameVeryTight;
		}

		// Relative paths resolve against the current working directory.
		const string ComConfigPath = "TracerComConfig.xml";
		const string TracerConfigPath = "TracerConfig.xml";

		public static elensCom.ComConfig LoadComConfig()
		{
			return ReadXml<elensCom.ComConfig>(ComConfigPath);
		}

		public static MivaVanCfg LoadTracerConfig()
		{
			return ReadXml<MivaVanCfg>(TracerConfigPath);
		}

		/// <summary>
		/// Returns the object it wrote, so a caller can save and go on using the same instance in
		/// one expression.
		/// </summary>
		public static MivaVanCfg SaveTracerConfig(MivaVanCfg cfg)
		{
			WriteXml(TracerConfigPath, cfg);
			return cfg;
		}

		/// <summary>
		/// An absent or unreadable file gives the defaults.
		/// </summary>
		internal static T ReadXml<T>(string path) where T : new()
		{
			if (File.Exists(path))
			{
				// Any exception while opening or deserializing is swallowed, so a malformed file
				// or one holding an unknown enum name also ends in the defaults below.
				try
				{
					using (XmlTextReader xmlReader = new XmlTextReader(path))
					{
						// With no resolver the reader fetches no external DTD or entity that the
						// file refers to.
						xmlReader.XmlResolver = null;
						return (T)new XmlSerializer(typeof(T)).Deserialize(xmlReader);
					}
				}
				catch
				{
				}
			}
			return new T();
		}

		internal static void WriteXml<T>(string path, T obj)
		{
			// The file is created or truncated before serializing starts; if serializing then
			// fails, the next ReadXml of the partial file returns defaults.
			using (XmlTextWriter xmlWriter = new XmlTextWriter(path, Encoding.UTF8))
			{
				xmlWriter.Formatting = Formatting.Indented;
				new XmlSerializer(typeof(T)).Serialize(xmlWriter, obj);
			}
		}

		private GroupBox g_Tracer;
		private GroupBox g_Modes;
		private GroupBox g_FitInFrame;
		private TextBox tb_Port;
		private CheckBox cb_AutoStartTracer;
		private CheckBox cb_RestrictMaxTraceModeToAscii;
		private ComboBox cb_TraceStyle;
		private TextBox tb_DirectStationID;
		private TextBox tb_OnlineUserName;
		private TextBox tb_OnlinePassword;
		private TextBox tb_OnlineSite;
		private TextBox tb_OnlineSiteFile;
		private TextBox tb_OnlineDefaultJobClass;
		private NumericUpDown nud_FitInFrameVeryLoose;
		private NumericUpDown nud_FitInFrameLoose;
		private NumericUpDown nud_FitInFrameLittleLoose;
		private NumericUpDown nud_FitInFramePerfectFit;
		private NumericUpDown nud_FitInFrameLittleTight;
		private NumericUpDown nud_FitInFrameTight;
		private NumericUpDown nud_FitInFrameVeryTight;
		private Button b_Save;
		private Button b_Cancel;

		public Configuration()
		{
			InitializeComponent();

			elensCom.ComConfig com = LoadComConfig();
			MivaVanCfg cfg = LoadTracerConfig();
			tb_Port.Text = com.Port;
			cb_AutoStartTracer.Checked = cfg.AutoStartTracer;
			cb_RestrictMaxTraceModeToAscii.Checked = cfg.bRestrictMaxTraceModeToAscii;
			// The items are boxed TraceStyles values added in InitializeComponent, so the loaded
			// enum value matches one of them by Equals.
			cb_TraceStyle.SelectedItem = cfg.TraceStyle;
			tb_DirectStationID.Text = cfg.DirectStationID;
			tb_OnlineUserName.Text = cfg.OnlineUserName;
			tb_OnlinePassword.Text = cfg.OnlinePassword;
			tb_OnlineSite.Text = cfg.OnlineSite;
			tb_OnlineSiteFile.Text = cfg.OnlineSiteFile;
			tb_OnlineDefaultJobClass.Text = cfg.OnlineDefaultJobClass;
			// Each value must lie between -100 and 100, the range set in Offset; assigning a
			// stored value outside it throws.
			nud_FitInFrameVeryLoose.Value = cfg.FitInFrameVeryLoose;
			nud_FitInFrameLoose.Value = cfg.FitInFrameLoose;
			nud_FitInFrameLittleLoose.Value = cfg.FitInFrameLittleLoose;
			nud_FitInFramePerfectFit.Value = cfg.FitInFramePerfectFit;
			nud_FitInFrameLittleTight.Value = cfg.FitInFrameLittleTight;
			nud_FitInFrameTight.Value = cfg.FitInFrameTight;
			nud_FitInFrameVeryTight.Value = cfg.FitInFrameVeryTight;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// A new ComConfig takes only Port from the form, so any other fields held in the port
			// file are written back with a new instance's defaults.
			elensCom.ComConfig com = new elensCom.ComConfig();
			com.Port = tb_Port.Text;
			WriteXml(ComConfigPath, com);

			MivaVanCfg cfg = new MivaVanCfg();
			cfg.AutoStartTracer = cb_AutoStartTracer.Checked;
			cfg.bRestrictMaxTraceModeToAscii = cb_RestrictMaxTraceModeToAscii.Checked;
			// The unboxing cast needs a selected item; the constructor selects the loaded style
			// and a DropDownList can't be cleared by the user.
			cfg.TraceStyle = (MivaVanCfg.TraceStyles)cb_TraceStyle.SelectedItem;
			cfg.DirectStationID = tb_DirectStationID.Text;
			cfg.OnlineUserName = tb_OnlineUserName.Text;
			cfg.OnlinePassword = tb_OnlinePassword.Text;
			cfg.OnlineSite = tb_OnlineSite.Text;
			cfg.OnlineSiteFile = tb_OnlineSiteFile.Text;
			cfg.OnlineDefaultJobClass = tb_OnlineDefaultJobClass.Text;
			cfg.FitInFrameVeryLoose = nud_FitInFrameVeryLoose.Value;
			cfg.FitInFrameLoose = nud_FitInFrameLoose.Value;
			cfg.FitInFrameLittleLoose = nud_FitInFrameLittleLoose.Value;
			cfg.FitInFramePerfectFit = nud_FitInFramePerfectFit.Value;
			cfg.FitInFrameLittleTight = nud_FitInFrameLittleTight.Value;
			cfg.FitInFrameTight = nud_FitInFrameTight.Value;
			cfg.FitInFrameVeryTight = nud_FitInFrameVeryTight.Value;
			SaveTracerConfig(cfg);

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Puts c on the next row of g, named name, after a label with text (a check box shows
		/// the text itself).
		/// </summary>
		private static T Row<T>(GroupBox g, string name, string text, T c) where T : Control
		{
			// The first control of a group sits 20 px down, under the caption; each later one goes
			// 6 px below the bottom of the last control added. Example: a text box at y 20 with
			// height 20 ends at 40, so the next row starts at 46.
			int y = g.Controls.Count == 0 ? 20 : g.Controls[g.Controls.Count - 1].Bottom + 6;
			c.Name = name;
			if (c is CheckBox)
			{
				c.Text = text;
				c.SetBounds(12, y, g.Width - 24, 20);
			}
			else
			{
				Label l = new Label();
				l.Text = text;
				// The label sits 3 px lower to line up with the text of the control beside it,
				// which starts at x 120 and fills the group width less 132.
				l.SetBounds(12, y + 3, 104, 17);
				g.Controls.Add(l);
				c.SetBounds(120, y, g.Width - 132, 20);
			}
			// TabIndex is the count of controls already in the group, the new label included, so
			// tab order follows the order of the Row calls; the first text box of a group gets 1.
			c.TabIndex = g.Controls.Count;
			g.Controls.Add(c);
			// The group grows to 12 px under its newest control, replacing the height 0 given in
			// InitializeComponent.
			g.Height = c.Bottom + 12;
			return c;
		}

		/// <summary>
		/// Fit-in-frame offsets are edited with two decimals in steps of 0.01.
		/// </summary>
		private static NumericUpDown Offset(GroupBox g, string name, string text)
		{
			NumericUpDown n = new NumericUpDown();
			n.DecimalPlaces = 2;
			n.Increment = 0.01m;
			n.Minimum = -100;
			n.Maximum = 100;
			return Row(g, name, text, n);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Order matters: g_Modes is placed from g_Tracer.Bottom and the buttons and form height
		/// from g_Modes.Bottom, which hold their final values only once Row has filled those
		/// groups.
		/// </summary>
		private void InitializeComponent()
		{
			this.g_Tracer = new System.Windows.Forms.GroupBox();
			this.g_Modes = new System.Windows.Forms.GroupBox();
			this.g_FitInFrame = new System.Windows.Forms.GroupBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// g_Tracer
			// 
			this.g_Tracer.SetBounds(12, 12, 300, 0);
			this.g_Tracer.Name = "g_Tracer";
			this.g_Tracer.TabIndex = 0;
			this.g_Tracer.Text = "Tracer";
			this.tb_Port = Row(this.g_Tracer, "tb_Port", "Port:", new TextBox());
			this.cb_AutoStartTracer = Row(this.g_Tracer, "cb_AutoStartTracer", "Start the tracer when the program starts", new CheckBox());
			this.cb_RestrictMaxTraceModeToAscii = Row(this.g_Tracer, "cb_RestrictMaxTraceModeToAscii", "Ask the tracer for ASCII tracings only", new CheckBox());
			this.cb_TraceStyle = Row(this.g_Tracer, "cb_TraceStyle", "Trace style:", new ComboBox());
			this.cb_TraceStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			foreach (MivaVanCfg.TraceStyles style in Enum.GetValues(typeof(MivaVanCfg.TraceStyles)))
				this.cb_TraceStyle.Items.Add(style);
			// 
			// g_Modes
			// 
			this.g_Modes.SetBounds(12, this.g_Tracer.Bottom + 8, 300, 0);
			this.g_Modes.Name = "g_Modes";
			this.g_Modes.TabIndex = 1;
			this.g_Modes.Text = "Direct and Online";
			this.tb_DirectStationID = Row(this.g_Modes, "tb_DirectStationID", "Station ID:", new TextBox());
			this.tb_OnlineUserName = Row(this.g_Modes, "tb_OnlineUserName", "User name:", new TextBox());
			this.tb_OnlinePassword = Row(this.g_Modes, "tb_OnlinePassword", "Password:", new TextBox());
			this.tb_OnlinePassword.PasswordChar = '*';
			this.tb_OnlineSite = Row(this.g_Modes, "tb_OnlineSite", "Site:", new TextBox());
			this.tb_OnlineSiteFile = Row(this.g_Modes, "tb_OnlineSiteFile", "Site file:", new TextBox());
			this.tb_OnlineDefaultJobClass = Row(this.g_Modes, "tb_OnlineDefaultJobClass", "Default job class:", new TextBox());
			// 
			// g_FitInFrame
			// 
			this.g_FitInFrame.SetBounds(324, 12, 230, 0);
			this.g_FitInFrame.Name = "g_FitInFrame";
			this.g_FitInFrame.TabIndex = 2;
			this.g_FitInFrame.Text = "Fit in frame offsets (mm)";
			this.nud_FitInFrameVeryLoose = Offset(this.g_FitInFrame, "nud_FitInFrameVeryLoose", "Very loose:");
			this.nud_FitInFrameLoose = Offset(this.g_FitInFrame, "nud_FitInFrameLoose", "Loose:");
			this.nud_FitInFrameLittleLoose = Offset(this.g_FitInFrame, "nud_FitInFrameLittleLoose", "Little loose:");
			this.nud_FitInFramePerfectFit = Offset(this.g_FitInFrame, "nud_FitInFramePerfectFit", "Perfect fit:");
			this.nud_FitInFrameLittleTight = Offset(this.g_FitInFrame, "nud_FitInFrameLittleTight", "Little tight:");
			this.nud_FitInFrameTight = Offset(this.g_FitInFrame, "nud_FitInFrameTight", "Tight:");
			this.nud_FitInFrameVeryTight = Offset(this.g_FitInFrame, "nud_FitInFrameVeryTight", "Very tight:");
			// 
			// b_Save
			// 
			this.b_Save.Location = new System.Drawing.Point(398, this.g_Modes.Bottom - 23);
			this.b_Save.Name = "b_Save";
			this.b_Save.Size = new System.Drawing.Size(75, 23);
			this.b_Save.TabIndex = 3;
			this.b_Save.Text = "Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.Location = new System.Drawing.Point(479, this.g_Modes.Bottom - 23);
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.b_Cancel.TabIndex = 4;
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// Configuration
			// 
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(566, this.g_Modes.Bottom + 12);
			this.Controls.Add(this.g_Tracer);
			this.Controls.Add(this.g_Modes);
			this.Controls.Add(this.g_FitInFrame);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Configuration";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Configuration";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
