/*
 * Moves a file or directory through the storage service in the request context. Execute resolves
 * the source and destination, rejects equal paths, records the source kind in IsFile, and prepares
 * the destination directory, creating it only when force is true. The fields carry the source,
 * force flag, context and service from Execute into MoveFile and MoveDirectory, so those helpers
 * rely on Execute having set them first. A file moves with one WriteRecord call; a directory is
 * moved entry by entry, recursively, and then removed.
 */
using System;
using System.IO;

namespace DataAccess {
	internal class MoveAction : CacheHandlerBase {

		internal string SourcePath;
		/// <summary>
		/// False until the source is found to be a file; any other existing kind takes the
		/// directory path.
		/// </summary>
		internal bool IsFile;
		internal bool Force;
		internal CacheContext Context;
		internal IStorageProvider FileService;

		public string Describe() {
			return "<mirorel:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			Context = request;
			IsFile = false;
			Force = ValueParser.ParseBool(request.dN("force"));

			string source, destination;
			IStorageProvider service;
			try {
				source = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("source")), "utf-8");
				destination = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("destination")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:move", FileOperationUtilities.GetErrorMessage(ex));
			}

			if (source.Equals(destination)) {
				FileOperationUtilities.ThrowError("The source path must be different from the destination.");
			}
			service = (FileSystemOpener)request.dQ("file.service");
			FileService = service;
			SourcePath = source;
			try {
				if (service.RecordExists(SourcePath, "")) {
					if (service.ReadValue(SourcePath, "").Equals("file")) {
						IsFile = true;
					}
				} else {
					FileOperationUtilities.ThrowError("The source \"" + SourcePath + "\" specified in file move does not exist.");
				}
			} catch (IOException ex) {
				throw new ProviderException("file:move", FileOperationUtilities.GetErrorMessage(ex));
			}
			if (IsFile) {
				string destinationDir = destination;
				// For a file, the directory to prepare is the destination up to its last
				// separator. If the separator is "/", "out/a/b.txt" gives "out/a", and a
				// destination with no separator is used whole.
				var separatorIndex = destinationDir.LastIndexOf(ContentInspector.GetSeparator());
				if (separatorIndex != -1) {
					destinationDir = StringSlicer.Range(destinationDir, 0, separatorIndex);
				}

				try {
					if (!service.RecordExists(destinationDir, "")) {
						if (Force) {
							service.UpdateRecord(destinationDir, "f");
						} else {
							FileOperationUtilities.ThrowError("The destination directory \"" + destinationDir + "\" does not exist.");
						}
					}
					MoveFile(SourcePath, destination);
				} catch (IOException ex) {
					FileOperationUtilities.ThrowWrappedError(ex, "Unable to move file \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
				}
			} else {
				try {
					// An existing file as destination is refused, since a directory's contents
					// cannot be moved into one file.
					if (service.ReadValue(destination, "").Equals("file") && service.RecordExists(destination, "")) {
						FileOperationUtilities.ThrowError("The source specfied can be one or more files which cannot be moved to a single file.");
					}

					if (!service.RecordExists(destination, "")) {
						if (Force) {
							service.UpdateRecord(destination, "f");
						} else {
							FileOperationUtilities.ThrowError("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					MoveDirectory(SourcePath, destination);
				} catch (Exception ex) {
					FileOperationUtilities.ThrowWrappedError(ex, "Unable to move directory \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
				}
			}
		}

		private void MoveFile(string source, string destination) {
			FileService.WriteRecord(source, destination, Force ? "f" : "");
			Context.WA("source", source);
			Context.WA("destination", destination);
			Context.WP(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
		}

		private void MoveDirectory(string source, string destination) {
			// The destination is created with the "f" flag on each call, including nested ones,
			// before its entries are moved.
			FileService.UpdateRecord(destination, "f");

			var entries = FileService.FetchRecords(source, "*", "all");

			foreach (var entry in entries) {
				// Each entry keeps its name o under the new parent.
				var target = destination + ContentInspector.GetSeparator() + entry.o;

				if (entry.m.Equals("dir")) {
					// A subdirectory's own output row is written only after its contents have
					// moved; the top-level source directory gets no row of its own.
					MoveDirectory(entry.t, target);
					Context.WA("source", entry.t);
					Context.WA("destination", target);
					Context.WP(entry.t, "Directory \"" + entry.t + "\" was moved to \"" + target + "\" on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
				} else if (entry.m.Equals("file")) {
					MoveFile(entry.t, target);
				}
			}
			// The source is removed only after every entry has been handled.
			FileService.RemoveRecord(source, "");
		}
	}
}
