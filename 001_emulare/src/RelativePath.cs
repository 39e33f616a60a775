/*
 * Turns abspath into a path relative to basepath's folder, with backslashes throughout: in the
 * same folder just the file name, otherwise the shared start is dropped and one ..\ is added per
 * folder left in basepath.
 */
using System;
using System.IO;

namespace emulare
{
	public class RelativePath
	{
		public static string Create(string abspath, string basepath)
		{
			string result = "" ;
			if(Path.GetDirectoryName(abspath) == Path.GetDirectoryName(basepath))
				return Path.GetFileName(abspath);
			
			int Idx;
			int PathCount;
			if(abspath == null)
				abspath = "";
			string temp = "" ;
			for(int p = 0 ; p < abspath.Length ; p++)
			{
				if(abspath[p] == '/')
					temp += '\\';
				else
					temp += abspath[p];
			}
			abspath = temp ;
			basepath = basepath.Replace('/', '\\');
			if(abspath!="")
			{
				try
				{
					for(Idx = 0; Idx < basepath.Length && Idx < abspath.Length; Idx++)
					{
						if(basepath[Idx] != abspath[Idx])
							break;
					}
					// Steps back to just after a backslash so a shared partial name is not cut:
					// C:\a\b\x.dll against C:\a\c\board.xml gives ..\b\x.dll.
					while(Idx > 0 && abspath[Idx - 1] != '\\')
						Idx--;
					if(Idx != 0)
					{
						string ExtraPart = abspath.Substring(Idx);
						PathCount=0;
						for(; Idx < basepath.Length; Idx++)
							if(basepath[Idx] == '\\')
								PathCount++;
						for(Idx = 0 ; Idx < PathCount; Idx++)
							result += "..\\";
						result += ExtraPart;
					}
				}
				catch(Exception e)
				{
					Logger.Add(e.Message);
					throw;
				}
			}
			// With no shared folder or an empty abspath, abspath is returned unchanged.
			if(result == "")
				result = abspath;
			return result ;
		}
	}
}
