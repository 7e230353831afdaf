/*
 * Copies a document to a target location built from optional new library and name inputs, falling
 * back to the source values for whichever is not given. When StringUtil2.kC equates the source and
 * target server names, one client CopyDocument call does the work. Otherwise the document goes
 * through a temporary file with DownloadDocument and then PutDocument. After copying, the document
 * info of the target is read and replaces the output item's attributes. Unlike the sibling
 * operations, Exec throws at once when StringUtil2.V() is true.
 */
namespace OAuthClient
{
    internal class CopyDocument : MelmeTro.MIRORELOperation
    {
        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            System.String siteUrl;
            System.String library;
            System.String documentName;
            System.String newLibrary;
            System.String newDocumentName;
            System.String targetLibrary;
            System.String targetName;
            System.String[] targetParts;
            System.String[] sourceParts;
            XmlAttributeInfo source;
            XmlAttributeInfo target;
            XmlAttributeInfo copied;
            System.String targetPath;
            System.String tempFile;
            VariableDictionary<System.String, System.String> properties;
            AttributeEnumerator keys;
            System.String key;

            var client = new SharePointClient(this);
            RequestDispatcher.j(ctx, client);
            // Instead of switching to the platform HTTP client, this operation refuses to run and
            // throws a SharePointException-coded error.
            if (StringUtil2.V() != false)
            {
                throw ResourceStrings.CreateException("SharePointException", "This operation is not supported in the GAE platform.", new System.Object[0]);
            }

            try
            {
                siteUrl = ctx.GetInput("SiteUrl");
                // siteUrl is kept when StringUtil2.EA(siteUrl, "/", true) is true; otherwise "/"
                // is appended before the URL is used in any location.
                siteUrl = StringUtil2.EA(siteUrl, "/", true) ? siteUrl : siteUrl + "/";
                library = ctx.GetInput("DocumentLibrary");
                documentName = CopyDocument.StripPrefix(ctx.GetInput("DocumentName"));
                newLibrary = ctx.GetInput("NewDocumentLibrary");
                newDocumentName = CopyDocument.StripPrefix(ctx.GetInput("NewDocumentName"));
                // The copy is rejected when StringUtil2.Tk is true for both NewDocumentName and
                // NewDocumentLibrary; at least one of them must give false.
                if (StringUtil2.Tk(newDocumentName) != false && StringUtil2.Tk(newLibrary) != false)
                {
                    throw ResourceStrings.CreateException("", "Either NewDocumentName or NewDocumentLibrary must be specified. Both parameters can't be empty at the same time.", new System.Object[0]);
                }

                // A new name in which StringUtil2.En finds "http" also requires
                // NewDocumentLibrary.
                if (StringUtil2.En(newDocumentName, "http", true) != false && StringUtil2.Tk(newLibrary) != false)
                {
                    throw ResourceStrings.CreateException("", "The NewDocumentLibrary parameter must be specified when copying the file to a different site.", new System.Object[0]);
                }

                // Each target part falls back to its source part. For example, giving only
                // NewDocumentLibrary keeps the original document name, and giving only
                // NewDocumentName keeps the original library.
                targetLibrary = StringUtil2.Tk(newLibrary) ? library : newLibrary;
                targetName = StringUtil2.Tk(newDocumentName) ? documentName : newDocumentName;
                source = RequestDispatcher.o(siteUrl, library, documentName);
                target = RequestDispatcher.o(siteUrl, targetLibrary, targetName);
                targetPath = target.kind;
                targetParts = StringUtil2.LN(targetPath, "/");
                // When StringUtil2.Tk is true for the last "/" segment of target.kind, that
                // segment is replaced by the last segment of source.kind, and the rejoined path is
                // written back into target.kind.
                if (StringUtil2.Tk(targetParts[targetParts.Length - 1]) != false)
                {
                    sourceParts = StringUtil2.LN(source.kind, "/");
                    targetParts[targetParts.Length - 1] = sourceParts[sourceParts.Length - 1];
                    targetPath = StringUtil2.Lx("/", targetParts);
                    target.kind = targetPath;
                }

                ((SharePointOnlineClient)client).SetServerUrl(source.name);
                client.ChangeLibrary(source.o);
                // The client starts on the source server and library in both branches; only the
                // cross-server branch switches it to the target afterwards.
                if (StringUtil2.kC(source.name, target.name) == false)
                {
                    // A fresh Guid goes into every temporary file name, so two copies running at
                    // once do not share a temp file.
                    tempFile = StringUtil2.V(StringUtil2.c(), "EvdeFen.Temp-" + System.Guid.NewGuid() + ".bak");
                    try
                    {
                        try
                        {
                            // The order is required. The temp path is set before DownloadDocument,
                            // and the server URL and library are switched to the target before
                            // PutDocument, so the upload goes to the target rather than the
                            // source.
                            client.SetServerUrl2(tempFile);
                            client.DownloadDocument(source.kind);
                            ((SharePointOnlineClient)client).SetServerUrl(target.name);
                            client.ChangeLibrary(target.o);
                            client.PutDocument(target.kind);
                        }
                        catch (System.Exception copyError)
                        {
                            RequestDispatcher.a(ctx, client, copyError);
                            // The copy error is logged through RequestDispatcher.a and wrapped in
                            // TimeParseException, which the outer catch then reports.
                            throw new TimeParseException(copyError);
                        }
                    }
                    finally
                    {
                        // The finally block passes the temp file to StringUtil2.ch whether the
                        // copy succeeded or threw.
                        StringUtil2.ch(tempFile);
                    }
                }
                else
                {
                    // Same-server path: the source path, the target library part and the target
                    // path are passed together in one call.
                    client.CopyDocument(source.kind, target.o, target.kind);
                }

                RequestDispatcher.k(ctx, client);
                try
                {
                    // The copied location is rebuilt from the target's name, o and kind, and its
                    // parts drive the info lookup.
                    copied = RequestDispatcher.o(target.name, target.o, target.kind);
                    client.SetLibrary(copied.o);
                    client.ClearPaths();
                    properties = client.GetDocumentInfo(copied.kind);
                    // The key index and all attributes are cleared first, so the pushed item
                    // carries only the document properties plus Success.
                    ctx.GetOutputItem().GetKeyIndex().Clear();
                    ctx.GetOutputItem().ClearAttrs("*");
                    keys = properties.W();
                    while (keys.nwb() != false)
                    {
                        key = (System.String)keys.nwm();
                        ctx.SetOutput(key, properties.N(key));
                    }
                }
                catch (System.Exception infoError)
                {
                    RequestDispatcher.a(ctx, client, infoError);
                }

                RequestDispatcher.k(ctx, client);
                ctx.SetOutput("Success", "true");
                ctx.PushItem();
            }
            catch (System.Exception error)
            {
                // Reports validation errors, copy errors and the wrapped TimeParseException alike;
                // Success is not written on this path.
                RequestDispatcher.a(ctx, client, error);
                RequestDispatcher.o(ctx, error);
            }
        }

        private static System.String StripPrefix(System.String name)
        {
            if (StringUtil2.Tk(name) == false)
            {
                name = StringUtil2.Ef(name, "", true) ? StringHelper.S(name, 1) : name;
            }

            return name;
        }

        public System.String Info()
        {
            return "";
        }
	}
}
