// Stand-in for the TWAIN source manager and a scanner: the "scanner" is the image file named by the
// environment variable MIVAVAN_SCAN_IMAGE, handed over as the scanned area at the requested resolution.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public enum TwainCommand
{
	Not = -1,
	Null = 0,
	TransferReady = 1,
	CloseRequest = 2,
	CloseOk = 3,
	DeviceEvent = 4
}

public class Twain
{
	// Posted to the window given to Init when a scan is ready to be transferred.
	private const int WM_TRANSFERREADY = 0x8000 + 0x54;
	private IntPtr hwnd;
	private bool pending;
	private int xres, yres;

	[DllImport("user32.dll")]
	private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

	private static string ImageFile
	{
		get { return Environment.GetEnvironmentVariable("MIVAVAN_SCAN_IMAGE") ?? ""; }
	}

	public void Init(IntPtr hwndp)
	{
		hwnd = hwndp;
	}

	public void Select()
	{
		if(ImageFile.Length == 0)
			MessageBox.Show("Scanner stand-in: no source. Set MIVAVAN_SCAN_IMAGE to an image file.", "Select source");
		else
			MessageBox.Show("Scanner stand-in: scans the image file " + ImageFile + (File.Exists(ImageFile) ? "" : " (not found)"), "Select source");
	}

	/// <summary>
	/// Starts a scan: false when there is no image file, else a message is posted to the window
	/// and PassMessage turns it into TransferReady. The area (inches) is the image itself.
	/// </summary>
	public bool Acquire(RectangleF area, int xresp, int yresp)
	{
		if(!File.Exists(ImageFile))
			return false;
		xres = xresp;
		yres = yresp;
		pending = true;
		PostMessage(hwnd, WM_TRANSFERREADY, IntPtr.Zero, IntPtr.Zero);
		return true;
	}

	public TwainCommand PassMessage(ref Message m)
	{
		if(pending && m.HWnd == hwnd && m.Msg == WM_TRANSFERREADY)
			return TwainCommand.TransferReady;
		return TwainCommand.Not;
	}

	/// <summary>
	/// One handle (Marshal.AllocHGlobal) holding a packed DIB of the image: BITMAPINFOHEADER,
	/// then 24 bpp bottom-up BGR rows padded to 4 bytes.
	/// </summary>
	public ArrayList TransferPictures()
	{
		ArrayList pics = new ArrayList();
		using(Bitmap src = new Bitmap(ImageFile))
		{
			int w = src.Width, h = src.Height, row = ((w * 24 + 31) & ~31) >> 3;
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(40); bw.Write(w); bw.Write(h); bw.Write((short)1); bw.Write((short)24);
			bw.Write(0); bw.Write(row * h);
			bw.Write((int)Math.Round(xres / 0.0254)); bw.Write((int)Math.Round(yres / 0.0254));
			bw.Write(0); bw.Write(0);
			BitmapData bd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			byte[] line = new byte[row];
			for(int y = h - 1; y >= 0; y--)
			{
				Marshal.Copy(bd.Scan0 + y * bd.Stride, line, 0, w * 3);
				bw.Write(line);
			}
			src.UnlockBits(bd);
			byte[] dib = ms.ToArray();
			IntPtr mem = Marshal.AllocHGlobal(dib.Length);
			Marshal.Copy(dib, 0, mem, dib.Length);
			pics.Add(mem);
		}
		return pics;
	}

	public void CloseSrc()
	{
		pending = false;
	}
}
