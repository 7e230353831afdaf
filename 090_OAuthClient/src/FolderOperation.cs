/*
 * Removes an attachment from a list item, taking the item from a url input. Exec copies any
 * HttpCookies setting back into the client and splits the url into segments. It takes the list
 * name from the fourth-from-last segment when no list input is given, and the item id from the
 * second-from-last. RemoveAttachment then runs. Success and @affectedrows report 1 or 0 depending
 * on whether a SOAP fault occurred. Info defers to the overridable GetDescription.
 */
namespace OAuthClient
{
    internal class FolderOperation : MelmeTro.MIRORELOperation
    {
        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            var client = new ListItemsClient(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                // This client uses GetSetting where the other operations call GetPropertyValue for
                // the same option string.
                client.GetSetting("UsePlatformHTTPClient=true");
            }

            // The current HttpCookies value is read and, when StringUtil2.Tk is false for it,
            // written back as HttpCookies=value.
            System.String cookies = client.GetSetting("HttpCookies");
            if (StringUtil2.Tk(cookies) == false)
            {
                client.GetSetting("HttpCookies=" + cookies);
            }

            var url = ctx.GetInput("url");
            System.String listName = StringUtil2.kq(ctx.GetInput("list"), "");
            System.String itemId = "";
            if (StringUtil2.Tk(url) == false)
            {
                var segments = StringUtil2.EY(url, true, "/");
                // Fewer than four segments is rejected, because the list name is taken from the
                // fourth segment from the end.
                if (segments.Length < 4)
                {
                    throw ResourceStrings.CreateException("SharePointException", "Invalid URL: {0}", new System.Object[]
					{
						url
					});
                }

                // An explicit list input wins; the URL only supplies the list name when the input,
                // after kq, equals "".
                if (listName == "")
                {
                    listName = segments[segments.Length - 4];
                }

                // If StringUtil2.EY yields segments ending "Tasks", "Attachments", "12",
                // "file.txt", the list falls back to "Tasks" and the item id is "12".
                itemId = segments[segments.Length - 2];
            }
            else
            {
                throw ResourceStrings.CreateException("SharePointException", "URL is null or empty.", new System.Object[0]);
            }

            try
            {
                client.SetListName(listName);
                // The full url is passed along with the item id.
                client.RemoveAttachment(itemId, url);
                ctx.SetOutput("Success", "true");
                ctx.SetOutput("@affectedrows", "1");
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, client, soapError);
                RequestDispatcher.o(ctx, soapError);
                // Both outputs are rewritten to the failure values after the fault is reported;
                // the item is still pushed below.
                ctx.SetOutput("Success", "false");
                ctx.SetOutput("@affectedrows", "0");
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                throw;
            }

            RequestDispatcher.k(ctx, client);
            ctx.PushItem();
        }

        public System.String Info()
        {
            // Derived classes can change the text returned here by overriding GetDescription.
            return GetDescription();
        }

        protected internal virtual System.String GetDescription()
        {
            return "";
        }
	}
}
