/*
 * Runs a tracer.py stub on a free local port and checks the elensCom host against it, both
 * directly through OnHostGotJob and through the tray program's view. The stub takes its first job
 * from the command line and later jobs from standard input. It prints the messages it exchanged on
 * standard output, which the tests read back in order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Host = elensCom.elensCom;

namespace MivaVan.Tests
{
	public class TracerTests : ProgramTest
	{
		[Fact]
		public void HostReceivesATracingFromTheTracer()
		{
			int port = FreePort();
			Process tracer = Stub("tracer.py", port + " --job 1001 --dbl 17.5 --box 50 30 --zdata");
			Host host = new Host("key");
			elensCom.Job job = null;
			host.OnHostGotJob += (s, e) => job = e.j;
			host.HostStart(new elensCom.ComConfig { Port = "127.0.0.1:" + port });
			PumpUntil(() => job != null);
			host.HostStop();

			Assert.Equal("1001", job.JobNumber);
			Assert.Equal(17.5m, job.Right.Tracer.DistanceBetweenLenses);
			string[] radii = job.Right.Tracer.Shape.Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.Equal(400, radii.Length);
			// A 50 x 30 box gives radius 15 at point 0 and 25 a quarter turn later at point 100 of
			// 400; only the right side was traced, so the left shape is empty.
			Assert.Equal("15.00", radii[0]);
			Assert.Equal("25.00", radii[100]);
			Assert.Equal(400, job.Right.Tracer.ZData.Split('\n').Length);
			Assert.Equal("", job.Left.Tracer.Shape);
			// The original data keeps the radii in hundredths: 15.00 appears as R=1500.
			Assert.Contains("TRCFMT=1;400;E;R;F\r\nR=1500;", job.OMA.OMAOriginalData);
			Assert.Equal(new[] { "REQ=INI: ACK", "ANS=INI", "ACK" }, Enumerable.Range(0, 3).Select(i => tracer.StandardOutput.ReadLine()));
		}

		[Fact]
		public void StartTracerShowsTracingsAndStopTracerBlocksTheView()
		{
			int port = FreePort();
			Process tracer = Stub("tracer.py", port + " --job 1001 --box 50 30");
			Configure("127.0.0.1:" + port);
			Form1 f = StartProgram();
			NotifyIcon tray = Get<NotifyIcon>(f, "notifyIcon1");
			tray.ContextMenu.MenuItems[0].PerformClick();
			Assert.Equal("Stop tracer", tray.ContextMenu.MenuItems[0].Text);
			Assert.StartsWith("e.lens Tracer - Running", tray.Text);
			PumpUntil(() => View(f).jobnum == "1001");
			Assert.False(View(f).blocked);
			Assert.Equal(50, View(f).A, 1);
			Assert.Equal(30, View(f).B, 1);

			// A left-only tracing is shown as a right lens: its bump at 9 o'clock (nasal) ends up at 3 o'clock.
			double[] left = Ellipse(50, 30, 400);
			// Points 95 to 105 sit near the 25 radius, so the bump makes them about 29; shown as a
			// right lens, 29 appears at point 0 while the middle point stays 25.
			for (int i = 95; i <= 105; i++)
				left[i] += 4;
			File.WriteAllText("left.txt", Text(left));
			tracer.StandardInput.WriteLine("--job 1002 --side L --radii " + Path.Combine(Dir, "left.txt"));
			PumpUntil(() => View(f).jobnum == "1002");
			Assert.Equal(29, View(f).pt[0], 2);
			Assert.Equal(25, View(f).pt[View(f).pt.Length / 2], 2);

			// Without a JOB record the job number is the time: yyyyMMddHHmmss.
			tracer.StandardInput.WriteLine("--box 40 40");
			PumpUntil(() => View(f).jobnum.Length == 14);
			// The time must fall within the last minute.
			Assert.InRange(DateTime.ParseExact(View(f).jobnum, "yyyyMMddHHmmss", null), DateTime.Now.AddMinutes(-1), DateTime.Now);

			tray.ContextMenu.MenuItems[0].PerformClick();
			Assert.Equal("Start tracer", tray.ContextMenu.MenuItems[0].Text);
			Assert.True(View(f).blocked);
			Assert.Equal("Please start tracer", View(f).jobnum);
		}

		[Fact]
		public void AutoStartTracerStartsTheHostWithTheProgram()
		{
			int port = FreePort();
			Stub("tracer.py", port + " --job 7");
			Configure("127.0.0.1:" + port, c => Get<CheckBox>(c, "cb_AutoStartTracer").Checked = true);
			Form1 f = StartProgram();
			// The host exists right after start-up, with no click on Start tracer.
			Assert.NotNull(Get<Host>(f, "host"));
			PumpUntil(() => View(f).jobnum == "7");
		}

		[Fact]
		public void UnreachableTracerShowsTheErrorAndOtherFormatsAreRefused()
		{
			int port = FreePort();
			Configure("127.0.0.1:" + port);
			Form1 f = StartProgram();
			// The start handler is called directly; on a refused connection no host is kept and
			// the error text goes into the job number field.
			Call(f, "b_Server_Click", null, EventArgs.Empty);
			Assert.Null(Get<Host>(f, "host"));
			Assert.True(View(f).blocked);
			Assert.Equal("Can't open tracer port 127.0.0.1:" + port + ": Connection refused", View(f).jobnum);

			Process tracer = Stub("tracer.py", port + " --job 9 --format 2");
			bool got = false;
			// The stub is told to use format 2; with bRestrictMaxTraceModeToAscii set, its log
			// shows TRCFMT=1 followed by NAK, and no job event is raised.
			Host host = new Host("key") { bRestrictMaxTraceModeToAscii = true };
			host.OnHostGotJob += (s, e) => got = true;
			host.HostStart(new elensCom.ComConfig { Port = "127.0.0.1:" + port });
			Assert.Equal(new[] { "REQ=INI: ACK", "ANS=INI", "TRCFMT=1", "NAK" }, Enumerable.Range(0, 4).Select(i => tracer.StandardOutput.ReadLine()));
			host.HostStop();
			Assert.False(got);
		}
	}
}
