using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MivaVan.Tests
{
	public class OnlineTests : ProgramTest
	{
		/// <summary>Starts the site's stand-in and saves trace style Online with its address and the given account.</summary>
		void SaveOnlineSite(string user, string password)
		{
			int port = FreePort();
			Stub("online.py", "--port " + port + " --account anna:s3cret --store " + Path.Combine(Dir, "orders"));
			SaveConfig(c =>
			{
				c.TraceStyle = Configuration.MivaVanCfg.TraceStyles.Online;
				c.OnlineSite = "http://127.0.0.1:" + port;
				c.OnlineSiteFile = "TracingService.asmx";
				c.OnlineUserName = user;
				c.OnlinePassword = password;
			});
		}

		[Fact]
		public void OnlineTracingAsksForTheAccountAndIsStoredUnderANewOrder()
		{
			SaveOnlineSite("", "");
			Form1 f = StartProgram();
			elensCom.Job j = Tracing("4001", 17.5m, Ellipse(52, 34, 400));
			j.Right.Tracer.ZData = "2.58\r\n2.57";
			Answer(d =>
			{
				UserNamePassword u = d as UserNamePassword;
				if (u == null)
					return false;
				Get<TextBox>(u, "tb_Value").Text = "anna";
				Get<TextBox>(u, "tb_Password").Text = "s3cret";
				Get<Button>(u, "b_OK").PerformClick();
				return true;
			});

			Call(f, "GotJob", j);

			Assert.Equal("s3cret", Configuration.LoadTracerConfig().OnlinePassword);
			string order = Path.Combine(Dir, "orders", "1");
			Assert.Equal("4001", File.ReadAllText(Path.Combine(order, "jobNumber.txt")));
			// The stored shape must equal what the view exports.
			Assert.Equal(View(f).ExportShape(), File.ReadAllText(Path.Combine(order, "shape.txt")));
			Assert.Equal("2.58\r\n2.57", File.ReadAllText(Path.Combine(order, "zData.txt")));
			Assert.Equal("JOB=4001", File.ReadAllText(Path.Combine(order, "origShape.txt")));
			Assert.NotNull(Get<IEDriver>(f, "wb"));
		}

		[Fact]
		public void WrongPasswordShowsTheSitesRefusalAndNoEndsTheSend()
		{
			SaveOnlineSite("anna", "wrong");
			Form1 f = StartProgram();
			string asked = null;
			Answer(d =>
			{
				if (d.Text != "Can't transmit shape")
					return false;
				asked = Get<string>(d, "msgbox_text");
				d.Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick();
				return true;
			});

			Call(f, "GotJob", Tracing("4002", 17.5m, Ellipse(52, 34, 400)));

			Assert.StartsWith("0:Invalid user name or password\r\n", asked);
			Assert.Empty(Directory.GetDirectories(Path.Combine(Dir, "orders")));
			Assert.Null(Get<IEDriver>(f, "wb"));
		}

		[Fact]
		public void UnreachableSiteAsksToTryAgain()
		{
			SaveOnlineSite("anna", "s3cret");
			// Nothing is started on the second free port, so every send to the site fails to
			// connect.
			SaveConfig(c => c.OnlineSite = "http://127.0.0.1:" + FreePort());
			Form1 f = StartProgram();
			int asked = 0;
			Answer(d =>
			{
				if (d.Text != "Can't transmit shape")
					return false;
				// Yes on the first prompt retries once and No on the second ends the send, so
				// exactly two prompts must appear.
				string answer = ++asked == 1 ? "Yes" : "No";
				d.Controls.OfType<Button>().Single(b => b.Text == answer).PerformClick();
				return true;
			});

			Call(f, "GotJob", Tracing("4003", 17.5m, Ellipse(52, 34, 400)));

			Assert.Equal(2, asked);
			Assert.Null(Get<IEDriver>(f, "wb"));
		}
	}
}
