using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Name and description of a list template.
	/// </summary>
    internal sealed class ListTemplate
    {
        public string Name;
        public string Description;

        internal ListTemplate() { }
        internal ListTemplate(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }

	/// <summary>
	/// Returns the list templates of the site.
	/// </summary>
	internal class GetListTemplates : MIRORELOperation, ListContext {

		// Metadata result object
		private ListManagementClient client;

	    // MelmeTro context, used for setting outputs and pushing rows
	    private MIRORELContext context;

		public void Exec(MIRORELContext context) {
		    this.context = context;

			client = new ListManagementClient(this);
            
            RequestDispatcher.j(context, client);

            if (StringUtil2.V())
            {
                StringUtil2.Eh(context, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }
            // The list is cleared so that a repeated Exec does not output earlier templates.
            templates.Clear();

			try {
				client.GetResponseText();
			} catch (SoapException wsex) {
				RequestDispatcher.a(context, client, wsex);
				RequestDispatcher.o(context, wsex);
			} catch (MIRORELException ex) {
				RequestDispatcher.a(context, client, ex);
				throw;
			}

			// Rows are pushed after RequestDispatcher.k, from templates collected by AddTemplate
			// during the request.
			RequestDispatcher.k(context, client);

			// Process template data stored during processing
			for (int i = 0; i < templates.D(); i++)
				SetOutputItem((ListTemplate)templates.q(i));
		}

		public string Info() {
		return "";
	        }

		/// <summary>
		/// The callbacks this operation does not use are left empty.
		/// </summary>
		public void OnRowCount(int count, string value) {
		}

		public void OnTemplateFlags(string name, string title, string type, bool hidden, string value) {
		}

		public void OnSiteInfo(string name, string title, string url, string description, string value) {
		}

		public void OnPermissionInfo(string name, string title, string type, string description, int value) {
		}

            public void OnListItemInfo(string name, int type, int baseType, string title, string description, string url, string image, int feature, string value) {
            }

		public void OnNamedValue(string name, string value) {
		}

		/// <summary>
		/// Only the name and the description are kept, and the id and the title are dropped.
		/// </summary>
		public void AddTemplate(string id, string name, string title, string description) {
			ListTemplate template = new ListTemplate(name, description);
			templates.Add(template);
		}

		/// <summary>
		/// Invoked for a given output <see cref="MIRORELItem"/>
		/// 
		/// Sets values of the current output <see cref="MIRORELItem"/>
		/// from data processed by the Web service.
		/// </summary>
		/// <param name="template">A list template object</param>
		private void SetOutputItem(ListTemplate template) {
			// Null entries are skipped without producing a row.
			if (template == null)
				return;
			context.SetOutput("template", template.Name);
			context.SetOutput("description", template.Description);
			context.PushItem(template.Name, template.Description);
		}


		// Private member variables
		private ItemList2 templates = new ItemList2();
	} // End of Class
} // End of Namespace
