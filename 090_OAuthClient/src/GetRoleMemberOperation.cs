/*
 * Fetches the member of one role assignment and outputs its id, login name, title, description and
 * type. Exec uses memberdeferred as the request URL when it is given; otherwise it builds the URL
 * from listname, principalId and the optional itemid. It then sends a GET through
 * SharePointConnection. The ODataParser, created with this instance, calls Visit for parsed
 * entries. Visit writes to the context stored in operationContext and pushes one item per call.
 * Parser errors are held by the parser and rethrown after the request.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Gets permission information about a specific user.
	/// </summary>
	internal class GetRoleMemberOperation : MelmeTro.MIRORELOperation , IVisitor {
		
		public void Exec(MelmeTro.MIRORELContext context) {
			// Assigned first because Visit, reached during SendRequest, writes its outputs here.
			operationContext = context;
			
			ODataParser utilityListener = new ODataParser(this, true); 
			SharePointConnection listHelper = new SharePointConnection(context, utilityListener);
			
			listHelper.Configure();

			string deferred = context.GetInput("memberdeferred");
            // A non-empty memberdeferred is used as the URL unchanged, and the listname and
            // principalId checks are skipped.
            if (StringUtil2.IsNullOrEmpty(deferred)) {
                string listName = context.GetInput("listname");
                string itemId = context.GetInput("itemid");
                string principalId = context.GetInput("principalId");

                if (StringUtil2.IsNullOrEmpty(listName)) {
                    throw ResourceStrings.CreateException("SharePointException", "An list name must be specified.");
                }
                if (StringUtil2.IsNullOrEmpty(principalId)) {
                    throw ResourceStrings.CreateException("SharePointException", "An RoleAssignment principal id must be specified.");
                }

                // Without itemid the list's role assignment is addressed, with it the item's. The
                // names pass through EncodeNames before filling {0} to {2}; for example, list
                // Tasks and principal 7 give
                // /lists/getbytitle('Tasks')/roleassignments/getbyprincipalid(7)/member after
                // encoding.
                if (StringUtil2.IsNullOrEmpty(itemId)) {
                    deferred = StringUtil2.Format(listHelper.GetApiUrl() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/member", listHelper.EncodeNames(new string[2] { listName, principalId }));
                } else {
                    deferred = StringUtil2.Format(listHelper.GetApiUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/member", listHelper.EncodeNames(new string[3] { listName, itemId, principalId }));
                }
            }

            listHelper.SendRequest(context, deferred, "GET", null);
			
			// Errors found while parsing are kept in the parser rather than thrown mid-request, so
			// they surface here after SendRequest returns.
			if (utilityListener.GetError() != null) {
				throw utilityListener.GetError();
			}
		}

		public String Info() {
			return "";
		}
        public void Visit(ODataEntry entry) {
			// Keys match ignoring case, and other properties are ignored. Values are cast to
			// string, so a non-string value under one of these keys throws InvalidCastException.
			for (int i = 0; i < entry.PropertyNames.Count(); i++) {
				string key = (string) entry.PropertyNames.Get(i);
				Object value = entry.PropertyValues.Get(i);
				if (StringUtil2.EqualsIgnoreCase("id", key)) {
					operationContext.SetOutput("id", (string) value);
				}
				else if (StringUtil2.EqualsIgnoreCase("loginname", key))
				{
					operationContext.SetOutput("loginname", (string) value);
				}
				else if (StringUtil2.EqualsIgnoreCase("title", key))
				{
					operationContext.SetOutput("title", (string) value);
				}
				else if (StringUtil2.EqualsIgnoreCase("description", key))
				{
					operationContext.SetOutput("description", (string) value);
				}
			}

			// type is written for every entry, even when none of the four keys matched.
			operationContext.SetOutput("type", entry.Type);
				
			operationContext.PushItem();
		}

        MelmeTro.MIRORELContext operationContext;
	}
}
