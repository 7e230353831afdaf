using System;
using MelmeTro;

namespace OAuthClient {
	internal class DownloadFileOperation : EventAdapter, MIRORELOperation {
		public static string[] ErrorPaths = new string[]{"/json/message", "/json/context_info/errors/*/message"};
		public static string[] StatusPaths = new string[]{"/json/status"};
		private MIRORELContext context;
		private HttpRequestProcessor request;
		private BinaryValue fileStream;
		private MIRORELException pendingException;

		public void Exec(MIRORELContext context) {
			this.context = context;
			if (StringUtil2.Tk(context.GetInput("FileID"))) {
                throw new MIRORELException("", "FileId is required.");
            }
			IConnection connection = (IConnection) context.GetObject("connection");
			var DownloadTo = context.GetInput("DownloadTo");
			bool ToDownLoadFile = !StringUtil2.Tk(DownloadTo);
			if(ToDownLoadFile)
				connection.D(OperationKinds.DiskIoKeyword, "DownloadFile");
			MIRORELItem inputItem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), inputItem, false);
			StringUtil2.EB(inputItem, ErrorPaths, StatusPaths);

			HttpRequestSettings tp = new HttpRequestSettings(inputItem, ProviderUtilities.GetLogger(context));
			tp.SetAuthorization("Bearer " + inputItem.GetAttr("accesstoken"));
			tp.SetAccept("*/*");
			tp.SetHeader("Expect", "100-Continue");
			tp.SetHeader("Proxy-Connection", "Keep-Alive");
			// CloseStreamAfterTransfer=FALSE leaves the stream open after the transfer, so Exec
			// closes it itself below and can report a failure to close.
			tp.AddInternalConfig("CloseStreamAfterTransfer=FALSE");
			string AsUserId = context.GetInput("AsUserId");
			if(!StringUtil2.Tk(AsUserId))
				tp.SetHeader("As-User", AsUserId);

			string FileVersionID = context.GetInput("FileVersionID");
			// A FileVersionID of 7, for example, appends ?version=7 to the content URL.
			FileVersionID = StringUtil2.Tk(FileVersionID) ? "" : "?version=" + FileVersionID;
			var requestUrl = "https://api.box.com/2.0/files/" + context.GetInput("FileID") + "/content" + FileVersionID;
			tp.SetUrl(requestUrl);

			// p becomes this object only when the file name must come from the response header,
			// which is how the DataPair override below takes part in the request.
			EventAdapter p = new EventAdapter();
			fileStream = (BinaryValue) context.GetObject("stream:FileStream");
            if (fileStream == null & ToDownLoadFile)
			{
				string name = context.GetInput("Name");
				if (!StringUtil2.Tk(name))
				{
                    if (StringUtil2.kd(context.GetInput("UseSimpleName"), false))
                        name = RemoveInvalidChars(name);

                    var filePath = StringUtil2.V(DownloadTo, name);
					fileStream = (BinaryValue) FileLoader.F(context, filePath, 2);
				}
				else
					p = this;
			}
            // fileStream is still null here when the name comes from the header. DataPair then
            // opens the file and passes it to request.VA.
            tp.SetFallbackBody(fileStream);
            request = new HttpRequestProcessor(tp);
			byte[] bytes = p.D(request, "GET");
			// DataPair stores its exceptions instead of throwing them inside the transfer, so they
			// surface here, after D returns.
			if(this.pendingException != null)
				throw this.pendingException;
            if (fileStream != null)
			{
                try
				{
                   fileStream.nyK();
                }
				catch
				{
                    throw ErrorMessages.CreateException("", "Failed to close the stream for the FileStream object/File handle you have specified.", Array.Empty<object>());
                }
            }
			// Clears every output attribute so the pushed item holds only FileData, when present,
			// and Success.
			context.GetOutputItem().ClearAttrs("*");
			if(bytes != null && bytes.Length != 0)
				context.SetOutput("FileData", StringUtil2.EL(bytes));
			context.SetOutput("Success", "true");
			context.PushItem();
		}

		private static string ParseFileName(string header)
		{
			return StringUtil2.Tx(StringUtil2.JE(StringUtil2.LN(StringUtil2.LP(header, ';')[2], "''")[1], "\"", ""));
		}

		/// <summary>
		/// Keeps only the text after the last directory or volume separator, so ../x/report.pdf
		/// becomes report.pdf. A leaf of . or .. is rejected, and null is returned unchanged.
		/// </summary>
		private static string GetLeafName(string name)
		{
			if (name == null)
				return null;
			int index = name.LastIndexOfAny(new char[]{ System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.VolumeSeparatorChar });
			string leaf = name.Substring(index + 1);
			if (leaf == "." || leaf == "..")
				throw new MIRORELException("", "The file name received from the server is not valid.");
			return leaf;
		}

		private static string RemoveInvalidChars(string name)
		{
			string[] array = new string[8]
			{
				"/", "\\", ":", "*", "?", "<", ">", "|"
			};
			for (int i = 0; i < array.Length; i = checked(i + 1))
			{
				string text = array[i];
				name = StringUtil2.JE(name, text, "");
			}
			return name;
		}

		/// <summary>
		/// Only the Content-Disposition header acts here. It builds the file name from the header
		/// value and UseSimpleName, opens the file under DownloadTo, and hands it to the request. A
		/// MIRORELException is stored rather than thrown, and Exec rethrows it once the transfer
		/// returns.
		/// </summary>
		public override void DataPair(string headerName, string headerValue)
		{
			base.DataPair(headerName, headerValue);
			if (StringUtil2.kC(headerName, "content-disposition"))
			{
				try
				{
					string DownloadTo = context.GetInput("DownloadTo");
					var newName = GetLeafName(ParseFileName(headerValue));
					if(StringUtil2.kd(context.GetInput("UseSimpleName"), false))
						newName = RemoveInvalidChars(newName);
					var filePath = StringUtil2.V(DownloadTo, newName);
					fileStream = (BinaryValue)FileLoader.F(context, filePath, 2);
					request.VA(fileStream);
				}
				catch (MIRORELException ex)
				{
					this.pendingException = ex;
				}
			}
		}

		public string Info()
		{
			return null;
		}
	}
}
