/*
 * Reads the role assignments of a list, or of one item in it, through the SharePoint REST API and
 * emits one row per assignment. Exec builds the URL from the listname and optional itemid inputs
 * and sends a GET. The ODataParser then calls Visit for each entry, and Visit writes outputs
 * through the context saved by Exec.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Gets the role assignments for the List or given Item of that List.
	/// </summary>
	internal class GetRoleAssignments : MIRORELOperation, IVisitor {
   
		private MIRORELContext context;

		public void Exec(MIRORELContext context) {
			this.context = context;

			ODataParser handler = new ODataParser(this, false);

			SharePointConnection baseHelper = new SharePointConnection(context, handler);
			
			baseHelper.Configure();

			String listname = context.GetInput("listname");
			String itemId = context.GetInput("itemid");

			// The list name is required even when an item id is given, because both URL forms
			// start from getbytitle.
			if (StringUtil2.Tk(listname)) {
				throw ResourceStrings.CreateException("SharePointException", "An list name must be specified.", new Object[] { });
			}

			String requestUrl;

			// With no item id, the list's own roleassignments collection is requested; with one,
			// it is the item's, as in items('7')/roleassignments.
			if (StringUtil2.Tk(itemId)) {
				requestUrl = StringUtil2.ut(baseHelper.GetApiUrl() + "/lists/getbytitle('{0}')/roleassignments", baseHelper.EncodeNames(new string[] { listname }));
			} else {
				requestUrl = StringUtil2.ut(baseHelper.GetApiUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments", baseHelper.EncodeNames(new string[] { listname, itemId }));
			}
			baseHelper.SendRequest(context, requestUrl, "GET", null);

			// A parser error is raised only after SendRequest has returned.
			if (handler.GetError() != null) {
				throw handler.GetError();
			}
		}

		public String Info() {
			return "";
		}
		
		public void Visit(ODataEntry entry) {
			for (int j = 0; j < entry.PropertyNames.D(); j++) {
				String propertyName = (String) entry.PropertyNames.q(j);
				Object propertyValue = entry.PropertyValues.q(j);
				if (StringUtil2.kC("principalid", propertyName)) {
					context.SetOutput("principalid", (String) propertyValue);
				} else if (StringUtil2.kC("member", propertyName)) {
					// member and roledefinitionbindings are cast to ODataEntry, and only their
					// DeferredUri is output, so the row carries links rather than expanded data. A
					// value that is not an ODataEntry makes the cast throw InvalidCastException.
					context.SetOutput("memberdeferred", ((ODataEntry) propertyValue).DeferredUri);
				} else if (StringUtil2.kC("roledefinitionbindings", propertyName)) {
					context.SetOutput("roledefinitionbindingsdeferred", ((ODataEntry) propertyValue).DeferredUri);
				}
			}
			context.PushItem();			
		} // End Visit()
	} // End of class GetRoleAssignments
} // End of namespace
