/*
 * Fetches the site's list collection, hidden lists included, and keeps only the lists whose title
 * matches a mask and whose base template matches the requested list type. Exec reads mask and
 * listtype into fields before the request, because SinkContext, which is called for each returned
 * list, filters with them.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns metadata for the lists of the site.
	/// </summary>
	internal class GetLists : MIRORELOperation, IContextReceiver {

		private ListManagementClient client;
		private String mask;
		private String listType;
		private String baseTemplate;
		public String Info() {
			return "";
		}
		public void Exec(MIRORELContext context) {
			mask = RequestDispatcher.V("mask", context, "*");
			listType = RequestDispatcher.V("listtype", context, "ALL");
			client = new ListManagementClient(this);
			RequestDispatcher.j(context, client);
            if (StringUtil2.V())
            {
                StringUtil2.Eh(context, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }
            // IncludeHidden is set on every run, so hidden lists reach SinkContext and are
            // filtered only by mask and type.
            client.GetPropertyValue("IncludeHidden=true");
			try {
				client.SetParentRequest(this);

				client.GetListCollection();
			} catch (SoapException wsex) {
                RequestDispatcher.a(context, client, wsex);
                RequestDispatcher.o(context, wsex);
			} catch (MIRORELException ex) {
				RequestDispatcher.a(context, client, ex);
				// Re-throw exception
				throw;
			}
			RequestDispatcher.k(context, client);
		} // End Execute()
		public void SinkContext(MIRORELContext context) {
			MIRORELItem item = context.GetOutputItem();

			// baseTemplate is recomputed for every item, so it always reflects the item currently
			// being filtered.
			baseTemplate = RequestDispatcher.M(item.GetAttr("ServerTemplate"));

			// Items whose title fails GlobMatcher.IsMatchIgnoreCase against the mask are dropped
			// without being pushed.
			if (GlobMatcher.IsMatchIgnoreCase(item.GetAttr("title"), mask)) {
				// ALL keeps every list. Any other listtype must equal the value that
				// RequestDispatcher.M derives from ServerTemplate, and String.Equals compares it
				// case-sensitively.
				if ("ALL".Equals(listType) || baseTemplate != null && baseTemplate.Equals(listType)) {
					item.SetAttr("BaseTemplate", RequestDispatcher.M(item.GetAttr("ServerTemplate")));
					item.SetAttr("url", item.GetAttr("DefaultViewUrl"));
					item.SetAttr("item_deleted", item.GetAttr("LastDeleted"));
					item.SetAttr("item_modified", item.GetAttr("Modified"));
					item.SetAttr("SendToUrl", item.GetAttr("SendToLocation"));
					item.SetAttr("rows@next", item.GetAttr("nextpage"));

					context.PushItem();
				}
			}
		} // End of SinkContext()
	} // End of class

} // End of namespace
