using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MivaVan.Tests
{
	public class OnlineTests : ProgramTest
	{
		string Site()
		{
			int port = FreePort();
			Stub("online.py", "--port " + port + " --account anna:s3cret --store " + Path.Combine(Dir, "orders"));
			return "http://127.0.0.1:" + port;
		}

		[Fact]
		public void OnlineTracingAsksForTheAccountAndIsStoredUnderANewOrder()
		{
			string site = Site();
			SaveConfig(c =>
			{
				c.TraceStyle = Configuration.MivaVanCfg.TraceStyles.Online;
				c.OnlineSite = site;
				c.OnlineSiteFile = "TracingService.asmx";
			});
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
			Assert.Equal(View(f).ExportShape(), File.ReadAllText(Path.Combine(order, "shape.txt")));
			Assert.Equal("2.58\r\n2.57", File.ReadAllText(Path.Combine(order, "zData.txt")));
			Assert.Equal("JOB=4001", File.ReadAllText(Path.Combine(order, "origShape.txt")));
			Assert.NotNull(Get<IEDriver>(f, "wb"));
		}

		[Fact]
		public void WrongPasswordGetsTheSitesRefusal()
		{
			Form1 f = new Form1();
			ElensOnline.miriRenWebService ws = new ElensOnline.miriRenWebService { Url = Site() + "/TracingService.asmx" };
			string shape = (string)Call(f, "EncodeCompressedOption", "25.00\r\n24.00");
			Assert.Equal("0:Invalid user name or password", ws.SendTracingWithZDataAndOrigShapeCompressed("APP_ID_PLACEHOLDER", "anna", "wrong", "4002", shape, "", ""));
			Assert.StartsWith("1:", ws.SendTracingWithZDataAndOrigShapeCompressed("APP_ID_PLACEHOLDER", "anna", "s3cret", "4002", shape, "", ""));
		}
	}
}
