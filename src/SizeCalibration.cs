/*
 * A dialog for viewing, adjusting and storing a single offset value, kept on the slider in
 * thousandths. LoadTracerSizeCalibration reads it from an XML file, falling back to zero when the
 * file is missing or unreadable. Both constructors put it on the slider and refresh the label
 * through tb_Calibration_Scroll. Save writes the slider value back to the file and closes with OK,
 * while Abort closes with Cancel. When a non-empty shape string is given, the auto button searches
 * for the offset whose shifted shape has the circumference the user enters.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;

using elensCom;

namespace MivaVan
{
    public partial class SizeCalibration : Form
    {
        /// <summary>
        /// Stays empty with the parameterless constructor, which keeps the auto button disabled.
        /// </summary>
        private string Shape = "";

        [XmlRoot("TracerSizeCalibration")]
        public class TracerSizeCalibration
        {
            [XmlElement("OffsetEachRadianBy")]
            public double OffsetEachRadianBy;

            [XmlElement("LastChange")]
            public DateTime LastChange;
        }

        /// <summary>
        /// A relative path, so load and save both resolve it against the process's current
        /// directory.
        /// </summary>
        static string ConfigPath = "TracerSizeCalibration.xml";
		public static TracerSizeCalibration LoadTracerSizeCalibration()
		{
			TracerSizeCalibration NewTSC = new TracerSizeCalibration();

			// see if it exists
			if( File.Exists( ConfigPath ) )
			{
				XmlTextReader xmlReader = null;
				// try to load it from the xml file
				try
				{
					XmlSerializer serializer = new XmlSerializer( typeof( TracerSizeCalibration ) );
					xmlReader = new XmlTextReader( ConfigPath );
					// Stops the reader from fetching external resources such as a referenced DTD.
					xmlReader.XmlResolver = null;
					NewTSC = ( TracerSizeCalibration )serializer.Deserialize( xmlReader );

					xmlReader.Close();
				}
				catch
				{
					// Any read or deserialize failure gives a zero offset instead of an exception;
					// LastChange keeps its default.
					NewTSC = new TracerSizeCalibration();
					NewTSC.OffsetEachRadianBy = 0f;
				}
				finally
				{
					// The file is closed after a failed read too, so Save can replace it.
					if( xmlReader != null )
						xmlReader.Close();
				}
			}
			else
			{
				NewTSC = new TracerSizeCalibration();
				NewTSC.OffsetEachRadianBy = 0f;
			}
			return NewTSC;
		}

        public SizeCalibration()
        {
            InitializeComponent();

			TracerSizeCalibration NewTSC = LoadTracerSizeCalibration();

			// The slider holds the offset times 1000, truncated: a stored 0.0255 becomes 25. A
			// stored offset outside -1 to 1 is outside the slider's -1000 to 1000 range, and the
			// TrackBar rejects such a value.
			tb_Calibration.Value = ( int )( NewTSC.OffsetEachRadianBy * 1000 );
			// Setting Value in code raises no Scroll event, so the handler is called directly to
			// update the label.
			tb_Calibration_Scroll( null, null );

            b_Auto.Enabled = false;
        }

        public SizeCalibration(string Shape)
        {
            this.Shape = Shape;
            InitializeComponent();

			TracerSizeCalibration NewTSC = LoadTracerSizeCalibration();

			tb_Calibration.Value = (int)(NewTSC.OffsetEachRadianBy * 1000);
			tb_Calibration_Scroll(null, null);

            // Auto calibration needs a shape to measure, so it is enabled only when one was
            // passed.
            if (Shape.Length > 0)
            {
                b_Auto.Enabled = true;
            }
            else
            {
                b_Auto.Enabled = false;
            }
        }

        private void b_Abort_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            TracerSizeCalibration NewTSC = new TracerSizeCalibration();

            // Back to the stored unit: a slider value of 25 is saved as 0.025.
            NewTSC.OffsetEachRadianBy = ( double )tb_Calibration.Value / 1000f;
            NewTSC.LastChange = DateTime.Now;

            // File.Delete does nothing when the file is absent, so the first save also works.
            File.Delete( ConfigPath );

			XmlSerializer serializer = new XmlSerializer( typeof( TracerSizeCalibration ) );
			XmlTextWriter xmlWriter = new XmlTextWriter( ConfigPath, Encoding.UTF8 );
			xmlWriter.Formatting = Formatting.Indented;
			serializer.Serialize( xmlWriter, NewTSC );
			xmlWriter.Close();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void b_Larger_Click(object sender, System.EventArgs e)
        {
            // The buttons step one thousandth at a time but only within -100 to 100, narrower than
            // the slider's range; a value already past 100 is left as it is.
            if (tb_Calibration.Value < 100)
            {
                tb_Calibration.Value++;
            }
            tb_Calibration_Scroll(null, null);
        }

        private void b_Smaller_Click(object sender, System.EventArgs e)
        {
            if (tb_Calibration.Value > -100)
            {
                tb_Calibration.Value--;
            }
            tb_Calibration_Scroll(null, null);
        }

        private void tb_Calibration_Scroll(object sender, System.EventArgs e)
        {
            l_Calibration.Text = tb_Calibration.Value.ToString("F0");
        }

        private void b_Auto_Click(object sender, System.EventArgs e)
        {
            // User wants to auto calibrate.
            // Save current value;

            double OldCalibration = (double)tb_Calibration.Value / 1000f;

            // calc circ.
            double[] pt1 = elensCom.elensCom.ShapeToDouble(Shape);
            // Each shape value shifted by the current offset, so the starting circumference
            // reflects the calibration now shown.
            double[] pt0 = new double[pt1.Length];
            elensCom.LensView lv = new elensCom.LensView();
            for (int i = 0; i < pt1.Length; i++)
            {
                pt0[i] = pt1[i] + OldCalibration;
            }
            lv.pt = pt0;
            double CurrCirc = lv.Circum;
            
            // prompt for size.
            elensCom.Prompt p = new elensCom.Prompt("Circumference", "Shape size",CurrCirc.ToString("F2"));
            // On cancel the slider keeps its value.
            DialogResult dr = p.ShowDialog();
            if (dr != DialogResult.OK) {
                return;
            }

            double Desired = 0;
            // Unparseable input leaves Desired at 0, which the next check turns away.
            double.TryParse(p.GetResult().Trim(), out Desired);

            if (Desired <= 50)
            {
                return;
            }
            
            double equCirc = CurrCirc;
            // Each pass stores in best the distance of the previous step's circumference, so that
            // the last two steps can be compared after the loop.
            double best = 1e16;
                   
            // correct circ by LARGER, so the more circ, the smaller it must be.
            pt0 = new double[pt1.Length];

            // Lowers the offset in 0.01 steps until the circumference is no longer above Desired,
            // then steps back if the previous step was closer. For example, with Desired 150, a
            // previous circumference of 150.3 and a last one of 149.9, best is 0.3 and the last
            // step is 0.1 away, so it is kept. An equal start runs neither branch.
            if (CurrCirc > Desired)
            {
                do
                {
                    best= Math.Abs(equCirc - Desired);
                    OldCalibration -= .01;
                    for (int i = 0; i < pt1.Length; i++)
                    {
                        pt0[i] = pt1[i] + OldCalibration;
                    }
                    lv.pt = pt0;
                    equCirc = lv.Circum;

                } while (equCirc > Desired);

                if (best < Math.Abs(equCirc - Desired))
                {
                    OldCalibration += .01;
                }

            }
            else if (CurrCirc < Desired)
            {
                // Mirror of the branch above, raising the offset until the circumference reaches
                // Desired.
                do
                {
                    best = Math.Abs(equCirc - Desired);
                    OldCalibration += .01;
                    for (int i = 0; i < pt1.Length; i++)
                    {
                        pt0[i] = pt1[i] + OldCalibration;
                    }
                    lv.pt = pt0;
                    equCirc = lv.Circum;
                } while (equCirc < Desired);

                if (best < Math.Abs(equCirc - Desired))
                {
                    OldCalibration -= .01;
                }
            }


            // Converts back to thousandths, rounded to the nearest, so the 0.01 steps' rounding errors
            // don't lose one; one 0.01 step moves the slider by 10. An offset beyond the slider's
            // range stops at its end.
            tb_Calibration.Value = Math.Max(tb_Calibration.Minimum, Math.Min(tb_Calibration.Maximum, (int)Math.Round(OldCalibration * 1000)));
            tb_Calibration_Scroll(null, null);

            // The dialog stays open, and nothing reaches the file until Save is pressed.
            System.Windows.Forms.MessageBox.Show("Auto calibration complete, please do not forget to press Save to save the new settings.", "Auto Calib Complete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            
        }

    }
}
