/*
 * Writes the "data" input to a file through the service in the request context, first turning it
 * into bytes according to the encoding input. The mode and force inputs build the open-mode string
 * passed to service.Hs. On success the path and a timestamp are written as outputs, with a summary
 * row.
 */
using System;
using System.IO;
using System.Text;

namespace DataAccess {
	internal class WriteFileAction : CacheHandlerBase {
		public string Describe() {
			return "<mirorel:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			IServiceLocator service = (FileSystemOpener)request.dQ("file.service");

			string path, fileName;
			try {
				path = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("file")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:write", FileOperationUtilities.GetErrorMessage(ex));
			}

			try {
				fileName = service.du(path);
			} catch (IOException ex) {
				throw new ProviderException("file:write", FileOperationUtilities.GetErrorMessage(ex));
			}
			string mode = request.dN("mode");
			if (mode == null) {
				mode = "";
			}

			// Only "truncate" sets the truncate argument and only "append" adds "+"; a missing
			// mode gives neither, so the file opens with "w" and truncate false.
			bool truncate = false;
			if (mode.Equals("truncate")) {
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = ValueParser.ParseBool(request.dN("force"));
			string data = request.dN("data");

			string encoding = StringUtil.II(request.dN("encoding"), "UTF-8").ToUpper();
			string openMode = "w";
			if (append) {
				openMode += "+";
			}
			// For example, append with force yields "w+f".
			if (force) {
				openMode += "f";
			}
			// The name from service.du must not be null, empty or ".".
			if (fileName == null || fileName.Equals("") || fileName.Equals(".")) {
				FileOperationUtilities.ThrowError("The file name specified \"" + fileName + "\" is not a valid file name.");
			}

			try {
				byte[] bytes;
				if (StringUtil.IL(encoding, "BASE64")) {
					bytes = StringUtil.Me(data);
				} else if (StringUtil.IL(encoding, "HEX")) {
					// A leading "0x" or "0X" is dropped before the hex text is read as US-ASCII.
					if (data.StartsWith("0x") || data.StartsWith("0X")) {
						bytes = StringUtil.MM(StringUtil.Yu(StringSlicer.TailOf(data, 2), "US-ASCII"));
					} else {
						bytes = StringUtil.MM(StringUtil.Yu(data, "US-ASCII"));
					}
				} else {
					// Any other name goes to Encoding.GetEncoding, which raises ArgumentException
					// for an unknown name; the IOException handler here does not catch it.
					bytes = Encoding.GetEncoding(encoding).GetBytes(data);
				}
				StreamWrapper stream = (StreamWrapper)service.Hs(path, openMode, truncate);
				stream.Write(bytes);
				stream.CloseStream();
			} catch (IOException ex) {
				FileOperationUtilities.ThrowWrappedError(ex, "Unable to write data to \"" + path + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
			}
			request.WA("file", path);
			request.WA("cdate", FileOperationUtilities.GetCurrentTimestamp());
			
			request.WP("File write.", "File \"" + path + "\" was created on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
		}
	}
}
