/*
 * Runs one client sequence against a single document location built from the siteURL, library and
 * remotefile inputs, passing along the optional localFile and the comment, then reports Success
 * with a message naming the library. Exec stores the context in a field before anything else,
 * because ProcessFileData needs it to hand certificate checks to CertificateValidator.
 * ProcessFileData is the only IBinarySink member with a body. Failures inside the client sequence
 * are caught and passed to RequestDispatcher.o.
 */
namespace OAuthClient
{
    internal partial class AddDocument : MelmeTro.MIRORELOperation, IBinarySink
    {
        /// <summary>
        /// Set at the start of each Exec and read by ProcessFileData; it is null until Exec has
        /// run.
        /// </summary>
        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            System.String comment;
            System.String localFile;
            System.String siteUrl;
            System.String library;
            System.String remoteFile;
            XmlAttributeInfo location;

            var current = ctx;
            context = ctx;
            var client = new SharePointClient(this);
            RequestDispatcher.j(ctx, client);
            // The context goes through StringUtil2.Eh, and the client gets the
            // UsePlatformHTTPClient=true setting, only when StringUtil2.V() is true.
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(current, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            // Only library goes through RequestDispatcher.Y; siteURL, remotefile and localFile are
            // read straight from GetInput.
            RequestDispatcher.Y("library", ctx);
            comment = RequestDispatcher.V("comment", ctx, "");
            localFile = ctx.GetInput("localFile");
            siteUrl = ctx.GetInput("siteURL");
            library = ctx.GetInput("library");
            remoteFile = ctx.GetInput("remotefile");
            // The name, o and kind parts of the combined location are used in that order by
            // SetServerUrl, ChangeLibrary and CompareIgnoreCase below.
            location = RequestDispatcher.o(siteUrl, library, remoteFile);
            try
            {
                // SetServerUrl2 receives localFile only when StringUtil2.Tk(localFile) is false;
                // otherwise that call is skipped and the sequence goes straight to the location.
                if (StringUtil2.Tk(localFile) == false)
                {
                    client.SetServerUrl2(localFile);
                }

                ((SharePointOnlineClient)client).SetServerUrl(location.name);
                client.ChangeLibrary(location.o);
                client.CompareIgnoreCase(location.kind, comment);
                // This is reached only if every client call above returned, so Success and the
                // message item are never written on the error path.
                ctx.SetOutput("Success", "true");
                ctx.PushItem("Successfully added the document to document library " + ctx.GetInput("library"), null);
            }
            catch (System.Exception error)
            {
                // Every exception type lands here, client errors included, and is passed with the
                // context to RequestDispatcher.o; no Success output is written on this path.
                RequestDispatcher.o(ctx, error);
            }
        }

        public System.String Info()
        {
            return "";
        }

		public void HandleUploadRequest(System.String value1, System.String value2, System.String value3, System.String value4, System.String value5, System.String value6, System.String value7, System.Boolean flag)
		{
		}

		public void HandleDownloadRequest(System.String value1, System.String value2, System.String value3, long size, System.String value4, System.String value5)
		{
		}

		public void HandleProgressUpdate(int code, System.String value1, System.String value2)
		{
		}

		/// <summary>
		/// Receives the certificate and the current decision in accept[0]. It overwrites that
		/// decision with the result of CertificateValidator.ValidateContext, using the context
		/// stored by Exec. If validation throws, the exception is swallowed and accept[0] keeps its
		/// incoming value.
		/// </summary>
		public void ProcessFileData(byte[] certificate, System.String subject, System.String issuer, System.String status, System.Boolean[] accept)
		{
            try
            {
                accept[0] = CertificateValidator.ValidateContext(context, certificate, accept[0]);
            }
            catch (System.Exception)
            {
            }
		}

        public AddDocument()
		{
		}
	}
}
