using System;
using System.IO;
using System.Text;
using System.Threading;

namespace OAuthClient
{
	/// <summary>
	/// The stores ProviderRegistry (src/Xor.cs) makes for a view's location, like their twin 089's StoreFactory
	/// (src/ODataProvider/StoreFactory.cs): none for an empty location, the process's named store for memory:// (PropertyStore),
	/// CloudStorageProvider's for an s3:// or gs:// one, an error for externalToken://, else the file at the location.
	/// </summary>
	internal sealed class ProviderFactory
	{
		// 089's StoreFactory.A
		public IDataValueProvider S(EvdeFen.Sql.IDataConnection connection, string name, string location)
		{
			if (StringUtil2.Tk(location))
			{
				return null;
			}
			if (location.StartsWith("memory://"))
			{
				return PropertyStore.GetOrCreate(location);
			}
			if (CloudStorageProvider.IsCloudPath(location))
			{
				return CloudStorageProvider.Create(connection, location);
			}
			if (location.StartsWith("externalToken://"))
			{
				throw ErrorFactory.Y("TokenStoreFactory", "externalToken:// indicates external token store, but none was configured", new object[0]);
			}
			return new FileValueStore(Path.GetFullPath(location));
		}
	}

	/// <summary>
	/// 089's FileSettingsStore: the whole text of a file, read and written as UTF-8; WriteNumber(name, timeout) takes the
	/// lock file beside it ("&lt;file&gt;.lock"), waiting while another holds it and taking over one older than the
	/// time-out; Commit lets it go.
	/// </summary>
	internal sealed class FileValueStore : IDataValueProvider
	{
		private readonly string path;

		public FileValueStore(string path) { this.path = path; }

		private string LockPath() { return path + ".lock"; }

		public bool KeyExists(string name) { return true; }

		public string ReadValue(string name)
		{
			return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
		}

		public void WriteValue(string name, string value)
		{
			FileLoader.x(ViewFileFormat.A, value, path, 2, false);
		}

		public void WriteNumber(string name, int timeout)
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			string lockPath = LockPath();
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
			while (true)
			{
				try
				{
					using (new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write)) { }
					return;
				}
				catch (IOException)
				{
					if (File.Exists(lockPath) && File.GetLastWriteTimeUtc(lockPath) < DateTime.UtcNow.AddMilliseconds(-timeout) || DateTime.UtcNow > deadline)
					{
						File.Delete(lockPath);
						deadline = DateTime.UtcNow.AddMilliseconds(timeout);
						continue;
					}
				}
				Thread.Sleep(50);
			}
		}

		public void Commit(string name) { File.Delete(LockPath()); }
	}

	internal static partial class FileLoader
	{
		// 089's ViewWriter.K: a text written to a file in UTF-8, replacing it (the mode and flag tell nothing more, as V's)
		public static void x(ViewFileFormat format, string text, string path, int mode, bool flag)
		{
			D(null, new UTF8Encoding(false).GetBytes(text ?? ""), path, mode);
		}
	}
}
