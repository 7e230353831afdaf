using System.Collections.Generic;
using System.IO;

namespace OAuthClient
{
	/// <summary>A test of a name in a directory (the directory and file filters of a listing, PathSeparatorHolder.u).</summary>
	internal interface INameFilter
	{
		bool GX(PathSeparatorHolder directory, string name);
	}

	/// <summary>What the local file service does with a path: a child path, its time and length, delete, create folders, rename, a filtered listing.</summary>
	internal partial class PathSeparatorHolder
	{
		/// <summary>The path of a child of a folder.</summary>
		public PathSeparatorHolder(string parent, string child) : this(Path.Combine(parent, child))
		{
		}

		/// <summary>The last write time in milliseconds since 1970 (UTC), 0 when nothing stands at the path.</summary>
		public long t()
		{
			if (!this.r())
			{
				return 0L;
			}
			return new System.DateTimeOffset(File.GetLastWriteTimeUtc(this.path)).ToUnixTimeMilliseconds();
		}

		/// <summary>The path as given.</summary>
		public string k() { return this.path; }

		/// <summary>The length of the file, 0 when it is none.</summary>
		public long P() { return File.Exists(this.path) ? new FileInfo(this.path).Length : 0L; }

		/// <summary>Deletes the file or the empty folder: whether it is gone.</summary>
		public bool g()
		{
			try
			{
				if (File.Exists(this.path))
				{
					File.Delete(this.path);
					return true;
				}
				if (Directory.Exists(this.path))
				{
					Directory.Delete(this.path, false);
					return true;
				}
			}
			catch (IOException)
			{
			}
			catch (System.UnauthorizedAccessException)
			{
			}
			return false;
		}

		/// <summary>Creates the folder and its missing parents: true when it stands (made now or before), false when it could not be made.</summary>
		public bool VV()
		{
			try
			{
				Directory.CreateDirectory(this.path);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (System.UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>Moves the file or folder to the other path: whether it moved.</summary>
		public bool q(PathSeparatorHolder target)
		{
			try
			{
				if (File.Exists(this.path))
				{
					File.Move(this.path, target.path);
					return true;
				}
				if (Directory.Exists(this.path))
				{
					Directory.Move(this.path, target.path);
					return true;
				}
			}
			catch (IOException)
			{
			}
			catch (System.UnauthorizedAccessException)
			{
			}
			return false;
		}

		/// <summary>The names in the folder that the filter accepts, null when the path is no folder.</summary>
		public string[] u(INameFilter filter)
		{
			if (!Directory.Exists(this.path))
			{
				return null;
			}
			List<string> names = new List<string>();
			foreach (string entry in Directory.GetFileSystemEntries(this.path))
			{
				string name = Path.GetFileName(entry);
				if (filter == null || filter.GX(this, name))
				{
					names.Add(name);
				}
			}
			return names.ToArray();
		}
	}
}
