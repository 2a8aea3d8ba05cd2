/*
 * A user control that draws a calibration scale of three marks 100 pixels apart, labelled 0, 100
 * and 200 and centred in the control. The scale is horizontal or vertical depending on the
 * horizontal flag, which OnPaint reads on every paint. Label positions use Common's glyph-width
 * measurement so each label sits centred on or beside its mark. The pen and brush are created and
 * released within each paint.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace MivaVan {
    public class CalibControl : System.Windows.Forms.UserControl {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Assigning this field directly does not trigger a repaint; only the UseHorizontal setter
        /// does.
        /// </summary>
        public bool horizontal;

        [Category("Initialization"), 
 Description("Set true to display a horizontal calibration grid."), 
 Browsable(true), 
 Bindable(false), 
 DefaultValue(false)]
        public bool UseHorizontal {
            get { return horizontal; }
            // Invalidate marks the control for repainting, and Update then paints it at once, so
            // the new orientation shows before the setter returns.
            set { horizontal = value; this.Invalidate(); this.Update(); }
        }

        /// <summary>
        /// The flag is set before the control is shown, so its first paint already uses it and no
        /// invalidation is needed.
        /// </summary>
        public CalibControl(bool horizontal) {
            this.horizontal = horizontal;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        /// <summary>
        /// Leaves horizontal false, which matches the property's DefaultValue for the designer.
        /// </summary>
        public CalibControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Measures the drawn glyph extent of the text, not the padded box MeasureString returns,
        /// so labels can be centred on their marks. A throwaway control supplies the Graphics. The
        /// layout box limits measurement to 1000 x 1000 pixels, the result is truncated to whole
        /// pixels, and a null text throws at text.Length. Common measures it, releasing what it
        /// made even when measuring fails.
        /// </summary>
        public int MeasureDisplayStringWidth (string text, Font font) {
            return Common.MeasureDisplayStringWidth (text, font);
        }

        protected override void OnPaint (PaintEventArgs e) {
            // Smoothing is turned off so the one-pixel lines stay crisp instead of antialiased.
            e.Graphics.SmoothingMode = SmoothingMode.None;
            e.Graphics.Clear (this.BackColor);
            // One pen and one brush serve every line and label of this paint, and are released at
            // its end.
            Pen pen = new Pen (ForeColor, 1);
            SolidBrush brush = new SolidBrush (ForeColor);
            // Example with Width 400, Height 100 and Font.Height 13: the axis runs at y = 50 - 6 =
            // 44 from x = 100 to 300. The ticks at 100, 200 and 300 span y 44 to 56, and the
            // labels start at y 56, just below them.
            if (horizontal) {
                e.Graphics.DrawLine (pen,
                                    Width / 2 - 100, Height / 2 - Font.Height / 2,
                                    Width / 2 + 100, Height / 2 - Font.Height / 2);
                e.Graphics.DrawLine (pen,
                                    Width / 2 - 100, Height / 2 - Font.Height / 2,
                                    Width / 2 - 100, Height / 2 + Font.Height / 2);
                e.Graphics.DrawLine (pen,
                                    Width / 2 + 100, Height / 2 - Font.Height / 2,
                                    Width / 2 + 100, Height / 2 + Font.Height / 2);
                e.Graphics.DrawLine (pen,
                                    Width / 2, Height / 2 - Font.Height / 2,
                                    Width / 2, Height / 2 + Font.Height / 2);
                // Each label's left edge is its mark's x minus half its measured width, which
                // centres the label under the mark.
                e.Graphics.DrawString ("0", Font,
                                       brush,
                                       Width / 2 - 100 - MeasureDisplayStringWidth ("0", Font) / 2,
                                       Height / 2 + Font.Height / 2);
                e.Graphics.DrawString ("100", Font,
                                       brush,
                                       Width / 2 -  MeasureDisplayStringWidth ("100", Font) / 2,
                                       Height / 2 + Font.Height / 2);
                e.Graphics.DrawString ("200", Font,
                                       brush,
                                       Width / 2 + 100 - MeasureDisplayStringWidth ("200", Font) / 2,
                                       Height / 2 + Font.Height / 2);
            } else {
                // The vertical axis sits half a "100" label width left of centre, and every tick
                // runs right across one such width. For example, with Width 200 and a measured
                // width of 20, the axis is at x 90 and the ticks span 90 to 110.
                e.Graphics.DrawLine (pen,
                                    Width / 2 - MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 - 100,
                                    Width / 2 - MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 + 100);
                e.Graphics.DrawLine (pen,
                                    Width / 2 - MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 - 100,
                                    Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 - 100);
                e.Graphics.DrawLine (pen,
                                    Width / 2 - MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2,
                                    Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2);
                e.Graphics.DrawLine (pen,
                                    Width / 2 - MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 + 100 ,
                                    Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                    Height / 2 + 100);
                // The labels start at the ticks' right end and are raised by half the font height
                // so they centre on the tick. Here 0 is at the top and 200 at the bottom.
                e.Graphics.DrawString ("0", Font,
                                       brush,
                                       Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                       Height / 2 - 100 - Font.Height / 2 );
                e.Graphics.DrawString ("100", Font,
                                       brush,
                                       Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                       Height / 2  - Font.Height / 2);
                e.Graphics.DrawString ("200", Font,
                                       brush,
                                       Width / 2 + MeasureDisplayStringWidth ("100", Font) / 2,
                                       Height / 2 + 100 - Font.Height / 2);
            }
            pen.Dispose ();
            brush.Dispose ();
        }

        // Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            // When disposing is false the call comes from finalization, so only the base class
            // cleanup runs and the designer container is left alone.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
