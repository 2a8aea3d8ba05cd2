using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace elensCom
{
	/// <summary>
	/// Draws a tracing: pt are radii in mm, equiangular, point i at 360*i/N degrees counter-clockwise
	/// from 3 o'clock seen from the front. The static methods are shared with MivaVan.LensViewSimple.
	/// </summary>
	public class LensView : UserControl
	{
		public double[] pt { get; set; }
		public decimal dbl { get; set; }
		public string jobnum { get; set; }
		public bool rightsideonly { get; set; }
		/// <summary>Pixels per mm; 0 or less scales the shapes to fit.</summary>
		public double RealSizeScreenCalibration { get; set; }
		public double[] pt_left { get; set; }
		public double[] pt_right { get; set; }
		public double[] zpt { get; set; }
		public double[] zpt_left { get; set; }
		public double[] zpt_right { get; set; }
		public double BevelCurve_left { get; set; }
		public double BevelCurve_right { get; set; }
		public double BevelSize_left { get; set; }
		public double BevelSize_right { get; set; }
		public double FrameCurve_left { get; set; }
		public double FrameCurve_right { get; set; }
		public int EdgeType_left { get; set; }
		public int EdgeType_right { get; set; }
		public int FrameType_left { get; set; }
		public int FrameType_right { get; set; }
		public double ZTilt_left { get; set; }
		public double ZTilt_right { get; set; }
		public double GridBrightness { get; set; }
		public bool LeftLensEnabled { get; set; }
		public bool RightLensEnabled { get; set; }
		public string OrigData { get; set; }
		public string textmessage { get; set; }

		/// <summary>Perimeter in mm of the closed polygon of pt.</summary>
		public double Circum
		{
			get { return Circumference(pt); }
		}

		public LensView()
		{
			jobnum = "";
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DrawLenses(e.Graphics, ClientRectangle, Font, ForeColor, pt, (double)dbl, jobnum, false, rightsideonly,
				RealSizeScreenCalibration, RealSizeScreenCalibration);
		}

		static double X(double[] pt, int i)
		{
			return pt[i] * Math.Cos(2 * Math.PI * i / pt.Length);
		}

		static double Y(double[] pt, int i)
		{
			return pt[i] * Math.Sin(2 * Math.PI * i / pt.Length);
		}

		/// <summary>Box of the shape in mm; all 0 for a null or empty pt.</summary>
		static void Box(double[] pt, out double x0, out double x1, out double y0, out double y1)
		{
			x0 = x1 = y0 = y1 = 0;
			for (int i = 0; pt != null && i < pt.Length; i++)
			{
				double x = X(pt, i), y = Y(pt, i);
				if (i == 0 || x < x0) x0 = x;
				if (i == 0 || x > x1) x1 = x;
				if (i == 0 || y < y0) y0 = y;
				if (i == 0 || y > y1) y1 = y;
			}
		}

		/// <summary>Box width (A) in mm.</summary>
		public static double BoxWidth(double[] pt)
		{
			double x0, x1, y0, y1;
			Box(pt, out x0, out x1, out y0, out y1);
			return x1 - x0;
		}

		/// <summary>Box height (B) in mm.</summary>
		public static double BoxHeight(double[] pt)
		{
			double x0, x1, y0, y1;
			Box(pt, out x0, out x1, out y0, out y1);
			return y1 - y0;
		}

		/// <summary>ED in mm: twice the largest radius.</summary>
		public static double EffectiveDiameter(double[] pt)
		{
			double max = 0;
			for (int i = 0; pt != null && i < pt.Length; i++)
				max = Math.Max(max, pt[i]);
			return 2 * max;
		}

		public static double Circumference(double[] pt)
		{
			double c = 0;
			for (int i = 0; pt != null && i < pt.Length; i++)
			{
				int k = (i + 1) % pt.Length;
				c += Math.Sqrt(Math.Pow(X(pt, k) - X(pt, i), 2) + Math.Pow(Y(pt, k) - Y(pt, i), 2));
			}
			return c;
		}

		/// <summary>
		/// Draws text at the top left (centred and alone when blocked) and, seen from the front, the right
		/// lens on the viewer's left and, unless rightsideonly, the mirrored left lens on the right, their
		/// boxes dbl mm apart. With both pixels-per-mm values above 0 the shapes are drawn at that scale,
		/// otherwise scaled to fit. Everything is centred in area.
		/// </summary>
		public static void DrawLenses(Graphics g, Rectangle area, Font font, Color color, double[] pt, double dbl,
			string text, bool blocked, bool rightsideonly, double pxPerMmX, double pxPerMmY)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush br = new SolidBrush(color))
			using (StringFormat sf = new StringFormat())
			{
				if (blocked)
					sf.Alignment = sf.LineAlignment = StringAlignment.Center;
				g.DrawString(text ?? "", font, br, area, sf);
			}
			double a = BoxWidth(pt), b = BoxHeight(pt);
			if (blocked || a <= 0 || b <= 0)
				return;
			double w = rightsideonly ? a : 2 * a + dbl;
			if (pxPerMmX <= 0 || pxPerMmY <= 0)
			{
				pxPerMmX = pxPerMmY = Math.Min((area.Width - 10) / w, (area.Height - 2 * font.Height - 10) / b);
				if (pxPerMmX <= 0)
					return;
			}
			double left = area.X + (area.Width - w * pxPerMmX) / 2, cy = area.Y + area.Height / 2.0;
			using (Pen pen = new Pen(color, 2))
			{
				DrawLens(g, pen, pt, left, cy, pxPerMmX, pxPerMmY, false);
				if (!rightsideonly)
					DrawLens(g, pen, pt, left + (a + dbl) * pxPerMmX, cy, pxPerMmX, pxPerMmY, true);
			}
		}

		/// <summary>One lens with its box's left edge at left and its box centred on cy.</summary>
		static void DrawLens(Graphics g, Pen pen, double[] pt, double left, double cy, double sx, double sy, bool mirror)
		{
			double x0, x1, y0, y1;
			Box(pt, out x0, out x1, out y0, out y1);
			PointF[] p = new PointF[pt.Length];
			for (int i = 0; i < pt.Length; i++)
				p[i] = new PointF((float)(left + (mirror ? x1 - X(pt, i) : X(pt, i) - x0) * sx),
					(float)(cy - (Y(pt, i) - (y0 + y1) / 2) * sy));
			if (p.Length > 2)
				g.DrawPolygon(pen, p);
		}
	}
}
