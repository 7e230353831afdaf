/*
 * Fetches a remote file with a ListItemsClient and delivers it in one of three ways. It writes to
 * a local file when localfile is given, to a ByteSink when the context holds a stream:filestream
 * object, and otherwise into the filedata output. Response parsing is turned off before the
 * request. Errors are logged and reported through RequestDispatcher. Exec throws at once when
 * StringUtil2.V() is true.
 */
namespace OAuthClient
{
    internal class DownloadDocument : MelmeTro.MIRORELOperation, ClientContext
    {
        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            System.String localFile;
            System.String remoteFile;
            System.Boolean useStream;

            context = ctx;
            var client = new ListItemsClient(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                // This operation refuses to run when StringUtil2.V() is true, instead of switching
                // to the platform HTTP client.
                throw ResourceStrings.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.", new System.Object[0]);
            }

            RequestDispatcher.Y("remotefile", ctx);
            // localfile is read through StringUtil2.kq with a fallback argument, unlike
            // remotefile, which is read directly after the Y check.
            localFile = StringUtil2.kq(ctx.GetInput("localfile"), "");
            remoteFile = ctx.GetInput("remotefile");
            // The stream mode is chosen only by whether the stream:filestream object is present,
            // not by any input.
            useStream = ctx.GetObject("stream:filestream") != null;
            // When a local file is named, the context's connection object records a DiskIoKeyword
            // event tagged DownloadAttachment before the request is made.
            if (StringUtil2.Tk(localFile) == false)
            {
                ((IConnection)ctx.GetObject("connection")).D(OperationKinds.DiskIoKeyword, "DownloadAttachment");
            }

            try
            {
                client.SetLocalFileName(localFile);
                if (useStream)
                {
                    // The ByteSink is attached only in stream mode.
                    client.SetResponseState((ByteSink)ctx.GetObject("stream:filestream"));
                }

                // Response parsing is disabled before Execute, and the raw result is used for
                // filedata below.
                client.SetParseResponse(false);
                if (StringUtil2.Ef(remoteFile, "", true) || StringUtil2.Ef(remoteFile, "", true))
                {
                    if (StringUtil2.En(remoteFile, " ", false))
                    {
                        remoteFile = StringUtil2.JE(remoteFile, " ", "%20");
                    }
                }

                client.Execute(remoteFile);
                RequestDispatcher.k(ctx, client);
                // filedata is produced only when there is no stream and StringUtil2.Tk(localFile)
                // is true, from the client's result text passed through StringUtil2.Ef.
                if (!useStream && StringUtil2.Tk(localFile))
                {
                    ctx.SetOutput("filedata", StringUtil2.Ef(((SoapRequest)client).GetResultText()));
                }

                ctx.SetOutput("Success", "true");
                ctx.PushItem("Successfully download the document", null);
            }
            catch (System.Exception error)
            {
                RequestDispatcher.a(ctx, client, error);
                RequestDispatcher.o(ctx, error);
            }
        }

        public System.String Info()
        {
            return "";
        }

		public void SetFilePath(System.String path)
		{
		}

		public void HandleStatus(int code, System.String message)
		{
		}

		public void HandleDownloadEvent(int code, System.String value1, System.String value2, System.String value3)
		{
		}
	}
}
