/*
 * Lists users through SharePointService, optionally narrowed to one group and one role, and copies
 * a few attributes on each returned user. The group and role filters are applied as settings
 * before GetSoapActionText sends the request.
 */
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns the users, optionally of a given group or role.
	/// </summary>
	internal class GetUserGroups : MIRORELOperation, IContextReceiver {

		private SharePointService service;	

		public void Exec(MIRORELContext context) {
			service = new SharePointService(this);
			
			RequestDispatcher.j(context, service);

			if (StringUtil2.V()) {
				StringUtil2.Eh(context, null);
				service.GetPropertyValue("UsePlatformHTTPClient=true");
			}
			try {
				// Invoke web method
				if (!StringUtil2.Tk(context.GetInput("group"))) {	
					// Group and role are independent, so both, either or neither may be set; for
					// example, group Members and role Read give UserGroup=Members and
					// UserRole=Read.
					service.GetPropertyValue("UserGroup=" + context.GetInput("group"));
				}
				if (!StringUtil2.Tk(context.GetInput("role"))) {	
					service.GetPropertyValue("UserRole=" + context.GetInput("role"));
				}
				service.SetParentRequest(this);
		
				service.GetSoapActionText();
			} catch (SoapException wsex) {
				RequestDispatcher.a(context, service, wsex);
				RequestDispatcher.o(context, wsex);
			} catch (MIRORELException ex) {
				RequestDispatcher.a(context, service, ex);
				throw;
			}

			// Finish execution and cleanup resources
			RequestDispatcher.k(context, service);
		}

		public string Info() {
			return "";
		}

		public void SinkContext(MIRORELContext context) {
			MIRORELItem item = context.GetOutputItem();

			item.SetAttr("isindomaingroup", item.GetAttr("isdomaingroup"));
			
			// securityid is copied from sid only when StringUtil2.Tk does not hold for sid, so
			// some items may lack securityid.
			if (!StringUtil2.Tk(item.GetAttr("sid"))) {
				item.SetAttr("securityid", item.GetAttr("sid"));
			}
			context.PushItem();
		}
	} // End of class
} // End of namespace
