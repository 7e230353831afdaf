/*
 * Implements storage operations over FTP and FTPS with one FtpClient per instance. Listing and
 * download go through ConnectionSettings2 helpers. Uploads first ensure the target folder:
 * FindExistingParent uses Exists to probe for the deepest level already present, then
 * client.Authenticate is called for each missing level. Exists changes the client's directory and
 * file name while listing, and restores both in finally so the values in effect before the probe
 * are kept. Copy and Move are not supported and always throw.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed partial class FtpStorage : StorageBase, IStorage
	{
		private readonly FtpClient client;

		private readonly ConnectionContext context;

		private readonly HttpResponseHandler responseHandler;

		internal FtpStorage(ConnectionContext context, HttpResponseHandler responseHandler)
		{
			this.context = context;
			this.responseHandler = responseHandler;
			this.client = new FtpClient(context);
		}

		public void Download(StorageItem item)
		{
			ConnectionSettings2.UploadFile(this.client, this.responseHandler, item);
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			return this.ListEntries(item, false);
		}

		private FilteredNodeList ListEntries(StorageItem item, bool failIfMissing)
		{
			FilteredNodeList result = UriParser.BuildFileFilter(this.context);
			try
			{
				result = ConnectionSettings2.ListDirectory(this.client, this.context, this.responseHandler, item.l());
			}
			catch (Exception ex)
			{
				// A missing directory yields the empty list built above unless failIfMissing is
				// set; any other error, or any error when failIfMissing is true, is wrapped in
				// TimeParseException.
				if (!StringUtil2.wZ(ex).Contains("directory not found") | failIfMissing)
				{
					throw new TimeParseException(ex);
				}
			}
			return result;
		}

		public void Abort()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.j();
			}
			this.client.Abort();
		}

		public bool Delete(StorageItem item)
		{
			string path = this.GetRemotePath(item);
			bool fileDeleted = false;
			try
			{
				// Two client calls are tried on the same path, each in its own try; failures are
				// logged, and the result is true when either returned without throwing.
				this.client.Apply(path);
				fileDeleted = true;
			}
			catch (Exception ex)
			{
				UriParser.LogError(this.context.GetLogger(), ex);
			}
			bool folderDeleted = false;
			try
			{
				this.client.AttachFile(path);
				folderDeleted = true;
			}
			catch (Exception ex)
			{
				UriParser.LogError(this.context.GetLogger(), ex);
			}
			return fileDeleted | folderDeleted;
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
		}

		public void Move(StorageItem source, StorageItem target)
		{
			throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			try
			{
				string path = item.l();
				// The text before the last '/' of the path is ensured as a folder before the file
				// is sent.
				this.EnsureDirectory(StringHelper.S(path, 0, path.LastIndexOf("/")));
				this.client.SetFileName(this.GetRemotePath(item));
				this.client.SetUploadSink(content);
				this.client.Reset();
			}
			catch (Exception ex)
			{
				UriParser.LogError(this.context.GetLogger(), ex);
				// Failures are logged, then rethrown as TimeParseException.
				throw new TimeParseException(StringUtil2.wZ(ex));
			}
		}

		public void Close()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.GetCapturedHeaders();
			}
			this.client.Dispose();
		}

		public static ConnectionType[] GetSupportedTypes()
		{
			return new ConnectionType[]
			{
				ConnectionType.Ftp,
				ConnectionType.Ftps
			};
		}

		private string GetRemotePath(StorageItem item)
		{
			string path = item.l();
			if (!StringUtil2.Tk(path))
			{
				if (!path.StartsWith("/"))
				{
					path = "/" + path;
				}
			}
			return path;
		}

		private string ResolvePath(string path)
		{
			string result;
			// Relative paths are joined to client.GetAddress() with slashes added as needed:
			// address pub and path x/y give /pub/x/y, and an empty address gives /x/y.
			if (path.StartsWith("/"))
			{
				result = path;
			}
			else
			{
				string directory = this.client.GetAddress();
				directory = (StringUtil2.Tk(directory) ? "/" : directory);
				directory = (directory.StartsWith("/") ? "" : "/") + directory + (directory.EndsWith("/") ? "" : "/");
				result = directory + path;
			}
			return result;
		}

		private bool Exists(string path)
		{
			// Saved so the finally block can put the client back after the probe.
			string currentDirectory = this.client.GetAddress();
			string currentFile = this.client.GetHost();
			bool result = false;
			bool found;
			try
			{
				path = this.ResolvePath(path);
				int slash = path.LastIndexOf("/");
				StorageItem parent = new StorageItem(ConnectionType.Ftp, StringHelper.S(path, 0, slash));
				this.client.SetFileName("");
				// true makes a missing parent raise an error rather than look like an empty
				// folder.
				FilteredNodeList entries = this.ListEntries(parent, true);
				string name = StringHelper.S(path, slash + 1);
				// An empty name, as for a path ending in '/', counts as existing once the parent
				// listing succeeded.
				if (StringUtil2.Tk(name))
				{
					result = true;
				}
				else
				{
					using (ItemEnumerator<StorageItem> enumerator = entries.a())
					{
						while (enumerator.MoveNext())
						{
							if (StringUtil2.kC(enumerator.Current.V(), name))
							{
								result = true;
								break;
							}
						}
					}
				}
				return result;
			}
			catch (MIRORELException)
			{
				found = result;
			}
			finally
			{
				this.client.ChangeDirectory(StringUtil2.Tk(currentDirectory) ? "/" : currentDirectory);
				this.client.SetFileName(StringUtil2.Tk(currentFile) ? "" : currentFile);
			}
			return found;
		}

		private void EnsureDirectory(string path)
		{
			path = this.ResolvePath(path);
			string folder = (path.StartsWith("/") ? "" : "/") + path + (path.EndsWith("/") ? "" : "/");
			string existing = this.FindExistingParent(folder);
			// existing is replaced out of folder via JE; an empty result means every level already
			// exists.
			if (!StringUtil2.Tk(existing))
			{
				folder = StringUtil2.JE(folder, existing, "");
				if (StringUtil2.Tk(folder))
				{
					return;
				}
			}
			string[] segments = StringUtil2.EY(folder, true, "/");
			TextBuilder2 pathBuilder = new TextBuilder2(existing);
			foreach (string segment in segments)
			{
				string directory = pathBuilder.nwd("/").nwd(segment).ToString();
				// Each segment extends the path built from existing, so client.Authenticate is
				// called on parents before their children.
				this.client.Authenticate(directory);
			}
		}

		private string FindExistingParent(string path)
		{
			int length = path.Length;
			int slash;
			do
			{
				path = StringHelper.S(path, 0, length);
				// Walks back one level per pass, cutting path at its last '/', and tests an empty
				// path as the root '/'; "" is returned when no level exists. Each test lists a
				// parent folder, so a deep missing path costs one listing per level.
				if (this.Exists(StringUtil2.Tk(path) ? "/" : path))
				{
					string result = path;
					return result;
				}
				slash = path.LastIndexOf("/");
				length = slash;
			}
			while (slash != -1);
			string notFound = "";
			return notFound;
		}
	}
}
