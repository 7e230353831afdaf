using System.IO;

namespace DataAccess
{
	/// <summary>
	/// A file path, Java style: Y() its name, h() its folder, Pw() the full path, w() whether it
	/// exists, M() delete; p(prefix, suffix) makes a new empty file in the temporary folder.
	/// </summary>
	internal partial class TempFile
	{
		private readonly string path;

		public TempFile(string path) { this.path = path; }

		public TempFile(string folder, string name) : this(Path.Combine(folder, name)) { }

		public static TempFile p(string prefix, string suffix)
		{
			string file = Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName().Replace(".", "") + "." + suffix);
			File.WriteAllBytes(file, new byte[0]);
			return new TempFile(file);
		}

		public string Y() { return Path.GetFileName(path); }
		public string h() { return Path.GetDirectoryName(Path.GetFullPath(path)); }
		public string Pw() { return Path.GetFullPath(path); }
		public bool w() { return File.Exists(path) || Directory.Exists(path); }
		public bool M() { if (!File.Exists(path)) return false; File.Delete(path); return true; }
		public bool Delete() { return M(); }
		public bool Exists() { return w(); }
		public string GetName() { return Y(); }
		public string GetFullPath() { return Pw(); }
		public static char GetSeparator() { return PE(); }
		/// <summary>A new empty file of a unique name in the folder (the temporary folder when none is given).</summary>
		public static TempFile CreateTemp(string folder)
		{
			string file = Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, Path.GetRandomFileName());
			File.WriteAllBytes(file, new byte[0]);
			return new TempFile(file);
		}
		/// <summary>The file's length in bytes (0 when it is missing).</summary>
		public long a() { return File.Exists(path) ? new FileInfo(path).Length : 0L; }
		/// <summary>The file's last write time in milliseconds since 1970 (UTC).</summary>
		public long E() { return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds(); }

		/// <summary>The full path (same as Pw).</summary>
		public string Pb() { return Pw(); }

		/// <summary>The folder separator of paths.</summary>
		public static char PE() { return Path.DirectorySeparatorChar; }

		// Makes the directory; false when it was there already (SftpSession and ResponseSink2 test the result, as mkdir).
		public bool Pj() { if (Directory.Exists(path) || File.Exists(path)) return false; Directory.CreateDirectory(path); return true; }

		/// <summary>Creates the file when it does not exist yet; false when it exists or cannot be created.</summary>
		public bool Ph()
		{
			try
			{
				using (new FileStream(path, FileMode.CreateNew, FileAccess.Write))
				{
				}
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
	}

	internal static partial class DictionaryUtil
	{
		/// <summary>Renames file a to b; false when it cannot.</summary>
		public static bool a(TempFile a, TempFile b)
		{
			try { File.Move(a.Pw(), b.Pw()); return true; }
			catch (IOException) { return false; }
			catch (System.UnauthorizedAccessException) { return false; }
		}

		/// <summary>Moves file a to b (the callers delete b first); an IOException when it cannot.</summary>
		public static void MoveFile(TempFile a, TempFile b) { File.Move(a.Pw(), b.Pw()); }

		/// <summary>Copies file a to b, replacing b.</summary>
		public static void CopyFile(TempFile a, TempFile b) { File.Copy(a.Pw(), b.Pw(), true); }
	}
}
