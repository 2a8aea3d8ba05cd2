using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;


namespace MivaVan
{
	/// <summary>
	/// Common の概要の説明です。
	/// </summary>
	internal sealed class Common
	{
		private Common()
		{
		}

		public static string TitleString = "";

		/// <summary>
		/// タイトル文字を作ります。
		/// </summary>
		public static string GetTitle()
		{
			// The title is built only on the first call, then reused while TitleString stays
			// non-empty.
			if (TitleString.Length==0)
			{ 
				//バージョンを取得
				Assembly myAssemb=System.Reflection.Assembly.GetExecutingAssembly();
				FileVersionInfo versionInfo=FileVersionInfo.GetVersionInfo(myAssemb.Location);

				// TitleBarの文章
				TitleString="Northwind Tracer v"+	versionInfo.FileVersion + " Copyright 1999-2008 Northwind, Inc.";
			}

			return TitleString;
		}


		//Length:波長

		//四分の一位相がすれて、  90° + DEGREE
		//COS(a) = SIN( PI() / 2 + a);

		public static double MySin(double a, int Length)
		{
			// A zero or negative wavelength returns 0 instead of dividing by zero.
			if (Length<=0)
				return 0.0;
			// The angle is a as a fraction of one wavelength: Length units make a full turn, so
			// a=25 with Length=100 gives sin(π/2)=1.
			return Math.Sin((2.0*Math.PI)*(a/Length));
		}
		public static double MyCos(double a, int Length)
		{
			if (Length<=0)
				return 0.0;
			return Math.Cos((2.0*Math.PI)*(a/Length));
		}

		
		//文字列の幅を数える
		public static int MeasureDisplayStringWidth(
										string text,
										Font font
										)
		{

			// Dummy Control
			using (Control control = new Control ())
			{

				// Diplayを測るには
				Graphics graphics = control.CreateGraphics();

				//------------------------------------------
				// Display上に出力される
				//------------------------------------------

				StringFormat format =new StringFormat();
				// The graphics, the format and the region are released even when measuring fails.
				try
				{
				// The text is laid out inside this 1000 by 1000 box.
				RectangleF rect = new RectangleF(0, 0, 1000, 1000);
				CharacterRange [] ranges = {
											   new CharacterRange(0, text.Length)
										   };

				Region[] regions= new Region[1];

				// One range covering the whole text yields exactly one region, read back at index
				// 0.
				format.SetMeasurableCharacterRanges(ranges);

				regions =graphics.MeasureCharacterRanges(text,
					font,rect, format);
            
				rect = regions[0].GetBounds(graphics);
				regions[0].Dispose();

				// The width is truncated toward zero, not rounded.
				return (int)rect.Width;
				}
				finally
				{
				format.Dispose();
				graphics.Dispose();
				}
			}
		}


		/// <summary>
		/// Opens the group under the machine-wide hive for writing, creating it if missing.
		/// </summary>
		public static RegistryKey VerifyGroup_LocalMachine(string group)
		{
			// グループ名の存在チェック
			RegistryKey groupkey = Registry.LocalMachine.OpenSubKey(group, true);

			// グループ名がなかった場合は、Create
			if (groupkey == null)
				groupkey = Registry.LocalMachine.CreateSubKey( group);

			return groupkey;
		}


		/// <summary>
		/// Default is returned when the value or its group is absent. The group is opened read-only,
		/// so a user who may not write the machine-wide hive can still read it.
		/// </summary>
		public static string LoadRegKey_LocalMachine(string GroupName, string KeyName, string Default)
		{
			// チェック
			using (RegistryKey Group = Registry.LocalMachine.OpenSubKey(GroupName))
			{
			// Preferencesを引っ張ってきます。
			return Group == null ? Default : (string)Group.GetValue(KeyName, Default);
			}
		}


		public static void SaveRegKey_LocalMachine(string GroupName, string KeyName, string Value)
		{
			// チェック
			using (RegistryKey Group =VerifyGroup_LocalMachine(GroupName))
			{
			// Preferencesを保存します。
			Group.SetValue(KeyName, Value);
			}
		}


	}
}
