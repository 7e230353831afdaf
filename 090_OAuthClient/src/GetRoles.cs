/*
 * Fetches roles for a user, for a group or for the whole site through SharePointService and
 * normalises each returned role's attributes. Exec chooses one of three service calls depending on
 * which input is given, and SinkContext renames the attributes of each item.
 */
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Returns the roles of a user, of a group, or of the site.
	/// </summary>
	internal class GetRoles : MIRORELOperation, IContextReceiver {

		private SharePointService service;

		public void Exec(MIRORELContext context) {
			service = new SharePointService(this);
            
            RequestDispatcher.j(context, service);

            if (StringUtil2.V())
            {
                StringUtil2.Eh(context, null);
                service.GetPropertyValue("UsePlatformHTTPClient=true");
            }
			try {
				service.SetParentRequest(this);
		
				// username takes priority: when StringUtil2.Tk does not hold for it, groupname is
				// never read. With neither input given, GetSecret is called.
				if (!StringUtil2.Tk(context.GetInput("username"))) {	
					service.sD(context.GetInput("username"));
				} else if (!StringUtil2.Tk(context.GetInput("groupname"))) {
					service.su(context.GetInput("groupname"));
				} else {
					service.GetSecret();
				}
			} catch (SoapException bggex) {
				RequestDispatcher.a(context, service, bggex);
				RequestDispatcher.o(context, bggex);
			} catch (MIRORELException ex) {
				RequestDispatcher.a(context, service, ex);
				throw;
			}
			RequestDispatcher.k(context, service);
		}

		public string Info() {
			return "";
		}

		public void SinkContext(MIRORELContext context) {
			MIRORELItem item = context.GetOutputItem();

			item.SetAttr("roletype", item.GetAttr("type"));
			item.SetAttr("ishidden", item.GetAttr("hidden"));
			// A basepermissions value matching FullMask becomes -1 in permissions; any other value
			// is copied unchanged.
			item.SetAttr("permissions", StringUtil2.kC(item.GetAttr("basepermissions"), "FullMask") ? "-1" : item.GetAttr("basepermissions"));

			context.PushItem();
		}
	} // End of class GetRoles
} // End of namespace
