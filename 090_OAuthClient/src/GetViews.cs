using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Retrieves all views for a particular list, or a specific View for a given List
	/// </summary>
	internal class GetViews : MIRORELOperation, ServiceContext, IContextReceiver {

		private MIRORELContext context;
		/// <summary>
		/// Views are gathered here from the request and from AddView callbacks.
		/// </summary>
		private ItemList2 views = new ItemList2();

		private String listName = "";

		public void Exec(MIRORELContext context) {
			this.context = context;

			// Get Input values from connector
			listName = context.GetInput("list");
			String viewId = context.GetInput("viewid");

			if (StringUtil2.Tk(listName)) {
				throw new QueryException("07007", "SharePointException", ResourceStrings.Format("The List must be specified to return Views.",
						new Object[] { }));
			}

			// Start constructing Web service request from base class
			ListViewRequest request = new ListViewRequest(this);
            
            RequestDispatcher.j(context, request);

			// Set platform HTTP client if using GAE
			if (StringUtil2.V()) {
				StringUtil2.Eh(context, null);
				request.GetPropertyValue("UsePlatformHTTPClient=true");
			}
			// Set main web method specific information
			// Make web service request and process results

			try {
				request.SetParentRequest(this);
				request.SetListName(listName);

				// A viewid fetches that single view, and otherwise the whole collection is
				// requested. listName was already required above.
				if (!StringUtil2.Tk(viewId)) {
					request.GetStringLength(viewId);
					request.GetView();
					views.Add(request);
				} else if (!StringUtil2.Tk(listName)) {
					request.GetViewCollection();
				}

				// Finish execution and cleanup resources
				RequestDispatcher.k(context, request);
			} catch (Exception ex) {
				RequestDispatcher.a(context, request, ex);
				RequestDispatcher.o(context, ex);
			}
		} // End Exec();

		public string Info() {
		return "";
	        }
        
	public void OnViewIndex(int index, string value) {
		}

	/// <summary>
	/// Each callback adds a new view object carrying the current list name.
	/// </summary>
	public void AddView(string viewName, string displayName, string viewType, string viewUrl, bool isDefault) {
			ListViewRequest view = new ListViewRequest();
			view.GetStringLength(viewName);
			view.SetDataLimitText(displayName);
			view.SetMethodName(viewType);
			view.SetMakeViewDefault(isDefault);
			view.SetListName(listName);
			views.Add(view);
		}

		/// <summary>
		/// Invoked for a given output <see cref="MIRORELItem"/>
		/// 
		/// Sets values of the current output <see cref="MIRORELItem"/>
		/// from data processed by the SharePoint Web service.
		/// </summary>
		/// <param name="context">Runtime execution context</param>
		public void SinkContext(MIRORELContext context) {
			MIRORELItem item = context.GetOutputItem();

			// Set input values as output values
			context.SetOutput("IsDefault", StringUtil2.kd(item.GetAttr("defaultview"), false).ToString() ?? "");
			context.SetOutput("list", listName);

			// Set output values
			context.SetOutput("viewid", item.GetAttr("name"));
			context.SetOutput("name", item.GetAttr("displayname"));

			// fields and query are output only when present.
			if (!StringUtil2.Tk(item.GetAttr("viewfields"))) {
				context.SetOutput("fields", item.GetAttr("viewfields"));
			}

			if (!StringUtil2.Tk(item.GetAttr("query"))) {
				context.SetOutput("query", item.GetAttr("query"));
			}

			context.PushItem();
		} // End of SinkContext()
	} // End of class GetViews
} // End of namespace
