/*
 * Queries SharePointService for owner details and labels each returned item as a user or a group
 * owner. Exec chooses between two service calls depending on the username input, and SinkContext
 * runs once per returned item.
 */
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns details of the current user.
	/// </summary>
	internal class GetListOwner : MIRORELOperation, IContextReceiver {

		private SharePointService service;

		public void Exec(MIRORELContext context) {
			service = new SharePointService(this);
			RequestDispatcher.j(context, service);

			if (StringUtil2.V()) {
				StringUtil2.Eh(context, null);
				service.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			try {
				service.SetParentRequest(this);
		
				// When StringUtil2.Tk does not hold for username, that name is passed to hZ;
				// otherwise GetResponseText is called with no input.
				if (!StringUtil2.Tk(context.GetInput("username"))) {	
					service.hZ(context.GetInput("username"));
				} else {	
					service.GetResponseText();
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

			// Any item whose ownerisuser attribute does not give true from StringUtil2.kd is
			// labelled group.
			item.SetAttr("ownertype", StringUtil2.kd(item.GetAttr("ownerisuser"), false) ? "user" : "group");
			
			context.PushItem();
		}
	} // End of class GetListOwner
} // End of namespace
