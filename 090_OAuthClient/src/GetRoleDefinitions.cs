/*
 * Lists the role definitions bound to one principal's role assignment on a list or list item,
 * emitting one row per definition. Exec either sends a ready URL given in
 * RoleDefinitionBindingsDeferred or builds one from listname, optional itemid and principalId.
 * Visit is called by the ODataParser for each entry and flattens the nested BasePermissions into
 * two outputs.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns the role definitions bound to the role assignment of a specified security principal.
	/// </summary>
	internal class GetRoleDefinitions : MIRORELOperation, IVisitor {
   
		private MIRORELContext context;

		public void Exec(MIRORELContext context) {
			this.context = context;

			ODataParser handler = new ODataParser(this, false);

			SharePointConnection baseHelper = new SharePointConnection(context, handler);
			
			baseHelper.Configure();

			String requestUrl = context.GetInput("RoleDefinitionBindingsDeferred");

			// listname and principalId are checked and a URL is built only when no deferred URL is
			// supplied. A supplied URL is sent as it is, and those checks are skipped.
			if (StringUtil2.Tk(requestUrl)) {
				String listname = context.GetInput("listname");
				String itemId = context.GetInput("itemid");
				String principalId = context.GetInput("principalId");

				if (StringUtil2.Tk(listname)) {
					throw ResourceStrings.CreateException("SharePointException", "An list name must be specified.", new Object[] { });
				}
				
				if(StringUtil2.Tk(principalId)) {
					throw ResourceStrings.CreateException("SharePointException", "An RoleAssignment principal id must be specified.", new Object[] { });
				}
				
				// principalId goes into getbyprincipalid(...) without quotes, while the list and
				// item values are quoted, as in
				// items('7')/roleassignments/getbyprincipalid(12)/RoleDefinitionBindings.
				if (StringUtil2.Tk(itemId)) {
					requestUrl = StringUtil2.ut(baseHelper.GetApiUrl() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings", baseHelper.EncodeNames(new string[] { listname, principalId }));
				} else {
					requestUrl = StringUtil2.ut(baseHelper.GetApiUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings", baseHelper.EncodeNames(new string[] { listname, itemId, principalId }));
				}
			}
			baseHelper.SendRequest(context, requestUrl, "GET", null);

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
				if (StringUtil2.kC("BasePermissions", propertyName)) {
					// BasePermissions holds a nested entry. Only its High and Low parts are kept,
					// as PermissionHigh and PermissionLow; any other name inside it is ignored,
					// and a value of another type makes the cast throw.
					ODataEntry permissions = (ODataEntry) propertyValue;
					for (int k = 0; k < permissions.PropertyNames.D(); k++) {
						String permissionName = (String) permissions.PropertyNames.q(k);
						String permissionValue = (String) permissions.PropertyValues.q(k);
						if (StringUtil2.kC("High", permissionName)) {
							context.SetOutput("PermissionHigh", permissionValue);
						} else if (StringUtil2.kC("Low", permissionName)) {
							context.SetOutput("PermissionLow", permissionValue);
						}
					}
				} else if (StringUtil2.kC("id", propertyName)) {
					context.SetOutput("id", (String) propertyValue);
				} else if (StringUtil2.kC("name", propertyName)) {
					context.SetOutput("name", (String) propertyValue);
				} else if (StringUtil2.kC("description", propertyName)) {
					context.SetOutput("description", (String) propertyValue);
				}
			}
			// type comes from the entry itself rather than from a property, so it is set on every
			// row.
			context.SetOutput("type", entry.Type);
			context.PushItem();
		} // End Visit()
	} // End of class GetRoleDefinitions
} // End of namespace
