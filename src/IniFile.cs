using System;
using System.Collections.Generic;
using System.IO;

namespace MivaVan
{
	/// <summary>
	/// Writes keys of an INI file in managed code. The path is used as given (a relative one
	/// resolves against the current directory).
	/// </summary>
	public class IniFile
	{
		private string path;

		public IniFile(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Sets key=value in [section], adding the file, the section or the key when missing.
		/// Every other line stays as it was. Names are matched without regard to case.
		/// </summary>
		public void IniWriteValue(string section, string key, string value)
		{
			List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
			int start = -1;
			for(int i=0;i<lines.Count;i++)
			{
				string t = lines[i].Trim();
				if(t.StartsWith("[") && t.IndexOf(']')>0 && String.Compare(t.Substring(1,t.IndexOf(']')-1).Trim(),section,true)==0)
				{
					start = i;
					break;
				}
			}
			if(start==-1)
			{
				lines.Add("[" + section + "]");
				lines.Add(key + "=" + value);
			}
			else
			{
				// last holds the last non-blank line of the section; a new key goes after it.
				int last = start;
				int i;
				for(i=start+1;i<lines.Count && !lines[i].Trim().StartsWith("[");i++)
				{
					string t = lines[i].Trim();
					if(t.Length>0)
						last = i;
					int eq = t.IndexOf('=');
					if(eq>0 && String.Compare(t.Substring(0,eq).Trim(),key,true)==0)
						break;
				}
				if(i<lines.Count && !lines[i].Trim().StartsWith("["))
					lines[i] = key + "=" + value;
				else
					lines.Insert(last+1, key + "=" + value);
			}
			File.WriteAllLines(path, lines.ToArray());
		}
	}
}
