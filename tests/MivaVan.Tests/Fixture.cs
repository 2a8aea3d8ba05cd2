using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MivaVan;
using Xunit;

// The program keeps its settings in the working directory, which is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivaVan.Tests
{
	/// <summary>
	/// Each test runs in a new working directory, as a user starting the program in an empty folder.
	/// </summary>
	public abstract class ProgramTest : IDisposable
	{
		protected readonly string Dir;
		readonly string oldDir;
		readonly List<Process> stubs = new List<Process>();
		readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

		protected ProgramTest()
		{
			Dir = Path.Combine(Path.GetTempPath(), "mivavan-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			oldDir = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Dir);
			// Trace style Envoy_WTracer (the default) says so when no tracing editor is registered.
			Answer(d => { if (d.Text != "Can't start editor") return false; d.Close(); return true; });
		}

		public virtual void Dispose()
		{
			foreach (System.Windows.Forms.Timer t in timers)
				t.Dispose();
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				f.Dispose();
			foreach (Process p in stubs)
				if (!p.HasExited)
					p.Kill();
			Directory.SetCurrentDirectory(oldDir);
			Directory.Delete(Dir, true);
		}

		public static string Repo
		{
			get
			{
				string d = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(d, "stubs")))
					d = Path.GetDirectoryName(d.TrimEnd('/'));
				return d;
			}
		}

		/// <summary>Starts a stand-in from stubs/ and waits for its first line (it is listening then).</summary>
		protected Process Stub(string script, string args)
		{
			Process p = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(Repo, "stubs", script) + " " + args)
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, RedirectStandardError = true });
			stubs.Add(p);
			Assert.Contains("listening", p.StandardOutput.ReadLine());
			return p;
		}

		protected static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		protected static object Call(object o, string method, params object[] args)
		{
			try
			{
				return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		protected static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>Pumps the UI thread's messages until the condition holds or the time is up.</summary>
		protected static void PumpUntil(Func<bool> done, int ms = 15000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!done() && sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(done(), "timed out");
		}

		/// <summary>Answers the modal dialogs that open meanwhile: the handler gets each open form.</summary>
		protected void Answer(Func<Form, bool> handler)
		{
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
			timers.Add(t);
			t.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
					if (f.Visible && handler(f))
						break;
			};
			t.Start();
		}

		/// <summary>Sets the tracer port and the program's settings through the Communications dialog.</summary>
		protected static void Configure(string port, Action<Configuration> edit = null)
		{
			Configuration c = Open(new Configuration());
			Get<TextBox>(c, "tb_Port").Text = port;
			if (edit != null)
				edit(c);
			Get<Button>(c, "b_Save").PerformClick();
		}

		/// <summary>Shows a dialog as the program's menu does; its buttons only click when it is shown.</summary>
		protected static T Open<T>(T dialog) where T : Form
		{
			dialog.Show();
			Application.DoEvents();
			return dialog;
		}

		protected static Configuration.MivaVanCfg SaveConfig(Action<Configuration.MivaVanCfg> edit)
		{
			Configuration.MivaVanCfg cfg = Configuration.LoadTracerConfig();
			edit(cfg);
			return Configuration.SaveTracerConfig(cfg);
		}

		/// <summary>The program as Program.Main starts it.</summary>
		protected static Form1 StartProgram()
		{
			Form1 f = new Form1();
			f.Show();
			Application.DoEvents();
			return f;
		}

		protected static LensViewSimple View(Form1 f)
		{
			return Get<LensViewSimple>(f, "lensViewSimple1");
		}

		/// <summary>
		/// Radii in mm of an ellipse a wide and b high as the tracer sends them: n points counter-clockwise
		/// from 12 o'clock.
		/// </summary>
		protected static double[] Ellipse(double a, double b, int n)
		{
			return Enumerable.Range(0, n).Select(i =>
			{
				double t = 2 * Math.PI * i / n;
				return 1 / Math.Sqrt(Math.Pow(Math.Sin(t) / (a / 2), 2) + Math.Pow(Math.Cos(t) / (b / 2), 2));
			}).ToArray();
		}

		protected static string Text(IEnumerable<double> pt)
		{
			return string.Join("\r\n", pt.Select(r => r.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
		}

		protected static elensCom.Job Tracing(string job, decimal dbl, double[] right)
		{
			elensCom.Job j = new elensCom.Job { JobNumber = job };
			j.Right.Tracer.Shape = Text(right);
			j.Right.Tracer.DistanceBetweenLenses = dbl;
			j.OMA.OMAOriginalData = "JOB=" + job;
			return j;
		}
	}
}
