/*
 * Tests the Envoy path and the IniFile helper. The first test points the registry value holding
 * the editor's command line at a stub editor, sends a tracing through GotJob and checks the
 * written trace file, the ini file naming it, the view's 512 points and the stub's log of what it
 * read; afterwards the old value is restored, or removed if there was none. The second test checks
 * that IniWriteValue finds section and key regardless of case and spaces around "=", rewrites only
 * that line and adds a new key at the end of its section.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MivaVan.Tests
{
	public class EnvoyTests : ProgramTest
	{
		// Common is internal: its registry helpers are reached as the program reaches them.
		static string Registry(string method, params string[] args)
		{
			return (string)typeof(Form1).Assembly.GetType("MivaVan.Common").GetMethod(method).Invoke(null, args);
		}

		[Fact]
		public void EnvoyTracingIsWrittenForTheEditorWhichIsStarted()
		{
			// The editor's command line, as its installer stores it.
			const string key = @"Software\ElbeTra\elens";
			string old = Registry("LoadRegKey_LocalMachine", key, "Run", null);
			Registry("SaveRegKey_LocalMachine", key, "Run", Path.Combine(Repo, "stubs", "tracing-editor") + " /NEW");
			try
			{
				Form1 f = StartProgram();
				Call(f, "GotJob", Tracing("5001", 0m, Ellipse(50, 30, 400)));

				string[] tmp = File.ReadAllLines(Path.Combine(Dir, "envoywch.tmp"));
				Assert.Equal("1800", tmp[0]);
				Assert.Equal(513, tmp.Length);
				Assert.Equal(new[] { "[main]", "tracefile=" + Dir + "\\envoywch.tmp" }, File.ReadAllLines(Path.Combine(Dir, "elens.ini")));
				Assert.Equal(512, View(f).pt.Length);
				PumpUntil(() => File.Exists("tracing-editor.log"));
				Assert.EndsWith("/TRACING " + Dir + "/envoywch.tmp: DBL 18.00 mm, 512 radii, min 15.00 mm, max 25.00 mm", File.ReadAllText("tracing-editor.log").Trim());
			}
			finally
			{
				if (old == null)
					Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, true).DeleteValue("Run");
				else
					Registry("SaveRegKey_LocalMachine", key, "Run", old);
			}
		}

		[Fact]
		public void IniWriteValueReplacesOnlyItsKey()
		{
			File.WriteAllLines("elens.ini", new[] { "[other]", "tracefile=x", "", "[MAIN]", "TraceFile = old", "units=mm", "" });
			new IniFile("elens.ini").IniWriteValue("main", "tracefile", "new");
			new IniFile("elens.ini").IniWriteValue("main", "side", "R");
			Assert.Equal(new[] { "[other]", "tracefile=x", "", "[MAIN]", "tracefile=new", "units=mm", "side=R", "" }, File.ReadAllLines("elens.ini"));
		}
	}
}
