using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using elensCom;

namespace MivaVan
{
	/// <summary>
	/// Shows a tracing (pt: radii in mm, drawn by elensCom.LensView.DrawLenses) at real size when a
	/// display calibration is saved, otherwise scaled to fit.
	/// </summary>
	public class LensViewSimple : UserControl
	{
		public double[] pt { get; set; }
		public double dbl { get; set; }
		public string jobnum { get; set; }
		/// <summary>Shows only jobnum, no shape.</summary>
		public bool blocked { get; set; }
		public bool rightsideonly { get; set; }

		/// <summary>Box width in mm.</summary>
		public double A
		{
			get { return LensView.BoxWidth(pt); }
		}

		/// <summary>Box height in mm.</summary>
		public double B
		{
			get { return LensView.BoxHeight(pt); }
		}

		/// <summary>Twice the largest radius, in mm.</summary>
		public double ED
		{
			get { return LensView.EffectiveDiameter(pt); }
		}

		public LensViewSimple()
		{
			jobnum = "";
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Read on every paint, so a calibration saved meanwhile shows on the next repaint.
			DisplayCalibration.ScreenCalibration sc = DisplayCalibration.LoadDisplayCalibration();
			LensView.DrawLenses(e.Graphics, ClientRectangle, Font, ForeColor, pt, dbl, jobnum, blocked, rightsideonly,
				sc.HorizontalPixelsPerMM, sc.VerticalPixelsPerMM);
		}

		/// <summary>The radii in mm, one per line with two decimals.</summary>
		public string ExportShape()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; pt != null && i < pt.Length; i++)
			{
				if (i > 0)
					sb.Append("\r\n");
				sb.Append(pt[i].ToString("F2", CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>"TRCFMT=1;N;E;R;F", then R= records of ten radii each in 1/100 mm.</summary>
		public string ExportShapeOMA()
		{
			int n = pt == null ? 0 : pt.Length;
			StringBuilder sb = new StringBuilder("TRCFMT=1;" + n + ";E;R;F");
			for (int i = 0; i < n; i++)
			{
				sb.Append(i % 10 == 0 ? "\r\nR=" : ";");
				sb.Append(((int)Math.Round(pt[i] * 100)).ToString(CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}
	}
}
