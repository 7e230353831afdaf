/*
 * Fetches the versions of one list item through ListItemsClient and pushes each returned item as a
 * vector output. When the versionfieldname attribute of an item is non-empty, its value is copied
 * into _uiversionstring. Nothing is requested when there are no fieldName inputs. Request failures
 * go to HandleError; SOAP errors are then raised through RaiseError, and MIRORELException is
 * rethrown.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Gets the version info of a single item.
	/// </summary>
	internal class ListItemVersionsOperation : MelmeTro.MIRORELOperation , ClientContext {

		public void Exec(MelmeTro.MIRORELContext context) {

			operationContext = context;
			
			client = new ListItemsClient(this);

			RequestDispatcher.ConfigureClient(context, client);
			
			// On that platform, the platform is initialized and the client switched to the
			// platform HTTP client before any request.
			if (StringUtil2.IsGae()) {
				StringUtil2.InitializePlatform(context,null);

				client.GetSetting("UsePlatformHTTPClient=true");
			}
			
			string versionFieldName = context.GetInput("versionfieldname");
			string listId = context.GetInput("listid");
			string itemId = context.GetInput("itemid");
			
			// Zero fieldName inputs end Exec with no request and no output.
			if (context.GetInputCount("fieldName") <= 0) {
				return;
			}
			
			try {
				pendingNames.Clear();
				
				this.lastVersionFieldName = versionFieldName;
				
				client.GetVersions(listId,itemId,versionFieldName);

				
			} catch (SoapException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				RequestDispatcher.RaiseError(context, ex);
			} catch (MelmeTro.MIRORELException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				throw;
			}
			
			// client.items is filled by GetVersions. Every entry is pushed separately, after the
			// copy at 622, so the pushed item carries _uiversionstring.
			for (int i = 0; i < client.items.Count(); i++) {
				string versionString = client.items.Get(i).GetAttr(versionFieldName);
				if (!(StringUtil2.IsNullOrEmpty(versionString))) {
					client.items.Get(i).SetAttr("_uiversionstring", versionString);
				}

				context.GetOutputItem().UseVectorItem(true);

				context.GetOutputItem().CopyFrom(client.items.Get(i));

				context.PushItem();
			}
			
		}

        public String Info() {
			return null;
		}

		public void OnTable(string name) {
		}

		public void OnError(int row, string message) {
		}

		public void OnColumn(int row, string column, string type, string role) {
		}

        MelmeTro.MIRORELContext operationContext;
        ListItemsClient client;
        String lastVersionFieldName;

		private ItemQueue<String> pendingNames = new ItemQueue<String>();
	}
}
