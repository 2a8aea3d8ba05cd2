/*
 * Checks the tray program's start-up state, its About and fit-in-frame dialogs, how the
 * communications dialog saves settings, and the shape helpers of elensCom. Forms are opened
 * through ProgramTest helpers and driven by clicking their buttons, and saved settings are loaded
 * back to confirm them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Shape = elensCom.elensCom;

namespace MivaVan.Tests
{
	public class StartTests : ProgramTest
	{
		[Fact]
		public void StartsInTheTrayWithTheViewBlockedUntilTheTracerRuns()
		{
			Form1 f = StartProgram();
			Assert.True(View(f).blocked);
			Assert.Equal("Please start tracer", View(f).jobnum);
			// The menu is checked in order because other tests click items by position: item 0 is
			// Start tracer, item 2 the Configuration submenu and item 3 About.
			NotifyIcon tray = Get<NotifyIcon>(f, "notifyIcon1");
			Assert.StartsWith("e.lens Tracer - Stopped", tray.Text);
			Assert.Equal(new[] { "Start tracer", "Show detail window", "Configuration", "About", "-", "Exit" },
				tray.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Equal(new[] { "Communications", "Lens size", "Display" },
				tray.ContextMenu.MenuItems[2].MenuItems.Cast<MenuItem>().Select(m => m.Text));
			f.Dispose();

			// With the ELENS port there is no tracer: the view starts unblocked.
			Configure("ELENS");
			f = StartProgram();
			Assert.False(View(f).blocked);
			Assert.Equal("", View(f).jobnum);
		}

		[Fact]
		public void AboutShowsTheTitle()
		{
			Form1 f = StartProgram();
			string shown = null;
			// The handler is registered before the menu click that opens the dialog; it returns
			// false for any form other than AboutForm, and otherwise reads the title and closes
			// the dialog with OK.
			Answer(d =>
			{
				if (!(d is AboutForm))
					return false;
				shown = Get<Label>(d, "l_Title").Text;
				Get<Button>(d, "b_OK").PerformClick();
				return true;
			});
			Get<NotifyIcon>(f, "notifyIcon1").ContextMenu.MenuItems[3].PerformClick();
			// The expected title comes from the static MivaVan.Common.GetTitle, called through
			// reflection with no arguments.
			Assert.Equal(typeof(Form1).Assembly.GetType("MivaVan.Common").GetMethod("GetTitle").Invoke(null, null), shown);
		}

		[Fact]
		public void FitInFramePromptGivesTheSavedOffsetOfTheChosenFit()
		{
			// Distinct saved values (0.1 perfect fit, 0.4 loose) show which offset each button
			// picks.
			SaveConfig(c => { c.FitInFramePerfectFit = 0.1m; c.FitInFrameLoose = 0.4m; });
			FitInFramePrompt p = Open(new FitInFramePrompt(Ellipse(50, 30, 400), 18m));
			Get<Button>(p, "b_Continue").PerformClick();
			Assert.Equal(DialogResult.OK, p.DialogResult);
			Assert.Equal(0.1m, p.GetFitInFrameOffset());

			p = Open(new FitInFramePrompt(Ellipse(50, 30, 400), 18m));
			Get<Button>(p, "b_Loose").PerformClick();
			Assert.Equal(0.4m, p.GetFitInFrameOffset());
		}

		[Fact]
		public void CommunicationsDialogSavesBothConfigsAndCancelKeepsThem()
		{
			// After the dialog is filled, both stored configs are reloaded: the port from the com
			// config, the other fields from the tracer config.
			Configure("127.0.0.1:5000", c =>
			{
				Get<CheckBox>(c, "cb_AutoStartTracer").Checked = true;
				Get<ComboBox>(c, "cb_TraceStyle").SelectedItem = Configuration.MivaVanCfg.TraceStyles.Online;
				Get<TextBox>(c, "tb_OnlineUserName").Text = "anna";
				Get<NumericUpDown>(c, "nud_FitInFrameTight").Value = -0.25m;
			});
			Assert.Equal("127.0.0.1:5000", Configuration.LoadComConfig().Port);
			Configuration.MivaVanCfg cfg = Configuration.LoadTracerConfig();
			Assert.True(cfg.AutoStartTracer);
			Assert.Equal(Configuration.MivaVanCfg.TraceStyles.Online, cfg.TraceStyle);
			Assert.Equal("anna", cfg.OnlineUserName);
			Assert.Equal(-0.25m, cfg.FitInFrameTight);

			Configuration d = Open(new Configuration());
			Assert.Equal("127.0.0.1:5000", Get<TextBox>(d, "tb_Port").Text);
			Get<TextBox>(d, "tb_Port").Text = "COM9";
			Get<Button>(d, "b_Cancel").PerformClick();
			Assert.Equal("127.0.0.1:5000", Configuration.LoadComConfig().Port);
		}

		[Fact]
		public void ShapeHelpersKeepAShapeThroughFlipConvertAndRotate()
		{
			double[] pt = Ellipse(50, 30, 400);
			// Converting 400 points to 512 and back must return each radius within 0.01.
			double[] back = Shape.ShapeConvert(Shape.ShapeConvert(pt, 512), 400);
			Assert.All(Enumerable.Range(0, 400), i => Assert.Equal(pt[i], back[i], 0.01));

			// The bump on point 10 lets one point be followed through flip and rotate.
			pt[10] += 3;
			string text = Text(pt);

			// A left shape is mirrored left-right: point i comes from point N - i.
			double[] flipped = Shape.ShapeToDouble(Shape.ShapeFlipSideLeft(text));
			// With N = 400, point 10 lands at 390.
			Assert.Equal(pt[10], flipped[390], 2);
			Assert.Equal(text, Shape.ShapeFlipSideLeft(Shape.ShapeFlipSideLeft(text)));
			Assert.Equal("", Shape.ShapeFlipSideLeft(""));

			// Rotating by 100 moves point 10 to 110; rotating back with true restores the array
			// exactly.
			double[] turned = Shape.ShapeRotate(100, pt, false);
			Assert.Equal(pt[10], turned[110]);
			Assert.Equal(pt, Shape.ShapeRotate(100, turned, true));

			// Records are 1/100 mm; other lines such as the format and the DBL are skipped.
			Assert.Equal(new[] { 25.0, 24.5, 18.25 }, Shape.ShapeToDouble("TRCFMT=1;3;E;R;F\r\nR=2500;2450\r\nDBL 18.00\r\n18.25"));
		}
	}
}
