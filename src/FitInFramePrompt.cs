/*
 * Shows a lens outline preview and lets the user pick one of seven fit-in-frame levels, then maps
 * that pick to a configured offset. The pick is stored only as which button has a background
 * image. EnableButtons clears all seven and marks one, and GetFitInFrameOffset reads that marker
 * back. Continue closes with OK and Abort with Cancel.
 */
using System;

using System.Windows.Forms;
using System.Data.OleDb;


namespace MivaVan
{
    public partial class FitInFramePrompt : Form
    {
        public FitInFramePrompt(double[] pt, decimal dbl)
        {
            this.InitializeComponent();

            l_Preview.dbl = dbl;
            
            l_Preview.pt = pt;
           
            // Invalidate followed by Update forces an immediate repaint with the new points.
            l_Preview.Invalidate();

            l_Preview.Update();

            // Perfect fit is the starting choice, which matches the fallback in
            // GetFitInFrameOffset.
            EnableButtons(b_PerfectFit);
            b_PerfectFit.Focus();
        }

        private void b_Continue_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void b_Abort_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void b_EnableButton_Click(object sender, EventArgs e)
        {
            // All seven fit buttons share this handler, so sender is the clicked button.
            this.EnableButtons((Button) sender);
        }

        private void EnableButtons(Button b)
        {
            // Clearing every marker first keeps at most one button selected. A null argument
            // leaves none marked, which reads as perfect fit.
            b_VeryLoose.BackgroundImage = null;
            b_Loose.BackgroundImage = null;
            b_LittleLoose.BackgroundImage = null;
            b_PerfectFit.BackgroundImage = null;
            b_LittleTight.BackgroundImage = null;
            b_Tight.BackgroundImage = null;
            b_VeryTight.BackgroundImage = null;
            
            if (b != null)
            {
                b.BackgroundImage = Properties.Resources.buttonSelected;
            }
        }

        public decimal GetFitInFrameOffset()
        {
            // The configuration is fetched on every call.
            Configuration.MivaVanCfg cfg = Configuration.LoadTracerConfig();

            if (b_VeryLoose.BackgroundImage != null)
            {
                return cfg.FitInFrameVeryLoose;
            }
            else if (b_Loose.BackgroundImage != null)
            {
                return cfg.FitInFrameLoose;
            }
            else if (b_LittleLoose.BackgroundImage != null)
            {
                return cfg.FitInFrameLittleLoose;
            }
            else if (b_LittleTight.BackgroundImage != null)
            {
                return cfg.FitInFrameLittleTight;
            }
            else if (b_Tight.BackgroundImage != null)
            {
                return cfg.FitInFrameTight;
            }
            else if (b_VeryTight.BackgroundImage != null)
            {
                return cfg.FitInFrameVeryTight;
            }

            // Reached when Perfect fit or no button is marked.
            return cfg.FitInFramePerfectFit;
        }
    }
}
