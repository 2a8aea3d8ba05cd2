using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace MivaVan.Tests
{
	public class CalibrationScanTests : ProgramTest
	{
		static double[] Circle(double r)
		{
			return Enumerable.Repeat(r, 400).ToArray();
		}

		[Fact]
		public void SavedSizeOffsetMakesTheNextTracingLarger()
		{
			SizeCalibration s = Open(new SizeCalibration(""));
			for (int i = 0; i < 100; i++)
				Get<Button>(s, "b_Larger").PerformClick();
			Get<Button>(s, "b_Save").PerformClick();
			Assert.Equal(0.1, SizeCalibration.LoadTracerSizeCalibration().OffsetEachRadianBy, 6);

			Form1 f = StartProgram();
			Call(f, "GotJob", Tracing("6001", 18m, Circle(20)));
			Assert.All(View(f).pt, r => Assert.Equal(20.10, r, 6));
			Assert.All(File.ReadAllLines("envoywch.tmp").Skip(1), r => Assert.Equal("2010", r));
			// The lens size dialog gets the tracing as it came, without the offset.
			Assert.StartsWith("20.00\r\n", Get<string>(f, "ShapeForCalibration"));
		}

		[Fact]
		public void AutoCalibrationMovesTheOffsetToTheTypedCircumference()
		{
			// A saved offset of 0.5 mm; the last tracing is a circle of radius 20 mm (20.5 as delivered).
			SizeCalibration s = Open(new SizeCalibration(""));
			Get<TrackBar>(s, "tb_Calibration").Value = 500;
			Get<Button>(s, "b_Save").PerformClick();

			string asked = null;
			double typed = 2 * Math.PI * 20.2;
			Answer(d =>
			{
				if (d is elensCom.Prompt p)
				{
					asked = p.GetResult();
					Get<TextBox>(p, "tb_Value").Text = typed.ToString("F2");
					Get<Button>(p, "b_OK").PerformClick();
				}
				else if (d.Text == "Auto Calib Complete")
					d.Close();
				else
					return false;
				return true;
			});
			s = Open(new SizeCalibration(string.Join("\r\n", Enumerable.Repeat("20.00", 400))));
			Get<Button>(s, "b_Auto").PerformClick();

			Assert.Equal(2 * Math.PI * 20.5, double.Parse(asked), 1);
			Assert.InRange(Get<TrackBar>(s, "tb_Calibration").Value, 190, 210);

			// A size more than 1 mm a radius away stops the slider at its end.
			typed = 2 * Math.PI * 22;
			Get<Button>(s, "b_Auto").PerformClick();
			Assert.Equal(1000, Get<TrackBar>(s, "tb_Calibration").Value);
		}

		[Fact]
		public void ScanDialogNeedsASide()
		{
			List<string> warnings = new List<string>();
			Answer(d => { if (d is elens) return false; warnings.Add(d.Text); d.Close(); return true; });
			elens el = Open(new elens());
			el.b_Continue_Click(null, EventArgs.Empty);
			PumpUntil(() => warnings.Count == 1);
			Assert.Equal("Can't continue scanning", warnings[0]);
		}

		[Fact]
		public void AdvancedConfigIsKeptForTheNextScan()
		{
			elens el = Open(new elens());
			Call(el, "b_NewProfile_Click", null, EventArgs.Empty);
			Assert.Equal("600", Get<ComboBox>(el, "cb_DPI").SelectedItem);
			Assert.Equal("512", Get<ComboBox>(el, "cb_TracingPoints").SelectedItem);
			Assert.False(Get<Panel>(el, "p_Start").Visible);
			Get<ComboBox>(el, "cb_DPI").SelectedItem = "700";
			Get<ComboBox>(el, "cb_TracingPoints").SelectedItem = "400";
			Get<TextBox>(el, "cb_MinED").Text = "7.00";
			Get<CheckBox>(el, "cb_UseSmoothing").Checked = false;
			Call(el, "b_Return_Click", null, EventArgs.Empty);
			Assert.True(Get<Panel>(el, "p_Start").Visible);
			// Return moves to the program's folder, where the program itself runs; the test's settings are in Dir.
			Directory.SetCurrentDirectory(Dir);

			el = Open(new elens());
			Assert.Equal(new object[] { 700, 7.0, 400, false }, new object[] { elens.dpi, elens.MinED, elens.TracingPoints, elens.UseSmoothing });
			Call(el, "b_NewProfile_Click", null, EventArgs.Empty);
			Assert.Equal("700", Get<ComboBox>(el, "cb_DPI").SelectedItem);
			Assert.Equal("400", Get<ComboBox>(el, "cb_TracingPoints").SelectedItem);
			Assert.Equal("7.00", Get<TextBox>(el, "cb_MinED").Text);
			Assert.False(Get<CheckBox>(el, "cb_UseSmoothing").Checked);
		}

		/// <summary>
		/// A 3.5 inch scan at 600 dpi of a blue circle 7 mm across, changed by more. (libgdiplus can't
		/// test points against a larger shape at the 1/200 mm the sizing pass works in: it aborts the
		/// process.)
		/// </summary>
		static Bitmap ScanOfACircle(Action<Graphics> more = null)
		{
			Bitmap scan = new Bitmap(2100, 2100, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(scan))
			{
				g.Clear(Color.White);
				float d = 7 / 25.4f * 600;
				g.DrawEllipse(new Pen(Color.Blue, 6), 1050 - d / 2, 1050 - d / 2, d, d);
				more?.Invoke(g);
			}
			return scan;
		}

		/// <summary>
		/// Scans a right side as the scan dialog does; the titles of the messages it shows go to
		/// messages.
		/// </summary>
		elens Scan(Bitmap scan, List<string> messages)
		{
			Answer(d => { if (d is elens) return false; messages.Add(d.Text); d.Close(); return true; });
			elens el = Open(new elens());
			// Rays start at the minimum ED (9 mm unless saved otherwise); the small outline needs less.
			elens.MinED = 2;
			Call(el, "b_Right_Click", null, EventArgs.Empty);
			try
			{
				el.b_Continue_Click(null, EventArgs.Empty);
			}
			catch (NullReferenceException)
			{
				// Under Mono TwainMan's message-only window can't be made; the scan is handed over below.
			}

			Call(el, "EndingScan", null, new ImageScannedEventArgs(scan));
			return el;
		}

		// The inside of the outline, at the scan's own scale.
		static readonly double Inner = 7 - 6 * 25.4 / 600;

		[Fact]
		public void ScanOfABlueOutlineGivesItsShape()
		{
			List<string> messages = new List<string>();
			elens el = Scan(ScanOfACircle(), messages);

			Assert.Empty(messages);
			Assert.Equal(DialogResult.OK, el.DialogResult);
			Assert.Equal(512, el.l_Preview.pt.Length);
			Assert.Equal(Inner, el.l_Preview.ED, 0.15);
			Assert.Equal(Inner, el.l_Preview.A, 0.15);
			Assert.Equal(Inner, el.l_Preview.B, 0.15);
		}

		[Fact]
		public void ScanWithAFaintLowerHalfKeepsItsCentre()
		{
			// The lower half of the outline didn't come out; straight below the centre a pen mark
			// touches the scan's lower edge (trimmed by 94 px at each edge, its last row is 2004).
			elens el = Scan(ScanOfACircle(g =>
			{
				g.FillRectangle(Brushes.White, 0, 1050, 2100, 1050);
				g.FillRectangle(Brushes.Blue, 1048, 2004, 5, 1);
			}), new List<string>());

			Assert.Equal(DialogResult.OK, el.DialogResult);
			// The missing half takes the radius of the half that was found.
			Assert.Equal(Inner, el.l_Preview.A, 0.15);
			Assert.Equal(Inner, el.l_Preview.B, 0.15);
		}

		[Fact]
		public void ScannedPixelsAreFoundAboveTwoGigabytes()
		{
			// A 24 bpp DIB as the scanner hands it over: a 40-byte header, then the pixels.
			IntPtr dib = Marshal.AllocHGlobal(44);
			try
			{
				Marshal.Copy(new byte[] { 40, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 24, 0 }.Concat(new byte[28]).ToArray(), 0, dib, 44);
				Assert.True(dib.ToInt64() > int.MaxValue);
				TwainMan tm = (TwainMan)FormatterServices.GetUninitializedObject(typeof(TwainMan));
				Assert.Equal(dib + 40, Call(tm, "GetPixelInfo", dib));
			}
			finally
			{
				Marshal.FreeHGlobal(dib);
			}
		}

		[Fact]
		public void SavedDisplayCalibrationDrawsAtRealSize()
		{
			LensViewSimple v = new LensViewSimple { pt = elensCom.elensCom.ShapeRotate(100, Ellipse(50, 30, 400), false), rightsideonly = true, Size = new Size(600, 400) };
			Assert.InRange(DrawnWidth(v), 500, 600);

			// The 200 px rulers measure 50 mm: 4 pixels per mm.
			DisplayCalibration d = Open(new DisplayCalibration());
			Get<TextBox>(d, "tb_Horizontal").Text = "50";
			Get<TextBox>(d, "tb_Vertical").Text = "50";
			Get<Button>(d, "b_Save").PerformClick();
			Assert.InRange(DrawnWidth(v), 199, 203);

			// A horizontal ruler set in the designer is written into the form's code (false is the default).
			Assert.True(System.ComponentModel.TypeDescriptor.GetProperties(typeof(CalibControl))["UseHorizontal"].ShouldSerializeValue(new CalibControl(true)));
		}

		static int DrawnWidth(Control c)
		{
			using (Bitmap b = new Bitmap(c.Width, c.Height))
			{
				c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
				int[] xs = Enumerable.Range(0, b.Width).Where(x => Enumerable.Range(0, b.Height).Any(y => b.GetPixel(x, y).GetBrightness() < 0.5)).ToArray();
				return xs.Max() - xs.Min() + 1;
			}
		}
	}
}
