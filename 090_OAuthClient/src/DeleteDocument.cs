/*
 * Resolves a location from the siteurl, library and path inputs and makes the client's final
 * SetServerUrl call with the path part, after setting the server and library from the name and o
 * parts. On success it writes Success and an rss:guid made from the library and path, and pushes a
 * message item. A SOAP fault is reported and Exec continues to those outputs. A MIRORELException
 * is logged and rethrown. The context is kept for the certificate callback ProcessFileData.
 */
namespace OAuthClient
{
    internal partial class DeleteDocument : MelmeTro.MIRORELOperation, IBinarySink
    {
        /// <summary>
        /// Assigned at the start of Exec; ProcessFileData reads it during certificate checks.
        /// </summary>
        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            XmlAttributeInfo location;

            var current = ctx;
            context = ctx;
            var client = new SharePointClient(this);
            RequestDispatcher.j(ctx, client);
            // Only when StringUtil2.V() is true does Exec run StringUtil2.Eh on the context and
            // request the platform HTTP client.
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(current, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("library", ctx);
            // The inputs here are named siteurl and path, while the sibling document operations
            // read siteURL and remotefile.
            location = RequestDispatcher.o(ctx.GetInput("siteurl"), ctx.GetInput("library"), ctx.GetInput("path"));
            try
            {
                ((SharePointOnlineClient)client).SetServerUrl(location.name);
                client.ChangeLibrary(location.o);
                // The same SetServerUrl name is called twice in sequence: first through the
                // SharePointOnlineClient cast with the server name, then on the client with the
                // document path.
                client.SetServerUrl(location.kind);
            }
            catch (SoapException soapError)
            {
                // Nothing in this catch returns, so the Success and rss:guid outputs below are
                // still produced after a handled SOAP fault.
                RequestDispatcher.a(ctx, client, soapError);
                RequestDispatcher.o(ctx, soapError);
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                // A MIRORELException skips RequestDispatcher.k and every output.
                throw;
            }

            RequestDispatcher.k(ctx, client);
            ctx.SetOutput("Success", "true");
            // The raw library and path inputs are joined with "/", so library Docs and path
            // a/b.txt give Docs/a/b.txt.
            ctx.SetOutput("rss:guid", ctx.GetInput("library") + "/" + ctx.GetInput("path"));
            ctx.PushItem("Successfully deleted document (or folder) from the document library " + ctx.GetInput("library"), null);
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
		/// Replaces accept[0] with the CertificateValidator.ValidateContext result for the stored
		/// context. If validation throws, the exception is swallowed and the value passed in is
		/// kept.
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

        public DeleteDocument()
		{
		}
	}
}
