/*
 * Lists directory entries through the storage service held in the request context and writes one
 * output row per entry. Execute reads the inputs into instance fields, splits a wildcard path into
 * a parent directory and a mask, and checks that the directory exists and is a "dir". ListEntries
 * then fetches files and directories that match the mask and, when recursing, walks the
 * subdirectories. EmitEntries turns each StoredRecord into named outputs on the saved context, so
 * Execute must set the fields before the helpers run.
 */
using System;
using System.IO;

namespace DataAccess {
	internal partial class ListDirectoryAction : CacheHandlerBase, IPageHandler {
		private CacheContext context;
		private bool recurse;

		public string Describe() {
			return "<mirorel:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			// Stored first because EmitEntries writes every row to this field.
			context = request;
			IStorageProvider service = (FileSystemOpener)request.dQ("file.service");
			string path, fileOrDir;
			try {
				path = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("path")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:listDir", FileOperationUtilities.GetErrorMessage(ex));
			}
			fileOrDir = request.dN("fileordir");
			if (fileOrDir == null) {
				fileOrDir = "";
			}
			// "files" turns off directories and "dirs" turns off files; any other value, including
			// none, keeps both.
			if (fileOrDir.Equals("files")) {
				includeDirs = false;
			} else if (fileOrDir.Equals("dirs")) {
				includeFiles = false;
			}
			// A missing mask input leaves mask null, which the wildcard check below treats like
			// "*".
			mask = request.dN("mask");
			recurse = ValueParser.ParseBool(request.dN("recurse"));
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1) {
				if (mask == null || mask.Equals("*")) {
					var rawPath = request.dN("path");
					if (rawPath.EndsWith(ContentInspector.GetSeparator()))
						rawPath = StringSlicer.Range(rawPath, 0, rawPath.Length - 1);
					var separatorIndex = rawPath.LastIndexOf(ContentInspector.GetSeparator());
					if (separatorIndex != -1) {
						path = request.dt(StringSlicer.Range(rawPath, 0, separatorIndex));
						mask = StringSlicer.TailOf(rawPath, separatorIndex + 1);
					} else {
						FileOperationUtilities.ThrowError("Can't find parent path and mask");
					}
				} else {
					FileOperationUtilities.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}
			try {
				// The path must exist and ReadValue must report "dir".
				if (service.RecordExists(path, "")) {
					var kind = service.ReadValue(path, "");
					if (!kind.Equals("dir")) {
						FileOperationUtilities.ThrowError("The source path \"" + path + "\" specified is not a valid directory.");
					}
				} else {
					FileOperationUtilities.ThrowError("The source path \"" + path + "\" specified does not exist.");
				}
				ListEntries(path, service);
			} catch (IOException ex) {
				FileOperationUtilities.ThrowWrappedError(ex, "Unable to list directory \"" + path + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
			}
		}

		public void Complete(ConnectionProperties2 row) {
		}

		/// <summary>
		/// Files come before directories at each level. Subdirectories are fetched again with "*",
		/// so recursion reaches subdirectories even when the mask excludes them, and each full path
		/// t becomes the next directory.
		/// </summary>
		private void ListEntries(string directory, IStorageProvider service) {
			if (includeFiles) {
				var files = service.FetchRecords(directory, mask, "file");
				EmitEntries(files);
			}
			if (includeDirs) {
				var dirs = service.FetchRecords(directory, mask, "dir");
				EmitEntries(dirs);
			}
			if (recurse) {
				var subDirs = service.FetchRecords(directory, "*", "dir");
				if (subDirs != null) {
					for (int i = 0; i < subDirs.Length; i++) {
						var subDir = subDirs[i];
						ListEntries(subDir.t, service);
					}
				}
			}
		}

		private void EmitEntries(StoredRecord[] entries) {
			if (entries == null) { return; }
			for (int i = 0; i < entries.Length; i++) {
				context.WA("name", entries[i].o);
				context.WA("fullname", entries[i].t);
				var extension = "";
				// Only the last dot counts and it is kept, so "report.tar.gz" gives ".gz" and a
				// name with no dot gives "".
				int dotIndex = entries[i].o.LastIndexOf('.');
				if (dotIndex >= 0) {
					extension = StringSlicer.TailOf(entries[i].o, dotIndex);
				}
				context.WA("extension", extension);
				context.WA("ctime", entries[i].f);
				context.WA("atime", entries[i].L);
				context.WA("mtime", entries[i].J);
				context.WA("attributes", entries[i].b);
				// Only file entries report their c value as size; all others report "0".
				context.WA("size", entries[i].m.Equals("file") ? "" + entries[i].c : "0");
				context.WA("isdir", entries[i].m.Equals("dir") ? "true" : "false");
				context.WA("rss:guid", entries[i].t + "-" + entries[i].e);
				context.WP(entries[i].t, entries[i].o + (entries[i].m.Equals("dir") ? " (directory)" : " (file)"));
			}
		}

		private bool includeFiles = true;

		private bool includeDirs = true;

		private string mask = "*";
	}
}
