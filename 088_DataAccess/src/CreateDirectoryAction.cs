/*
 * Creates a directory through the storage service registered under "file.service" in the request
 * context. The path input is resolved by request.dt and converted with ConvertEncoding. A true
 * force input adds the "f" flag passed to UpdateRecord. On success the path and a timestamp are
 * written as outputs, followed by a summary row from WP.
 */
using System;
using System.IO;

namespace DataAccess {
	internal class CreateDirectoryAction : CacheHandlerBase {
		public string Describe() {
			return "<mirorel:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			IStorageProvider service = (FileSystemOpener)request.dQ("file.service");

			string path, flags;
			try {
				path = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("path")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:MakeDir", FileOperationUtilities.GetErrorMessage(ex));
			}
			flags = "";
			// The flags stay empty unless force parses as true, which gives "f".
			if (ValueParser.ParseBool(request.dN("force"))) { flags += "f"; }
			if (path == null || path.Equals("")) {
				FileOperationUtilities.ThrowError("Directory could not be created because invalid path was specified.");
			}

			try {
				service.UpdateRecord(path, flags);
			} catch (IOException ex) {
				var message = FileOperationUtilities.GetErrorMessage(ex);
				FileOperationUtilities.ThrowError("Unable to create directory to \"" + path + "\". Error: " + message + ".");
			}
			request.WA("path", path);
			// The cdate output and the message below each call GetCurrentTimestamp, so the two
			// times are taken separately.
			request.WA("cdate", FileOperationUtilities.GetCurrentTimestamp());

			request.WP("Directory creation.", "Directory \"" + path + "\" was created on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
		}
	}
}
