/*
 * Expands a leading %APPDATA% or %PROGRAMFILES% token in a path into the matching system folder
 * and leaves any other input unchanged. Resolve builds the shared mapping list once, under a lock,
 * on first use. It then normalizes the input, compares an upper-cased copy against each prefix,
 * and builds the result from the original-case text after the prefix.
 */
using System;

namespace DataAccess
{
	internal class PathResolver
	{
		private static Object syncRoot = new Object();
		private static ItemList2<PathMapping> mappings;
		
		public static string GetAppDataPath()
		{
			string osName = StringUtil.GetPlatformName();

			string appDir = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData);

			// The fallback applies only when the platform reports no folder and the platform name
			// is exactly "Windows".
			if (StringUtil.IsNullOrEmpty(appDir) && osName.Equals("Windows"))
			{
				appDir = "./app_data/";
			}

			return appDir;	
		}
		
		// For Macro
		public static string Resolve(string url)
		{
			// URL is empty
			if (StringUtil.IsNullOrEmpty(url))
			{
				return url;
			}
			
			// lazy init
			lock (PathResolver.syncRoot)
			{
				// The check runs inside the lock so that two first callers cannot both fill the
				// list.
				if (PathResolver.mappings == null)
				{
					PathResolver.mappings = new ItemList2<PathMapping>();
					// %APPDATA%
					PathResolver.mappings.Add(new PathMapping("%APPDATA%", PathResolver.GetAppDataPath()));
					// %ProgramFiles%
					PathResolver.mappings.Add(new PathMapping("%PROGRAMFILES%", PathResolver.GetProgramFilesPath()));
				}
			}
			
			url = StringUtil.Normalize(url);
			
			// Prefixes are stored in upper case, so matching ignores case, while the text after
			// the prefix still comes from url in its original case.
			string tempUrl = url.ToUpper();
			using (ItemEnumerator<PathMapping> it = PathResolver.mappings.GetItemEnumerator()) {
				while (it.MoveNext())
				{
					PathMapping d = it.Current;
					if (tempUrl.StartsWith(d.Prefix))
					{
						string trail = url.Substring(d.Prefix.Length);
						if (trail.Length > 0)
						{
							// The prefix must be followed by the end of the string or a separator,
							// so "%APPDATA%X" is returned as given.
							if (trail[0] != '/' && trail[0] != '\\')
							{
								return url;
							}
							trail = trail.Substring(1);
						}
						
						string overrideDir = d.Folder;
						// With no folder known, only the relative tail is returned;
						// "%APPDATA%/a.txt" gives "a.txt".
						if (StringUtil.IsNullOrEmpty(overrideDir))
						{
							return trail;
						}
						
						// For example, folder "C:\Data\" and tail "a.txt" give "C:\Data" +
						// separator + "a.txt".
						return PathResolver.TrimTrailingSeparator(overrideDir) + ContentInspector.GetPathSeparator() + trail;
					}
				}
			}
			
			return url;
		}

		private static string GetProgramFilesPath()
		{
			return Environment.GetFolderPath(
				Environment.SpecialFolder.ProgramFiles);
		}

		/// <summary>
		/// Only one trailing separator is removed.
		/// </summary>
		private static string TrimTrailingSeparator(string path)
		{
			if (path.EndsWith("/") || path.EndsWith("\\"))
			{
				path = path.Substring(0, path.Length - 1);
			}
			
			return path;
		}
	}

	internal sealed class PathMapping
	{
		public readonly string Prefix;
		public readonly string Folder;
		
		public PathMapping(string a, string b)
		{
			this.Prefix = a;
			this.Folder = b;
		}

	}
}
