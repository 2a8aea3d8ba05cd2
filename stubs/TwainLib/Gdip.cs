// Part of the TWAIN stand-in (see Twain.cs): the real GDI+ import that turns a DIB into a GDI+ bitmap.
using System;
using System.Runtime.InteropServices;

namespace GdiPlusLib
{
	public class Gdip
	{
		[DllImport("gdiplus.dll", ExactSpelling = true)]
		public static extern int GdipCreateBitmapFromGdiDib(IntPtr bminfo, IntPtr pixdat, ref IntPtr image);
	}
}
