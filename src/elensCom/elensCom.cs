using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace elensCom
{
	/// <summary>
	/// Host side of the frame tracer link, and the shape text helpers.
	/// Protocol: a message is FS, records "LABEL=value" each ended by CR LF, then GS; the receiver
	/// answers each message with ACK, or NAK when it can't read it. On connecting the tracer sends
	/// REQ=INI and the host answers ANS=INI (plus TRCFMT=1 when bRestrictMaxTraceModeToAscii).
	/// A tracing: JOB= (optional), DBL= (mm), per traced side TRCFMT=1;N;E;R|L;F with R= records
	/// (1/100 mm, ';'-separated) and optionally ZFMT=1;N;E;R|L;F with Z= records.
	/// Shape text: radii in mm, one per line, two decimals, CRLF. There and in the R=/Z= records point i
	/// of N lies at 360*i/N degrees counter-clockwise from 12 o'clock, seen from the front (as
	/// elens.ScanBlock builds its points).
	/// </summary>
	public class elensCom
	{
		const byte FS = 0x1C, GS = 0x1D, ACK = 0x06, NAK = 0x15;
		const string CRLF = "\r\n";

		public delegate void OnHostEventGotHandler(object sender, OnHostEventArgs e);

		public class OnHostEventArgs : EventArgs
		{
			public Job j;
		}

		/// <summary>Raised on the reader thread for every tracing read.</summary>
		public event OnHostEventGotHandler OnHostGotJob;
		public bool bRestrictMaxTraceModeToAscii;

		private string licenseKey;
		private TcpClient client;
		private SerialPort serial;
		private Thread reader;
		private volatile bool running;

		public elensCom(string licenseKey)
		{
			this.licenseKey = licenseKey;
		}

		/// <summary>
		/// Opens cfg.Port ("host:port" of a networked tracer, else a serial port at 9600 8N1) and
		/// reads its messages on a background thread.
		/// </summary>
		public void HostStart(ComConfig cfg)
		{
			string port = cfg.Port;
			int colon = port.LastIndexOf(':'), tcpPort;
			Stream stream;
			try
			{
				if (colon > 0 && int.TryParse(port.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out tcpPort))
				{
					client = new TcpClient(port.Substring(0, colon), tcpPort);
					stream = client.GetStream();
				}
				else
				{
					serial = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
					serial.Open();
					// A serial read is not ended by Close, so the reader wakes up to look at running.
					serial.ReadTimeout = 500;
					stream = serial.BaseStream;
				}
			}
			catch (Exception e)
			{
				Close();
				throw new Exception("Can't open tracer port " + port + ": " + e.Message, e);
			}
			running = true;
			reader = new Thread(() => Read(stream));
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>Closes the connection; the reader thread ends and raises no more events.</summary>
		public void HostStop()
		{
			running = false;
			Close();
			// The reader may be inside a handler that waits for this thread (Form1 Invokes), so
			// the wait is bounded.
			if (reader != null && reader != Thread.CurrentThread)
				reader.Join(1000);
			reader = null;
		}

		private void Close()
		{
			if (client != null)
				client.Close();
			if (serial != null)
				serial.Close();
			client = null;
			serial = null;
		}

		private void Read(Stream stream)
		{
			List<byte> msg = null;
			try
			{
				while (running)
				{
					int b;
					try { b = stream.ReadByte(); }
					catch (TimeoutException) { continue; }
					if (b < 0)
						break;
					// Bytes outside a message (the tracer's ACK/NAK) need no action.
					if (b == FS)
						msg = new List<byte>();
					else if (b == GS && msg != null)
					{
						Answer(stream, Encoding.ASCII.GetString(msg.ToArray()));
						msg = null;
					}
					else if (msg != null)
						msg.Add((byte)b);
				}
			}
			catch (Exception e) when (!running || e is IOException)
			{
				// Closed by HostStop, or the connection was lost.
			}
		}

		private void Answer(Stream stream, string text)
		{
			Job j = null;
			bool ini = text == "REQ=INI" + CRLF;
			if (!ini)
			{
				try { j = ReadTracing(text); }
				catch (FormatException) { }
				catch (OverflowException) { }
			}
			stream.WriteByte(ini || j != null ? ACK : NAK);
			if (ini)
				Send(stream, bRestrictMaxTraceModeToAscii ? new string[] { "ANS=INI", "TRCFMT=1" } : new string[] { "ANS=INI" });
			else if (j != null && running && OnHostGotJob != null)
				OnHostGotJob(this, new OnHostEventArgs { j = j });
		}

		private static void Send(Stream stream, string[] records)
		{
			byte[] b = Encoding.ASCII.GetBytes((char)FS + string.Join(CRLF, records) + CRLF + (char)GS);
			stream.Write(b, 0, b.Length);
		}

		/// <summary>Reads a tracing message; throws FormatException when it can't.</summary>
		private static Job ReadTracing(string text)
		{
			if (!text.EndsWith(CRLF))
				throw new FormatException("record not ended by CR LF");
			string[] recs = text.Substring(0, text.Length - 2).Split(new string[] { CRLF }, StringSplitOptions.None);
			Job j = new Job();
			decimal dbl = 0;
			// Each TRCFMT/ZFMT header with the R=/Z= records that follow it.
			List<KeyValuePair<string, List<string>>> parts = new List<KeyValuePair<string, List<string>>>();
			bool traced = false;
			foreach (string rec in recs)
			{
				int eq = rec.IndexOf('=');
				string label = eq > 0 ? rec.Substring(0, eq) : "", value = rec.Substring(eq + 1);
				if (label == "JOB")
					j.JobNumber = value;
				else if (label == "DBL")
					dbl = decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
				else if (label == "TRCFMT" || label == "ZFMT")
				{
					parts.Add(new KeyValuePair<string, List<string>>(rec, new List<string>()));
					traced |= label == "TRCFMT";
				}
				else if (parts.Count > 0 && label == (parts[parts.Count - 1].Key[0] == 'T' ? "R" : "Z"))
					parts[parts.Count - 1].Value.Add(rec);
				else
					throw new FormatException("unexpected record " + rec);
			}
			if (!traced)
				throw new FormatException("no traced side");
			foreach (KeyValuePair<string, List<string>> part in parts)
			{
				string[] f = part.Key.Substring(part.Key.IndexOf('=') + 1).Split(';');
				if (f.Length != 5 || f[0] != "1" || (f[3] != "R" && f[3] != "L"))
					throw new FormatException("unsupported " + part.Key);
				double[] pt = ShapeToDouble(string.Join(CRLF, part.Value.ToArray()));
				if (pt.Length != int.Parse(f[1], NumberStyles.None, CultureInfo.InvariantCulture))
					throw new FormatException("point count differs from " + part.Key);
				TracerData t = (f[3] == "R" ? j.Right : j.Left).Tracer;
				if (part.Key[0] == 'T')
					t.Shape = ShapeToText(pt);
				else
					t.ZData = ShapeToText(pt);
			}
			j.Right.Tracer.DistanceBetweenLenses = dbl;
			j.Left.Tracer.DistanceBetweenLenses = dbl;
			j.OMA.OMAOriginalData = string.Join(CRLF, recs);
			return j;
		}

		/// <summary>
		/// Radii in mm from shape text: one number per line in mm, and R=/Z= records in 1/100 mm
		/// (every value of the record). Other lines (TRCFMT=..., DBL 18.00) and empty lines are skipped.
		/// </summary>
		public static double[] ShapeToDouble(string shape)
		{
			List<double> pt = new List<double>();
			foreach (string line in shape.Split('\n'))
			{
				string s = line.Trim();
				double d;
				if (s.StartsWith("R=") || s.StartsWith("Z="))
				{
					foreach (string v in s.Substring(2).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
						pt.Add(double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture) / 100);
				}
				else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					pt.Add(d);
			}
			return pt.ToArray();
		}

		/// <summary>Radii in mm as shape text: two decimals, one per line, CRLF between.</summary>
		private static string ShapeToText(double[] pt)
		{
			string[] s = new string[pt.Length];
			for (int i = 0; i < pt.Length; i++)
				s[i] = pt[i].ToString("F2", CultureInfo.InvariantCulture);
			return string.Join(CRLF, s);
		}

		/// <summary>Mirrors a left shape (or z data) left-right about 12 o'clock: out[i] = in[(N - i) mod N].</summary>
		public static string ShapeFlipSideLeft(string shape)
		{
			double[] pt = ShapeToDouble(shape);
			int n = pt.Length;
			double[] o = new double[n];
			for (int i = 0; i < n; i++)
				o[i] = pt[(n - i) % n];
			return ShapeToText(o);
		}

		/// <summary>Resamples a closed equiangular shape to n points by linear interpolation.</summary>
		public static double[] ShapeConvert(double[] pt, int n)
		{
			double[] o = new double[n];
			for (int j = 0; j < n; j++)
			{
				double p = (double)j * pt.Length / n;
				int i = (int)p;
				o[j] = pt[i] + (pt[(i + 1) % pt.Length] - pt[i]) * (p - i);
			}
			return o;
		}

		/// <summary>
		/// Moves every point k places: forward (point i to i+k) for back false, backward for true.
		/// </summary>
		public static double[] ShapeRotate(int k, double[] pt, bool back)
		{
			int n = pt.Length;
			double[] o = new double[n];
			for (int i = 0; i < n; i++)
				o[((i + (back ? -k : k)) % n + n) % n] = pt[i];
			return o;
		}
	}
}
