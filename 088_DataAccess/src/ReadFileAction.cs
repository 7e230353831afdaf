/*
 * Reads a whole file through the service in the request context and writes its text as the "data"
 * output, followed by a summary row naming the file returned by service.du. The encoding input,
 * UTF-8 by default, decides how the content from StringUtil.p becomes text: BASE64 and HEX select
 * their own helpers, and any other name goes to StringUtil.YC.
 */
using System;
using System.IO;

namespace DataAccess {
	internal class ReadFileAction : CacheHandlerBase {
		public string Describe() {
			return "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			IServiceLocator service = (FileSystemOpener)request.dQ("file.service");

			string path, fileName;
			try {
				path = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("file")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:read", FileOperationUtilities.GetErrorMessage(ex));
			}

			try {
				fileName = service.du(path);

				var content = StringUtil.p(request, path);
				var encoding = StringUtil.II(request.dN("encoding"), "utf-8");

				string data;
				if (StringUtil.IL(encoding, "BASE64")) {
					data = StringUtil.Mn(content);
				} else if (StringUtil.IL(encoding, "HEX")) {
					data = StringUtil.Ma(StringUtil.Yq(content, true));
				} else {
					data = StringUtil.YC(content, encoding);
				}

				request.WA("data", data);
			} catch (IOException ex) {
				// Only IOException is rewrapped with the "file:read" tag.
				throw new ProviderException("file:read", FileOperationUtilities.GetErrorMessage(ex));
			}
			request.WP("File read.", "File data for " + fileName);
		}
	}
}
