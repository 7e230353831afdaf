/*
 * Reads a file and writes one output row per line, numbered from 1, with the file name from
 * service.du in each row's message. The separator input, "\n" by default, decides whether lines
 * come from reader.ReadLine or from a scan by hand.
 */
using System;
using System.IO;

namespace DataAccess {
	internal class ReadLineAction : CacheHandlerBase {
		public string Describe() {
			return "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></mirorel:info>";
		}

		public void Execute(CacheContext request) {
			IStorageProvider service = (FileSystemOpener)request.dQ("file.service");

			string path, fileName;
			try {
				path = FileOperationUtilities.ConvertEncoding(request.dt(request.dN("file")), "utf-8");
			} catch (Exception ex) {
				throw new ProviderException("file:readLine", FileOperationUtilities.GetErrorMessage(ex));
			}

			StreamWrapper stream = null;
			try {
				var separator = StringUtil.II(request.dN("separator"), "\n");
				fileName = service.du(path);
				// Opened in "r" mode and closed in the finally block, where any close error is
				// ignored.
				stream = (StreamWrapper)service.HL(path, "r", false);
				int lineNumber = 1;
				var reader = AttributeKeys.J(stream, StringUtil.II(request.dN("encoding"), "UTF-8").ToUpper());
				// The three standard line endings go to reader.ReadLine; any other separator is
				// matched by hand below.
				if (StringUtil.Ip("\n", separator)
				    || StringUtil.Ip("\r", separator)
				    || StringUtil.Ip("\r\n", separator)) {
					string line = null;
					while ((line = reader.ReadLine()) != null) {
						PushLine(request, line, lineNumber, fileName);
						lineNumber++;
					}
				} else {
					var buffer = new TextBuffer();
					// Each pass reads up to 204,800 chars.
					var chunk = new char[200 * 1024];
					int read = 0;
					while ((read = reader.Read(chunk, 0, chunk.Length)) > 0) {
						buffer.AppendRange(chunk, 0, read);
						// Scanning restarts from 0 on each pass, so a separator split across two
						// reads is found once the carried remainder and the new chunk are joined.
						int position = 0;
						int start = 0;
						while ((position = buffer.IndexOfFrom(separator, position)) >= 0) {
							PushLine(request,
							  StringSlicer.SliceText(buffer, start, position),
							  lineNumber,
							  fileName);
							position += separator.Length;
							start = position;
							lineNumber++;
						}
						// Text after the last separator becomes the new buffer so that it joins
						// the next chunk.
						if (start > 0) {
							buffer = new TextBuffer(StringSlicer.SliceTextFrom(buffer, start));
						}
					}
					PushLine(request, buffer.ToString(), lineNumber, fileName);
				}
			} catch (IOException ex) {
				throw new ProviderException("file:read", FileOperationUtilities.GetErrorMessage(ex));
			} finally {
				try {
					if (stream != null)
						stream.CloseStream();
				} catch (Exception) {
				}
			}
		}

		private static void PushLine(CacheContext request, string data, int lineNumber, string fileName) {
			request.WA("data", data);
			request.WA("line", "" + lineNumber);

			request.WP("File read.", "File data for " + fileName);
		}
	}
}
