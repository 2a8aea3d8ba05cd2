using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MivaVan.Tests
{
	/// <summary>The SQL Server stand-in on 127.0.0.1:1433 (sql-server.example in /etc/hosts), on a new database.</summary>
	public class SqlServerStandIn : IDisposable
	{
		readonly Process server;

		public SqlServerStandIn()
		{
			string db = Path.Combine(Path.GetTempPath(), "tracerjobs-" + Guid.NewGuid().ToString("N") + ".db");
			// The -u flag keeps the script's output unbuffered, so the readiness line reaches
			// ReadLine at once.
			server = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(ProgramTest.Repo, "stubs", "sqlserver.py") + " --db " + db)
			{ UseShellExecute = false, RedirectStandardOutput = true });
			// ReadLine blocks until the script prints its first line; if it exits first, the line
			// is null and the fixture fails.
			Assert.Contains("listening", server.StandardOutput.ReadLine());
		}

		public void Dispose()
		{
			server.Kill();
		}
	}

	public class DirectTests : ProgramTest, IClassFixture<SqlServerStandIn>
	{
		// The connection string of Form1.ElensIt, from the program's App.config.
		static readonly string Db = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["TracerJobs"].ConnectionString;

		static object Sql(string statement)
		{
			using (SqlConnection c = new SqlConnection(Db))
			{
				c.Open();
				// Opens a new connection for every statement; ExecuteScalar gives the first column
				// of the first row, and counts are compared as long values such as 1L.
				return new SqlCommand(statement, c).ExecuteScalar();
			}
		}

		[Fact]
		public void SaveTracingInsertsThenUpdatesAndWritesTheJobOfAnActiveTray()
		{
			// Tray 501 is active and 502 is not; both have a job row, so the test can see which
			// job SaveTracing writes frame values to.
			Sql("insert into tray (recordnumber, recordtype, bactive, trayname) values (501, 'J', 1, 'T501'), (502, 'J', 0, 'T502')");
			Sql("insert into jobs (jobid) values (501), (502)");
			Form1 f = new Form1();

			// Two saves for tray T501 must leave one TrayShape row and one TrayZData row holding
			// the second save's values, so a repeat save updates instead of adding.
			f.SaveTracing(Db, "T501", 50.125m, 30.004m, 51.3m, 18.005m, "DBL 18.01\r\n25.00", "R=2500", "1.00");
			f.SaveTracing(Db, "T501", 50.125m, 30.004m, 51.3m, 18.005m, "DBL 18.01\r\n26.00", "R=2600", "2.00");
			f.SaveTracing(Db, "T502", 40m, 30m, 41m, 17m, "DBL 17.00\r\n20.00", "R=2000", "");

			Assert.Equal(1L, Sql("select count(*) from TrayShape where TrayName = 'T501'"));
			Assert.Equal("DBL 18.01\r\n26.00", Sql("select Shape from TrayShape where TrayName = 'T501'"));
			Assert.Equal("R=2600", Sql("select OrigShape from TrayShape where TrayName = 'T501'"));
			Assert.Equal(1L, Sql("select count(*) from TrayZData where TrayName = 'T501'"));
			Assert.Equal("2.00", Sql("select ZData from TrayZData where TrayName = 'T501'"));
			// Frame values come back with two decimals: A 50.125 reads 50.13, B 30.004 reads 30
			// and DBL 18.005 reads 18.01, with tracingsource 0.
			Assert.Equal("0|50.13|30|51.3|18.01", Sql("select tracingsource || '|' || frame_shape_A || '|' || frame_shape_B || '|' || frame_shape_ED || '|' || frame_shape_DBL from jobs where jobid = 501"));
			// The job of the inactive tray must stay untouched, so its tracingsource is still
			// null.
			Assert.Equal(DBNull.Value, Sql("select tracingsource from jobs where jobid = 502"));
			// Position 12 skips the 11 characters of "DBL 17.00" and its line break, so the
			// shape's second line, 20.00, must be stored as given.
			Assert.Equal("20.00", Sql("select substr(Shape, 12) from TrayShape where TrayName = 'T502'"));
		}

		[Fact]
		public void DirectTracingIsSavedAndEndsWithAStationLogRow()
		{
			Sql("insert into tray (recordnumber, recordtype, bactive, trayname) values (601, 'J', 1, '3001')");
			Sql("insert into jobs (jobid) values (601)");
			SaveConfig(c => { c.TraceStyle = Configuration.MivaVanCfg.TraceStyles.Direct; c.DirectStationID = "ST7"; });
			Form1 f = StartProgram();

			// The shape must begin with the DBL line and then 15.00, and the job must get A 50, B
			// 30 and ED 50 once rounded.
			Call(f, "GotJob", Tracing("3001", 18m, Ellipse(50, 30, 400)));

			Assert.StartsWith("DBL 18.00\r\n15.00\r\n", (string)Sql("select Shape from TrayShape where TrayName = '3001'"));
			Assert.Equal("JOB=3001", Sql("select OrigShape from TrayShape where TrayName = '3001'"));
			// One StationLog row must record station ST7, job 601, tray 3001, user 1 and record
			// type J.
			Assert.Equal("ST7|601|3001|1|J", Sql("select StationID || '|' || JobID || '|' || tray || '|' || userID || '|' || RecordType from StationLog"));
			Assert.Equal("50|30|50", Sql("select cast(round(frame_shape_A) as int) || '|' || cast(round(frame_shape_B) as int) || '|' || cast(round(frame_shape_ED) as int) from jobs where jobid = 601"));
		}

		[Fact]
		public void AFailedWriteIsShownAndLogsNoStation()
		{
			Sql("insert into tray (recordnumber, recordtype, bactive, trayname) values (701, 'J', 1, '3101')");
			Sql("insert into jobs (jobid) values (701)");
			SaveConfig(c => { c.TraceStyle = Configuration.MivaVanCfg.TraceStyles.Direct; c.DirectStationID = "ST8"; });
			Form1 f = StartProgram();
			string shown = null;
			// The handler takes only the error box with this title, keeps its text and closes it;
			// returning false leaves other dialogs alone.
			Answer(d => { if (d.Text != "Can't save shape") return false; shown = Get<string>(d, "msgbox_text"); d.Close(); return true; });

			// The z data can't be written: its table is missing.
			Sql("alter table TrayZData rename to TrayZData_");
			// The table is renamed back in finally, so the shared database stays whole for the
			// other tests even when GotJob throws.
			try
			{
				Call(f, "GotJob", Tracing("3101", 18m, Ellipse(50, 30, 400)));
			}
			finally
			{
				Sql("alter table TrayZData_ rename to TrayZData");
			}

			// The message must name the missing table, and no StationLog row for ST8 may exist, so
			// a failed z data write must stop the station log row.
			Assert.Contains("TrayZData", shown);
			Assert.Equal(0L, Sql("select count(*) from StationLog where StationID = 'ST8'"));
		}
	}
}
