/*
 * Fetches role assignments for the site or for a named list through PermissionsClient and gives
 * each returned item a single rolename. Exec checks objectType and objectName before any client is
 * built, and SinkContext runs once per returned item.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Gets the role assignments for List or WebSite, return members and permissions.
	/// </summary>
	internal class GetRoleName : MIRORELOperation, IContextReceiver {

		private PermissionsClient client;

		public String Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {
			String objectName = context.GetInput("objectName");
			String objectType = context.GetInput("objectType");

			// objectType must match web or list under StringUtil2.kC. Any other value is rejected
			// with QueryException 07007 before any request is made.
			if (!StringUtil2.kC("web", objectType) && !StringUtil2.kC("list", objectType)) {
				throw new QueryException("07007", "SharePointException",
						"An ObjectType value must be one of web/list.");
			}

			// objectName may be left out only when objectType is web.
			if (StringUtil2.Tk(objectName) && StringUtil2.kC("list", objectType)) {
				throw ResourceStrings.CreateException("SharePointException", "An ObjectName must be specified when the ObjectType is list.",
						new Object[] { });
			}

			client = new PermissionsClient(this);
            
            RequestDispatcher.j(context, client);

			try {
				client.SetParentRequest(this);
				client.GetPermissions(objectName, objectType);
			} catch (SoapException wsex) {
				RequestDispatcher.a(context, client, wsex);
				RequestDispatcher.o(context, wsex);
			} catch (MIRORELException ex) {
				RequestDispatcher.a(context, client, ex);

				// Re-throw exception
				throw;
			}

			RequestDispatcher.k(context, client);
		}

		public void SinkContext(MIRORELContext context) {
			MIRORELItem item = context.GetOutputItem();

			// userlogin is passed to StringUtil2.kq with groupname as the second argument, so user
			// rows and group rows share the one rolename column.
			item.SetAttr("rolename", StringUtil2.kq(item.GetAttr("userlogin"), item.GetAttr("groupname")));

			context.PushItem();
		}
	} // End of class GetRoleName
} // End of namespace
