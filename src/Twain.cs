using System;
using System.Collections;
using MivaVan;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Data;
using GdiPlusLib;

public class ImageScannedEventArgs : EventArgs
{
	private Bitmap image;
	public Bitmap Image
	{
		get
		{
			return image;
		}
	}

	public ImageScannedEventArgs(Bitmap Image)
	{
		image = Image;
	}
}


/// <summary>
/// Sequential layout lets Marshal.PtrToStructure fill the fields in header order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=2)]
class BITMAPINFOHEADER
{
	public int biSize;
	public int biWidth;
	public int biHeight;
	public short biPlanes;
	public short biBitCount;
	public int biCompression;
	public int biSizeImage;
	public int biXPelsPerMeter;
	public int biYPelsPerMeter;
	public int biClrUsed;
	public int biClrImportant;
	
}

public class TwainMan : NativeWindow, IDisposable
{
	public event ImageScannedEventHandler ImageScanned
	{
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
		{
			h += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
		{
			h -= value;
		}
	}


	// Call this function to select a device
	public void Select() 
	{
		tw.Select();
	}

	// Call this function to start acquiring
	public bool Scan(RectangleF r, int XResolution, int YResolution) 
	{
	       return tw.Acquire(r, XResolution, YResolution);
	}

	// Event for the .NET client
	private ImageScannedEventHandler h;
	// Instance of this original Twain lib
	private Twain tw;
	
	private BITMAPINFOHEADER bmi;
	private Rectangle bmprect;

	
	// Reads the DIB header and returns a pointer to the pixel data
	protected IntPtr GetPixelInfo(IntPtr bmpptr)
	{
		bmi = new BITMAPINFOHEADER();
		Marshal.PtrToStructure(bmpptr, bmi);
		bmprect= Rectangle.Empty;
		bmprect.X = 0;
		bmprect.Y = 0;
		bmprect.Width = bmi.biWidth;
		bmprect.Height = bmi.biHeight;
		if (bmi.biSizeImage == 0)
		{
			// Rows are padded to 4 bytes: width 101 at 24 bits gives 2424 bits, rounded up to
			// 2432, so 304 bytes per row.
			bmi.biSizeImage = (((((bmi.biWidth * bmi.biBitCount) + 31) & ~31) >> 3) * bmi.biHeight);
		}
		int p = bmi.biClrUsed;
		// Zero colors used with 8 bits or fewer means a full palette; 8 bits gives 256 entries of
		// 4 bytes each.
		if( p==0 & bmi.biBitCount <= 8 ) 
			p = 1 << bmi.biBitCount;
		// Pixel data follows the header and palette, for example 40 + 1024 = 1064 bytes past the
		// start. The address is added in 64 bits, so a DIB above 2 GB is found too.
		p = p * 4 + bmi.biSize;
		return new IntPtr(bmpptr.ToInt64() + p);
	}
	
	protected virtual void onImageScanned(ImageScannedEventArgs e) 
	{
		// Without subscribers the scanned images are dropped.
		if (h != null)
		{
			h(this,e);
		}
	}
	
	// This function listens to all Windows messages
	// Preprocessing is necessary to comply with the TWAIN docs.
	protected override void WndProc(ref Message m)
	{
		if (tw != null)
		{
			TwainCommand  cmd = tw.PassMessage(ref m);
			if (cmd != TwainCommand.Not)
			{
				ArrayList pics;
				int i;
				IntPtr bmpstart, bmpmem, df;
            
				switch (cmd)
				{
					case TwainCommand.CloseRequest:	
					    tw.CloseSrc();
						break;
						
					case TwainCommand.CloseOk:			
					    tw.CloseSrc();
						break;
						
					case TwainCommand.DeviceEvent:	
					    break;
						
					// The images are taken before the source closes, so the loop works only on the
					// returned handles.
					case TwainCommand.TransferReady:
					    // Process the transfer
					    pics = tw.TransferPictures();
						
						// Close the data source connection
						tw.CloseSrc();
						
						for (i = 0; i < pics.Count; i++)
						{
							bmpstart = (IntPtr) pics[i];
							// Lock the handle to get a temporary pointer
							bmpmem = GlobalLock(bmpstart);
							
							// locate the pixel data behind the DIB header
							df = GetPixelInfo(bmpmem);
							IntPtr GdiBmp = IntPtr.Zero;
							
							// generate a .NET Image from it                 
							Gdip.GdipCreateBitmapFromGdiDib(bmpmem, df, ref GdiBmp);
							// copy the image
							if(GdiBmp != System.IntPtr.Zero)
							{
								Bitmap bit;
								// The private static Bitmap.FromGDIplus wraps the native GDI+
								// bitmap, and handlers receive a clone of it.
								bit = (Bitmap) typeof(Bitmap).InvokeMember("FromGDIplus", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod, null, null, new Object[] {GdiBmp});
								onImageScanned(new ImageScannedEventArgs((Bitmap)bit.Clone()));
								bit.Dispose();
							}
							// The DIB is ours to release once its page is handed on.
							GlobalUnlock(bmpstart);
							GlobalFree(bmpstart);
						}
						break;
				}
			}
		}
		// Every message, TWAIN ones included, still goes to the default handler.
		base.WndProc (ref m);
	}
	
	[DllImport("kernel32.dll", EntryPoint = "GlobalLock", ExactSpelling = true)]
	internal static extern IntPtr GlobalLock(IntPtr handle);
	[DllImport("kernel32.dll", EntryPoint = "GlobalFree", ExactSpelling = true)]
	internal static extern IntPtr GlobalFree(IntPtr handle);
	[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", ExactSpelling = true)]
	internal static extern bool GlobalUnlock(IntPtr handle);
	
	
	#region IDisposable Members
	
	public void Dispose()
	{
	    // Close connection to the data source
		try
		{
			tw.CloseSrc();
		}
		   //there seems to be a common problem for some while exiting the app
		    //normally only for developers
		catch
		{
		}
		// With tw null, WndProc skips TWAIN handling, and Select and Scan must no longer be
		// called. The message window is destroyed.
		tw = null;
		DestroyHandle();
	}
	
	#endregion
	
	#region constructor
	public TwainMan()
	{
		CreateParams p = new CreateParams();
		// HWND_MESSAGE: message-only window
		p.Parent = new IntPtr(-3);
		p.Caption = "";
		// The handle must exist before tw.Init receives it.
		this.CreateHandle(p);
		// Create the actual Twain object
		tw = new Twain();

		// Initialize the Twain stuff with our Window handle
		tw.Init(Handle);
	}
	#endregion
	
	
	public bool ShowUI = false;
	public bool ModalUI = true;
}
