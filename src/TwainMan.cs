using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GdiPlusLib;
using System.Reflection;

namespace MivaVan
{
    /// <summary>
    /// Wraps a TWAIN session in a hidden window that receives the driver's messages. Scanned pages
    /// are delivered through ImageScanned.
    /// </summary>
    public class TwainMan : NativeWindow, IDisposable
    {
        private Twain tw;
        private BITMAPINFOHEADER bmi;
        private Rectangle bmprect;

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GlobalFree(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern bool GlobalUnlock(IntPtr handle);

        /*************************Events*****************/
        public event ImageScannedEventHandler ImageScanned;
        /*************************End Event**************/

        public bool ShowUI = false;
        public bool ModalUI = true;

        public TwainMan()
        {
            //create a message-only window to hook messages
            CreateParams mParam = new CreateParams();
            // -3 is HWND_MESSAGE, so this creates a message-only window. It receives the TWAIN
            // messages but is never shown.
            mParam.Parent = new IntPtr(-3);
            mParam.Caption = "";
            CreateHandle(mParam);

            tw = new Twain();

            // Init needs the window handle, so the handle must be created before this call.
            tw.Init(this.Handle);
        }

        public void Select()
        {
            tw.Select();
        }
        /// <summary>
        /// Nothing is returned here. Each page arrives later through ImageScanned, raised from
        /// WndProc.
        /// </summary>
        public void Scan(RectangleF r, int XResolution, int YResolution)
        {
         

            tw.Acquire(r, XResolution, YResolution);
        }

        protected IntPtr GetPixelInfo(IntPtr bmpptr)
        {
           
            //looking for array of colors
            // http://msdn.microsoft.com/library/en-us/gdi/bitmaps_9r54.asp

            bmi = new BITMAPINFOHEADER();
            Marshal.PtrToStructure(bmpptr, bmi);
            bmprect = System.Drawing.Rectangle.Empty;
            bmprect.X = bmprect.Y = 0;
            bmprect.Width = bmi.biWidth;
            bmprect.Height = bmi.biHeight;

            if (bmi.biSizeImage == 0)
            {
                // Each row is padded to a 32-bit boundary. At width 101 and 24 bpp, 2424 bits
                // round up to 2432, which gives 304 bytes per row instead of 303.
                bmi.biSizeImage = (((bmi.biWidth * bmi.biBitCount) + 31) & ~31) >> 3;
                bmi.biSizeImage *= bmi.biHeight;
            }
            int p = bmi.biClrUsed; //ClrUsed indicates the number of colors in our pallete probably
            // Only formats of 8 bpp or less carry a palette. When biClrUsed is 0 it holds the full
            // 2^bitcount entries.
            if ((p == 0) && (bmi.biBitCount <= 8))
            { //BitCount - 8 bit is the size of the colors in the pallete
                // bitcount < 8...ie 1bpp, 4bpp has max of 16 colors 
                //1bpp has max of 2, 4bpp has max of 16, 8bpp has max of 256
                p = 1 << bmi.biBitCount; //turning on whatever bit we need to turn on
            }
            // The pixel bits follow the header and a palette of 4-byte entries. For 8 bpp with
            // biClrUsed 0 there are 256 entries (1024 bytes); with a 40-byte header the pixels
            // start at bmpptr + 1064. The address is added in 64 bits, so a DIB above 2 GB is
            // found too.
            p = (p * 4) +bmi.biSize; //bmi.biSize is the size of our header
            return new IntPtr(bmpptr.ToInt64() + p);
        }
        /// <summary>
        /// This is raised synchronously inside WndProc, so handlers run on the thread that owns the
        /// window.
        /// </summary>
        protected virtual void onImageScanned(ImageScannedEventArgs e)
        {
            if (ImageScanned != null) //if we have something to fire it on
                ImageScanned(this, e);
        }
        protected override void WndProc(ref Message m)
        {
            if (tw != null)
            { //if that is not null - then the twain object is initialized
                // Every message goes to TWAIN first. Not means it was not a TWAIN message, and
                // base.WndProc runs for every message either way.
                TwainCommand cmd = tw.PassMessage(ref m);
                if (cmd != TwainCommand.Not)
                {//any kind of command given by the device itself
                    //try to commandify this
                    switch (cmd)
                    {
                        // A close request and a close confirmation both end the session by closing
                        // the source.
                        case TwainCommand.CloseRequest:
                            {
                                tw.CloseSrc();
                                break;
                            }
                        case TwainCommand.CloseOk:
                            {
                                tw.CloseSrc();
                                break;
                            }
                        case TwainCommand.DeviceEvent:
                            {
                                break;
                            }
                        case TwainCommand.TransferReady:
                            {
                                // All pages are collected before the source is closed. Each entry
                                // is a global memory handle holding one DIB, which is locked to
                                // get its header pointer, and unlocked and freed once its page
                                // has been handed on.
                                ArrayList pics = tw.TransferPictures();
                                tw.CloseSrc();
                                IntPtr hbitmap;
                                IntPtr bmpptr;
                                IntPtr pixptr;
                                IntPtr img;
                                Bitmap bitmap;
                                for (int i = 0; i < pics.Count; i++)
                                {
                                    
                                    hbitmap = (IntPtr)pics[i];
                                    bmpptr = GlobalLock(hbitmap);
                                    pixptr = GetPixelInfo(bmpptr);
                                    img = IntPtr.Zero;
                                    
                                    Gdip.GdipCreateBitmapFromGdiDib(bmpptr, pixptr, ref img);
                                    
                                    if (img != IntPtr.Zero)
                                    { //well, we got the picture
                                        // FromGDIplus is not public on Bitmap, so reflection is
                                        // used to wrap the native GDI+ image.
                                        bitmap = (Bitmap)typeof (Bitmap).InvokeMember("FromGDIplus",BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.InvokeMethod,
                                            null, null,
                                            new Object[] { img });
                                        
                                        //clone the image (get a bitmap .NET can understand)
                                       onImageScanned(new ImageScannedEventArgs(bitmap.Clone() as Bitmap));
                                        bitmap.Dispose();
                                    }
                                    GlobalUnlock(hbitmap);
                                    GlobalFree(hbitmap);
                                }
                                //we're finished scanning (one or more transfers)
                                break;
                            }
                    }
                }
            }
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            // Errors from closing the source are ignored so disposal always completes. Clearing tw
            // stops WndProc from forwarding messages, and the message window is destroyed.
            try
            {
               
                tw.CloseSrc();
            }
            catch{}
            tw = null;
            DestroyHandle();
        }

    }
}
