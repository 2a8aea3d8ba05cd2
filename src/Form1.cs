/*
 * Runs as a tray application that starts and stops an elensCom host, takes each traced job it
 * reports, draws the shape in lensViewSimple1 and sends it to one of three outputs chosen by
 * TraceStyle: a point file for an external editor, rows in a SQL Server database, or an upload to
 * a web service. The host field holds the running state: null means stopped. The tray menu's first
 * item, the tooltip and the icon follow that state. Jobs arrive through Host_OnHostGotJob, which
 * moves them to the UI thread; GotJob then picks one side and passes it to ElensIt. With the port
 * set to "ELENS" no host is ever created, and a left click on the tray icon opens a preview dialog
 * whose shape also goes to ElensIt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;

using elensCom;

namespace MivaVan
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Browser window opened after a successful online upload. It is reused while open, and
		/// wb_FormClosed clears it so the next upload creates a new one.
		/// </summary>
		IEDriver wb = null;
		/// <summary>
		/// Shape text of the last job given to ElensIt, stored before any radius offset is added.
		/// It is empty until the first job and is passed to the size calibration dialog.
		/// </summary>
		private string ShapeForCalibration;
		/// <summary>
		/// Non-null only while a host has started successfully; ResetHost and b_Exit_Click both
		/// call HostStop before clearing it.
		/// </summary>
		elensCom.elensCom host; 

		/// <summary>
		/// Builds the stopped state first (blocked view, stopped tooltip), then picks the icon by
		/// port and, if configured, starts the tracer through the same handler the menu uses.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
			this.Text = Common.GetTitle();
			ShapeForCalibration = "";
			lensViewSimple1.pt = new double[1];
			lensViewSimple1.jobnum = "Please start tracer";
			lensViewSimple1.blocked = true;
			notifyIcon1.Text = "e.lens Tracer - Stopped\r\nRight click to start";
			
			// Item 0 is the start/stop toggle. ResetHost rewrites its text by index, so it must
			// stay the first item.
			notifyIcon1.ContextMenu = new ContextMenu(
				new MenuItem[]{
					new MenuItem("Start tracer",new EventHandler(b_Server_Click)),
					new MenuItem("Show detail window",new EventHandler(b_ShowHide_Click)),
					new MenuItem("Configuration",
						new MenuItem[]{
							new MenuItem("Communications",new EventHandler(b_Config_Click)),
							new MenuItem("Lens size",new EventHandler(b_SizeConfig_Click)),
							new MenuItem("Display",new EventHandler(b_DisplayConfig_Click))
						}
					),
					new MenuItem("About",new EventHandler(b_About_Click)),
					new MenuItem("-"),
					new MenuItem("Exit",new EventHandler(b_Exit_Click))
			});

			// With port "ELENS" there is no host to start, so the view is unblocked at once and
			// gets the plain icon instead of the stopped one.
			if(Configuration.LoadComConfig().Port=="ELENS")
			{
				lensViewSimple1.jobnum = "";
				lensViewSimple1.blocked = false;
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatch.ico");
                Icon icon = new Icon(stream);
                this.Icon = icon;
				notifyIcon1.Icon = icon;
			}
			else
			{
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatchStopped.ico");
                Icon icon = new Icon(stream);
                this.Icon = icon;
				notifyIcon1.Icon = icon;
			}

			// With port "ELENS" this call only repeats the unblocking, because ResetHost returns
			// before creating a host.
			if(Configuration.LoadTracerConfig().AutoStartTracer)
				b_Server_Click(null,null);
		}

		/// <summary>
		/// Toggles the tracer: it starts a host when none exists and stops it otherwise. Each
		/// branch ends by setting the view text, blocked flag, tooltip, menu text and icon for the
		/// new state, then repaints at once with Invalidate and Update.
		/// </summary>
		private void ResetHost()
		{
			if(host == null)
			{
                Configuration.MivaVanCfg config1 = Configuration.LoadTracerConfig();
                // In this branch host stays null, so every later call lands here again and the
                // menu keeps showing "Start tracer".
                if (Configuration.LoadComConfig().Port == "ELENS")
                {
                    //direct from elens device
                    lensViewSimple1.jobnum = "";
                    lensViewSimple1.blocked = false;

                    lensViewSimple1.Invalidate();
                    lensViewSimple1.Update();

                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatch.ico");
                    Icon icon = new Icon(stream);
                    this.Icon = icon;
                    notifyIcon1.Icon = icon;
                    return;
                }
                host = new elensCom.elensCom("LICENSE_KEY_PLACEHOLDER");
				host.bRestrictMaxTraceModeToAscii = config1.bRestrictMaxTraceModeToAscii;
				try
				{
					// The job handler is attached only after HostStart returns. A start that
					// throws leaves no handler attached and jumps to the catch.
					host.HostStart(Configuration.LoadComConfig());
					host.OnHostGotJob += new elensCom.elensCom.OnHostEventGotHandler(Host_OnHostGotJob);
					notifyIcon1.ContextMenu.MenuItems[0].Text = "Stop tracer";
					notifyIcon1.Text = "e.lens Tracer - Running\r\nRight click to stop";
					lensViewSimple1.jobnum = "";
					lensViewSimple1.pt = new double[1];
					lensViewSimple1.blocked = false;
					lensViewSimple1.Invalidate();
					lensViewSimple1.Update();

					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatchRunning.ico");
                    Icon icon = new Icon(stream);
                    this.Icon = icon;
					notifyIcon1.Icon = icon;
				}
				catch(Exception e)
				{
					// Clearing host keeps the stopped state, so the next click tries another start
					// instead of a stop.
					host = null;
					// The window is shown and focused so that the failure text, drawn as the
					// view's job number in a blocked view, can be read.
					if(this.WindowState == FormWindowState.Minimized)
						this.ShowHideWindow();
					this.Focus();
					lensViewSimple1.jobnum = e.Message;
					lensViewSimple1.blocked = true;

					lensViewSimple1.Invalidate();
					lensViewSimple1.Update();

					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatchStopped.ico");
                    Icon icon = new Icon(stream);
                    this.Icon = icon;
					notifyIcon1.Icon = icon;
				}
			}
			else
			{
				// Stopping first draws the "Please start tracer" prompt. The port check below can
				// then replace it.
				host.HostStop();
				host = null;
				notifyIcon1.ContextMenu.MenuItems[0].Text = "Start tracer";
				notifyIcon1.Text = "e.lens Tracer - Stopped\r\nRight click to start";
				lensViewSimple1.jobnum = "Please start tracer";
				lensViewSimple1.blocked = true;
				lensViewSimple1.Invalidate();
				lensViewSimple1.Update();

				// The port is read again here, so if the configuration was switched to "ELENS"
				// while the host ran, the view ends up unblocked with the plain icon.
				if  (Configuration.LoadComConfig().Port == "ELENS")
				{
					//direct from elens device
					lensViewSimple1.jobnum = "";
					lensViewSimple1.blocked = false;

					lensViewSimple1.Invalidate();
					lensViewSimple1.Update();

					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatch.ico");
                    Icon icon = new Icon(stream);
                    this.Icon = icon;
					notifyIcon1.Icon = icon;
				}
				else
				{
					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MivaVan.EnvoyWatchStopped.ico");
                    Icon icon = new Icon(stream);
                    this.Icon = icon;
					notifyIcon1.Icon = icon;
				}
			}
		}

        /// <summary>
        /// The constructor also calls this with null arguments for auto start.
        /// </summary>
        private void b_Server_Click(object sender, EventArgs e)
        {
            ResetHost();
        }

        /// <summary>
        /// When the host raises the event off the UI thread, Invoke runs GotJob on the UI thread
        /// and waits. The host's call therefore returns only after ElensIt, including any dialogs
        /// it shows, has finished.
        /// </summary>
        private void Host_OnHostGotJob(object sender, elensCom.elensCom.OnHostEventArgs e)
        {
            if (this.InvokeRequired)
            {
                GotJobDelegate  gjd = new GotJobDelegate(GotJob);
                this.Invoke(gjd, new object[] { e.j });
            }
            else
                GotJob(e.j);           
        }
 
        delegate void GotJobDelegate(Job j);

        /// <summary>
        /// An empty job number is replaced by the current local time as 14 digits: four for the
        /// year, then two each for month, day, hour, minute and second.
        /// </summary>
        private void GotJob(Job j)
        {
            if (j.JobNumber.Length == 0) // for iTracer without Job data reported
            {
                var dt = DateTime.Now;
                j.JobNumber = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00") + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00");
			}

            // The right side wins when both sides have a shape. The left shape and its ZData first
            // pass through ShapeFlipSideLeft. A job with no shape on either side is ignored.
            if (j.Right.Tracer.Shape.Length > 0)
                ElensIt(j.JobNumber, j.Right.Tracer.DistanceBetweenLenses, j.Right.Tracer.Shape, j.Right.Tracer.ZData, j);
            else if (j.Left.Tracer.Shape.Length > 0)
                ElensIt(j.JobNumber, j.Left.Tracer.DistanceBetweenLenses, elensCom.elensCom.ShapeFlipSideLeft(j.Left.Tracer.Shape), elensCom.elensCom.ShapeFlipSideLeft(j.Left.Tracer.ZData), j);
        }

        /// <summary>
        /// Reverses EncodeCompressedOption: Base64 to bytes, gunzip, then ASCII text, read in
        /// 256-byte chunks until Read returns 0. Any exception, such as bad Base64 or non-gzip
        /// data, is swallowed, and the text decoded so far is returned, possibly empty.
        /// </summary>
        private string DecodeCompressedOption(string compressed)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(compressed));
				System.IO.Compression.GZipStream decompressionStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				int bytesRead;
				do
				{
					byte[] buffer = new byte[256];
					bytesRead = decompressionStream.Read(buffer,0,256);
					if(bytesRead > 0)
						sb.Append(System.Text.Encoding.ASCII.GetString(buffer,0,bytesRead));
				}while(bytesRead > 0);
				ms.Close();
				decompressionStream.Close();
			}
			catch{}
			return sb.ToString();
		}
 
		/// <summary>
		/// Turns text into ASCII bytes, gzips them and returns Base64. Characters outside ASCII
		/// become '?'. On any exception the result is an empty string.
		/// </summary>
		private string EncodeCompressedOption(string uncompressed)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				byte[] input = System.Text.Encoding.ASCII.GetBytes(uncompressed);
				MemoryStream ms = new MemoryStream();
				System.IO.Compression.GZipStream compressionStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true);
				compressionStream.Write(input,0,input.Length);
				// Closing the GZipStream writes the final block and trailer, so it must come
				// before ToArray. The leaveOpen argument of true keeps ms usable after that.
				compressionStream.Close();
				sb.Append(Convert.ToBase64String(ms.ToArray()));
				ms.Close();
			}
			catch{}
			return sb.ToString();
		}
 
		/// <summary>
		/// Adds one 'J' row to StationLog, with the server's getdate() as the entry date. Nothing
		/// is written if any of the four strings is empty, and a null string throws on its Length
		/// check.
		/// </summary>
		private void RecordStation(string szConnection,string StationID, string UserID, string JobID, string trayName)
		{
			if(StationID.Length > 0 && UserID.Length > 0 && JobID.Length > 0 && trayName.Length > 0)
			{
				string szCmd = "insert into StationLog (StationID,JobID,tray,userID,EntryDate,RecordType) values (@StationID,@JobID,@tray,@UserID,getdate(),'J')";
				new SqlObj(szConnection,szCmd,
					new SqlParameter[]{
						new SqlParameter("@StationID", StationID),
						new SqlParameter("@JobID", JobID),
						new SqlParameter("@tray", trayName),
						new SqlParameter("@UserID", UserID)
					},
					SqlObj.SqlObjMode.Execute).close();
			}
		}

		/// <summary>
		/// SHAPE/dbl is stored in jobs and with jobnumber (tray) in TrayShape
		/// </summary>
		public void SaveTracing(string szConnection,string trayName , decimal A, decimal B, decimal ED, decimal DBL, string shape, string OrigShape, string zdata)
		{
            // Any exception ends the method and reaches the caller, and tables already written stay
            // written. Null shape, OrigShape or zdata are stored as empty strings.
            {
                SqlObj so;
                string szCmd;
                bool bFoundRecord;

                //first save shape with trayName
                bFoundRecord = false;
                // Updates the existing row or inserts one: a row whose TrayName reads as NULL
                // counts as missing and leads to an insert. Only the update branch sets
                // TracedDate.
                szCmd = "select TrayName from TrayShape where TrayName = @TrayName";
                so = new SqlObj(szConnection, szCmd, new SqlParameter[] { new SqlParameter("@TrayName", trayName) }, SqlObj.SqlObjMode.Reader);
                if (so.myReader.Read() && (!so.myReader.IsDBNull(0)))
                    bFoundRecord = true;
                so.close();

                if (bFoundRecord)
                {
                    szCmd = "update TrayShape set  Shape = @Shape ,OrigShape=@OrigShape , TracedDate=getdate() where TrayName = @TrayName ";
                    so = new SqlObj(szConnection, szCmd,
                        new SqlParameter[] {
                            new SqlParameter("@Shape", shape ?? ""),
                            new SqlParameter("@OrigShape", OrigShape ?? ""),
                            new SqlParameter("@TrayName", trayName) },
                        SqlObj.SqlObjMode.Execute);
                    so.close();
                }
                else
                {
                    szCmd = "insert into TrayShape(TrayName,Shape,OrigShape) values (@TrayName ,@Shape ,@OrigShape )";
                    so = new SqlObj(szConnection, szCmd,
                        new SqlParameter[] {
                            new SqlParameter("@TrayName", trayName),
                            new SqlParameter("@Shape", shape ?? ""),
                            new SqlParameter("@OrigShape", OrigShape ?? "") },
                        SqlObj.SqlObjMode.Execute);
                    so.close();
                }


                //then store zdata with trayName
                bFoundRecord = false;
                // Same check-then-write pattern as for TrayShape, keyed by the same tray name.
                szCmd = "select TrayName from TrayZData where TrayName = @TrayName";
                so = new SqlObj(szConnection, szCmd, new SqlParameter[] { new SqlParameter("@TrayName", trayName) }, SqlObj.SqlObjMode.Reader);
                if (so.myReader.Read() && (!so.myReader.IsDBNull(0)))
                    bFoundRecord = true;
                so.close();

                if (bFoundRecord)
                {
                    szCmd = "update TrayZData set  ZData = @ZData , TracedDate=getdate() where TrayName = @TrayName ";
                    so = new SqlObj(szConnection, szCmd,
                        new SqlParameter[] {
                            new SqlParameter("@ZData", zdata ?? ""),
                            new SqlParameter("@TrayName", trayName) },
                        SqlObj.SqlObjMode.Execute);
                    so.close();
                }
                else
                {
                    szCmd = "insert into TrayZData(TrayName,ZData) values (@TrayName , @ZData )";
                    so = new SqlObj(szConnection, szCmd,
                        new SqlParameter[] {
                            new SqlParameter("@TrayName", trayName),
                            new SqlParameter("@ZData", zdata ?? "") },
                        SqlObj.SqlObjMode.Execute);
                    so.close();
                }

                //then also save it in the Jobs table

                string recordnumber = "";
                // The job is found through the tray table: the first active 'J' record for this
                // tray name gives a recordnumber, which is used as the jobid. With no match, the
                // jobs table is left alone.
                so = new SqlObj(szConnection, 
                            "select top 1 recordnumber from tray where recordtype='J' and bactive=1 and trayname=@TrayName",
                            new SqlParameter[] { new SqlParameter("@TrayName", trayName) },SqlObj.SqlObjMode.Scalar);
                if (so.myScalar != null)
                    recordnumber = so.myScalar.ToString();
                so.close();
                if (recordnumber.Length > 0)
                {
                    // AwayFromZero rounding turns 2.345 into 2.35, where the default rounding to
                    // even would give 2.34.
                    so = new SqlObj(szConnection,
                            "update jobs set tracingsource='0'," +
                            "frame_shape_A=@A" +
                            ",frame_shape_B=@B" +
                            ",frame_shape_ED=@ED" +
                            ",frame_shape_DBL=@DBL" +
                            " where jobid=@JobID",
                        new SqlParameter[] {
                            new SqlParameter("@A", Math.Round(A, 2, MidpointRounding.AwayFromZero)),
                            new SqlParameter("@B", Math.Round(B, 2, MidpointRounding.AwayFromZero)),
                            new SqlParameter("@ED", Math.Round(ED, 2, MidpointRounding.AwayFromZero)),
                            new SqlParameter("@DBL", Math.Round(DBL, 2, MidpointRounding.AwayFromZero)),
                            new SqlParameter("@JobID", recordnumber) },
                        SqlObj.SqlObjMode.Execute);
                    so.close();
                }
            }
		}

        /// <summary>
        /// Receives one traced shape as text with its DBL and ZData, and the job, which is null for
        /// a preview. After the shared preparation, the configured TraceStyle decides the output. A
        /// style other than the three handled here does nothing further.
        /// </summary>
        private void ElensIt(string jobnum,decimal dbl,string shape,string zdata,Job j)
		{
            ShapeForCalibration = shape;
			// Every '?' is removed from the job number before it is shown, saved or sent.
			jobnum = jobnum.Replace("?","");
			double[] pt = elensCom.elensCom.ShapeToDouble(shape);

			SizeCalibration.TracerSizeCalibration tsc = SizeCalibration.LoadTracerSizeCalibration();
            int i;
            // Adds the calibration offset to every radius and rebuilds the shape text with two
            // decimals per line. For example, 25.00 with an offset of 0.5 becomes "25.50". The
            // text is then parsed again so that pt matches the rounded text.
            if (tsc.OffsetEachRadianBy != 0)
            {
                shape = "";
                for (i = 0; i < pt.Length; i++)
                {
                    pt[i] += tsc.OffsetEachRadianBy;
                    if (shape.Length > 0)
                        shape += "\r\n";
                    shape += pt[i].ToString("F2");
                }
                pt = elensCom.elensCom.ShapeToDouble(shape);
            }

			Configuration.MivaVanCfg cfg1 = Configuration.LoadTracerConfig();
			if(cfg1.TraceStyle == Configuration.MivaVanCfg.TraceStyles.Envoy_WTracer)
			{
				// Resamples to 512 points, then rotates by 128 positions, a quarter of them, for
				// the view. The rotation by 256 below is applied only to the points written to the
				// file.
				pt = elensCom.elensCom.ShapeConvert(pt,512);
				pt = elensCom.elensCom.ShapeRotate(128,pt,false);

				// A DBL of zero is shown, and written to the file, as 18.
				if(dbl==0)
					lensViewSimple1.dbl = 18;
				else
					lensViewSimple1.dbl = (double)dbl;
				lensViewSimple1.pt = pt;
				lensViewSimple1.jobnum = jobnum;
				lensViewSimple1.blocked = false;

				lensViewSimple1.Invalidate();
				lensViewSimple1.Update();


				if(dbl==0)
					dbl = 18;

				pt = elensCom.elensCom.ShapeRotate(256,pt,true);

				// The file in the current directory gets the DBL times 100 on its first line, then
				// one line per point times 100, rounded to whole numbers. For example, DBL 18
				// gives "1800" and a radius of 25.456 gives "2546".
				string path = Directory.GetCurrentDirectory() + "\\envoywch.tmp";
				File.Delete(path);
				StreamWriter sw = File.CreateText(path);
				sw.WriteLine(((double)dbl * 100).ToString("F0"));
				for(i=0;i<pt.Length;i++)
					sw.WriteLine((pt[i] * 100).ToString("F0"));

				sw.Close();

				Application.DoEvents();
				string ecPath = "";
				try
				{
					// The temp file path is written under section "main", key "tracefile", and the
					// editor command is read from the registry. A "/NEW" switch in that command
					// becomes "/TRACING".
					IniFile ini = new IniFile("elens.ini");
					ini.IniWriteValue("main","tracefile",path);
					ecPath = Common.LoadRegKey_LocalMachine(@"Software\ElbeTra\elens","Run","");
					if(ecPath.IndexOf("/NEW")!=-1)
					{
						ecPath = ecPath.Replace("/NEW","/TRACING");
					}
					Process p1 = new Process();
					// The command line is split at the first space: the program before it, the
					// rest (leading space included) as arguments. With no space, IndexOf returns
					// -1, Substring throws, and the catch tells that the editor was not started.
					p1.StartInfo.FileName = ecPath.Substring(0,ecPath.IndexOf(" "));
					p1.StartInfo.Arguments = ecPath.Substring(ecPath.IndexOf(" "));
					p1.Start();
				} 
				catch(Exception e)
				{
					MessageBox.Show("Can't start the tracing editor \"" + ecPath + "\":\r\n" + e.Message,"Can't start editor",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
			else if(cfg1.TraceStyle == Configuration.MivaVanCfg.TraceStyles.Direct)
			{
				// Rotates by a quarter of the point count; for example, 400 points are rotated by
				// 100.
				pt = elensCom.elensCom.ShapeRotate(pt.Length/4,pt,false);

                if (dbl==0)
					lensViewSimple1.dbl = 18;
				else
					lensViewSimple1.dbl = (double)dbl;
				lensViewSimple1.pt = pt;
				lensViewSimple1.jobnum = jobnum;
				lensViewSimple1.blocked = false;

				lensViewSimple1.Invalidate();
				lensViewSimple1.Update();
				

				// Without a DBL the user is asked for one, with 18.00 offered. Cancelling leaves
				// the shape on screen but saves nothing.
				if(dbl==0)
				{
					DBLPrompt dlg = new DBLPrompt();
					dlg.SetDBL("18.00");
					if(dlg.ShowDialog()==DialogResult.OK )
					{
						dbl = Decimal.Parse(dlg.GetDBL());
						lensViewSimple1.dbl = (double)dbl;
						lensViewSimple1.Invalidate();
						lensViewSimple1.Update();
					}
					else
						return;
				}
				// Because of the short-circuit, the tray prompt is shown only when the job number
				// is empty. Either way, the tray name is then read back from the prompt.
				// Cancelling with an empty number saves nothing.
				TrayPrompt tp = new TrayPrompt();
                tp.SetTray(jobnum);
				if(jobnum.Length > 0 || tp.ShowDialog()==DialogResult.OK)
				{
					jobnum = tp.GetTray();

                    lensViewSimple1.jobnum = jobnum;

					lensViewSimple1.Invalidate();
					lensViewSimple1.Update();

					// A failed statement ends the save with a message; the station is logged only
					// after the tracing was saved.
					try
					{
					// The database login is the TracerJobs connection string of MivaVan.exe.config.
					string szConnection = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["TracerJobs"].ConnectionString;
					// The stored shape text starts with a "DBL" line holding the two-decimal DBL,
					// followed by the offset-adjusted shape text. A, B and ED are read from the
					// view, which holds the rotated points. OrigShape is empty for a preview.
					SaveTracing(szConnection,jobnum,(decimal)lensViewSimple1.A, (decimal)lensViewSimple1.B, (decimal)lensViewSimple1.ED , dbl , "DBL " + dbl.ToString("F2") + "\r\n" + shape, j == null ? "" : j.OMA.OMAOriginalData, zdata);
					// The job id is looked up again through the tray join so the station log row
					// can use it, with user "1" and the configured station id.
					SqlObj so = new SqlObj(szConnection,
                                        "select top 1 j.JobID from jobs j "+
                                        "inner join tray t on t.recordnumber=j.jobid "+
                                        "and t.recordtype='J' and t.trayname=@TrayName",
                                        new SqlParameter[] { new SqlParameter("@TrayName", jobnum) },SqlObj.SqlObjMode.Scalar);
					if(so.myScalar!=null)
						RecordStation(szConnection,cfg1.DirectStationID,"1",so.myScalar.ToString(),jobnum);
					so.close();
					}
					catch(Exception e)
					{
						MessageBox.Show(e.Message,"Can't save shape",MessageBoxButtons.OK,MessageBoxIcon.Error);
					}
                }
                return;
			}
			else if(cfg1.TraceStyle == Configuration.MivaVanCfg.TraceStyles.Online)
			{
				// Same quarter rotation and display DBL rule as the Direct style.
				pt = elensCom.elensCom.ShapeRotate(pt.Length/4,pt,false);

				if(dbl==0)
					lensViewSimple1.dbl = 18;
				else
					lensViewSimple1.dbl = (double)dbl;
				lensViewSimple1.pt = pt;
				lensViewSimple1.jobnum = jobnum;
				lensViewSimple1.blocked = false;

				lensViewSimple1.Invalidate();
				lensViewSimple1.Update();

				if(dbl==0)
					dbl = 18;

				// If either stored credential is empty, the user is asked for both. Cancelling
				// aborts the upload. The values entered are saved, and the saved configuration
				// returned by SaveTracerConfig is used from then on.
				if(cfg1.OnlinePassword.Length == 0 ||
					cfg1.OnlineUserName.Length == 0)
				{
					UserNamePassword unp = new UserNamePassword(cfg1.OnlineUserName, cfg1.OnlinePassword);
					if(unp.ShowDialog()==DialogResult.Cancel)
					{
						MessageBox.Show("Aborting attempt to send shape.","Username/Password canceled",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return;
					}
					cfg1.OnlineUserName = unp.GetUserName();
					cfg1.OnlinePassword = unp.GetPassword();
					cfg1 = Configuration.SaveTracerConfig(cfg1);
				}

                // Each attempt uses a new service proxy whose URL is the site plus "/" plus the
                // site file. The loop ends on success, or when the user answers No to trying
                // again.
                while (true)
				{
					MivaVan.ElensOnline.miriRenWebService ws = new MivaVan.ElensOnline.miriRenWebService();
					ws.Url = cfg1.OnlineSite + "/" + cfg1.OnlineSiteFile;
					// Sends the view's exported shape, not the raw tracing. Each payload is
					// gzipped and Base64-encoded.
					// An unreachable site or a fault becomes the result, so the user is asked
					// whether to try again.
					string result;
					try
					{
					result = ws.SendTracingWithZDataAndOrigShapeCompressed("APP_ID_PLACEHOLDER", cfg1.OnlineUserName, cfg1.OnlinePassword, jobnum,
						EncodeCompressedOption(lensViewSimple1.ExportShape()),
						EncodeCompressedOption(zdata),
						EncodeCompressedOption(j == null ? "" : j.OMA.OMAOriginalData));
					}
					catch(Exception e)
					{
						result = e.Message;
					}
					// The reply is split at ':'. An empty first field counts as no response, and
					// "1" counts as success. Any other text, including an exception message, is
					// shown in full. For example, "1:x:42" gives 42 as the OnlineOrderID.
					string[] ss = result.Split(new char[]{':'});
					ws.Dispose();
					ws = null;

					if(ss[0].Length == 0)
					{
						if(MessageBox.Show("No response from web service.\r\nDo you wish to try again?\r\nAnswer \"No\" if unsure.","Can't transmit shape",MessageBoxButtons.YesNo,MessageBoxIcon.Question)!=DialogResult.Yes)
							break;
					}
					else if(ss[0] == "1")
					{
						// After success the browser window is created once and opened on the
						// NewJob page. If the login user name field exists, the stored credentials
						// are filled in and the login button is clicked. If it does not, the break
						// ends the method.
						if(wb == null)
						{
							wb = new IEDriver();
							wb.FormClosed += new FormClosedEventHandler(wb_FormClosed);
                            wb.Show();
						}
						wb.BringToFront();
						wb.Focus();
						if(ss.Length > 2)
							wb.Navigate(cfg1.OnlineSite + "/NewJob.aspx?JobClass=" + cfg1.OnlineDefaultJobClass + "&OnlineOrderID=" + ss[2] + "&CreateNew=1");
						else
							wb.Navigate(cfg1.OnlineSite + "/NewJob.aspx?JobClass=" + cfg1.OnlineDefaultJobClass + "&CreateNew=1");

						if(!wb.DoesElementExist("ctl00$ContentPlaceHolder1$Login1$UserName"))
							break;
						wb.SetInputStringValue("ctl00$ContentPlaceHolder1$Login1$UserName", cfg1.OnlineUserName);
						wb.SetInputStringValue("ctl00$ContentPlaceHolder1$Login1$Password", cfg1.OnlinePassword);
						wb.SetCheckboxValue("ctl00$ContentPlaceHolder1$Login1$RememberMe", true, false);
						wb.ClickButton("ctl00$ContentPlaceHolder1$Login1$LoginButton");
						return;
					}
					else
					{
						if(MessageBox.Show(result + "\r\nDo you wish to try again?\r\nAnswer \"No\" if unsure.",
							"Can't transmit shape",MessageBoxButtons.YesNo,MessageBoxIcon.Question)!=DialogResult.Yes)
							break;
					}
				}
			}
		}

        /// <summary>
        /// Clearing the field makes the next successful upload open a new window instead of using
        /// the closed one.
        /// </summary>
        private void wb_FormClosed(object sender, FormClosedEventArgs e)
		{
			wb = null;
		}

		/// <summary>
		/// Resizing repaints the shape at once, so it is drawn for the new size.
		/// </summary>
		private void Form1_Resize(object sender, EventArgs e)
		{
			lensViewSimple1.Invalidate();
			lensViewSimple1.Update();
		}

		/// <summary>
		/// Each configuration dialog is modal, and the view is repainted after it closes so it
		/// shows the saved settings.
		/// </summary>
		private void b_Config_Click(object sender, EventArgs e)
		{
			Configuration c = new Configuration();
			c.ShowDialog();
			lensViewSimple1.Invalidate();
			lensViewSimple1.Update();
        }
		private void b_SizeConfig_Click(object sender, EventArgs e)
		{
			// The calibration dialog gets the last shape from ElensIt, or an empty string if no
			// job has arrived yet.
			SizeCalibration c = new SizeCalibration(ShapeForCalibration);
			c.ShowDialog();
			lensViewSimple1.Invalidate();
			lensViewSimple1.Update();
		}
		private void b_DisplayConfig_Click(object sender, EventArgs e)
		{
			DisplayCalibration c = new DisplayCalibration();
			c.ShowDialog();
			lensViewSimple1.Invalidate();
			lensViewSimple1.Update();
		}

        private void b_About_Click(object sender, EventArgs e)
		{
			AboutForm a = new AboutForm();
			a.ShowDialog();
		}

		private void notifyIcon1_DoubleClick(object sender, EventArgs e)
		{
		}

		private void b_ShowHide_Click(object sender, EventArgs e)
		{
			ShowHideWindow();
		}

		/// <summary>
		/// Only Minimized counts as hidden. A Normal or Maximized window is minimized and leaves
		/// the taskbar, and a minimized one is restored and shown in the taskbar.
		/// </summary>
		private void ShowHideWindow()
		{
			SendKeys.SendWait("{ESC}");

			if(this.WindowState==FormWindowState.Minimized)
			{
				this.WindowState = FormWindowState.Normal;
				this.ShowInTaskbar=true;
				return;
			}
			this.WindowState=FormWindowState.Minimized;
			this.ShowInTaskbar=false;
		}

		/// <summary>
		/// The host is stopped before Close; the form's Dispose then hides the tray icon.
		/// </summary>
		private void b_Exit_Click(object sender, System.EventArgs e)
		{
			if(host != null)
			{
				host.HostStop();
				host = null;
			}
			Close();
		}

        //application icon mouse events
        //----------------------------------------------
		private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
		{
            // With port "ELENS", a left click opens the preview dialog. On OK its OMA export goes
            // to ElensIt with DBL 18, an empty job number, no ZData and no job. So Direct asks for
            // a tray, and Online sends empty original data. With any other port, a left click
            // toggles the window.
            if (e.Button == MouseButtons.Left)
            {
                //left single click = preview shape (only active is ELENS serial port)
                if (Configuration.LoadComConfig().Port == "ELENS")
                {
                    elens el = new elens();
                    if (el.ShowDialog() == DialogResult.OK)
                    {
                        ElensIt("", 18, el.l_Preview.ExportShapeOMA(), "", null);
                    }
                }
                else
                {
                    //left single click = activate tracer screen
                    ShowHideWindow();
                }
            }
        }
    }
}
