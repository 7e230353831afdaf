/*
 * Reads the fields of one list item by ID through ListItemsClient and writes each returned field
 * as an output, plus isfolder derived from the content type. Exec requires list and itemid, then
 * sets the list name, the included fields and a query matching ID to itemid. It runs the request
 * and walks the result by row and field index. One item is pushed when the result count is above
 * zero. Request errors go to HandleError; SOAP errors are then raised by RaiseError, and
 * MIRORELException is rethrown.
 */
using System;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Gets the fields of a single item.
	/// </summary>
	internal class QueryListItemsOperation : MelmeTro.MIRORELOperation , ClientContext {
		
		public void Exec(MelmeTro.MIRORELContext context) {
			Context = context;

			client = new ListItemsClient(this);


			RequestDispatcher.ConfigureClient(context, client);
			
			if (StringUtil2.IsGae()) {
				StringUtil2.InitializePlatform(context,null);

				client.GetSetting("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.RequireInput("list", context);
			RequestDispatcher.RequireInput("itemid", context);
			try {
				
				client.SetListName(context.GetInput("list"));
				
			}
			catch(SoapException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				RequestDispatcher.RaiseError(context, ex);
			}
			catch(MelmeTro.MIRORELException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				throw;
			}
			string fields = StringUtil2.DefaultIfEmpty(context.GetInput("fields"), "");
			// "*" clears IncludedFields. Any other value, including an empty one, is followed by a
			// fixed field list, so a blank fields input still requests those fields.
			if(fields.Equals("*")) {
				
				client.GetSetting("IncludedFields=");

			}
			else {
				
				client.GetSetting("IncludedFields=" + fields + ",Author,Modified,EncodedAbsUrl,FileSizeDisplay,_CheckinComment,CheckedOutTitle,CheckoutUser,ContentType,_CheckinComment,_ModerationComments,_ModerationStatus,_SourceUrl,Author,BaseName,CheckedOutTitle,CheckedOutUserId,CheckoutUser,ContentType,ContentTypeId,Created,Created_x0020_By,Created_x0020_Date,DocIcon,Edit,Editor,EncodedAbsUrl,File_x0020_Size,File_x0020_Type,FileDirRef,FileLeafRef,FileRef,FileSizeDisplay,FSObjType,GUID,HTML_x0020_File_x0020_Type,ID,IsCheckedoutToLocal,Last_x0020_Modified,LinkCheckedOutTitle,LinkFilename,Modified,Modified_x0020_By,ServerUrl,TemplateUrl,Title,UniqueId,VirusStatus,xd_ProgID,xd_Signature");
			}
			
			// itemid becomes the Counter value compared with ID; for example, 12 gives <Value
			// Type="Counter">12</Value>.
			client.SetQuery("<Query><Where><Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">" + context.GetInput("itemid") + "</Value></Eq></Where></Query>");

			// Only a non-empty subfolder adds the Subfolder setting.
			if (!(StringUtil2.IsNullOrEmpty(context.GetInput("subfolder")))) {
				client.GetSetting("Subfolder=" + RequestDispatcher.GetInputOrDefault("subfolder", context, "*"));
			}
			try {
				
				client.GetCallback();
				RequestDispatcher.ReportResult(context, client);
				
				if (client.GetResultText() > 0) {
					for (int j = 0; j < client.GetResultText(); j++) {
						for (int i = 0; i < client.GetItemKindCount(j); i++) {
							// Selects field i of row j before its name and value are read.
							client.SetItemCurrentIndex(j,i);
							var name = client.GetItemName(j);
							// The ows_ prefix is stripped, so ows_Title is output as Title.
							if (name.StartsWith(FieldPrefix)) {
								name = StringHelper.Substring(name, 4);
							}
							context.SetOutput(name, client.SetAuthMode(j));

							// When the field named contenttype, in any case, is read, isfolder
							// becomes True or False depending on whether its value equals folder
							// ignoring case.
							if (name.ToLower().Equals(ContentTypeField)) {
								context.SetOutput(IsFolderOutput, (client.SetAuthMode(j).ToLower().Equals(FolderValue).ToString()) ?? "");
							}
						}
					}
				// Pushed once after all rows have been written, with pushMessage, which is empty.
				Context.PushItem(pushMessage, null);
				}
			}

			catch (SoapException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				RequestDispatcher.RaiseError(context, ex);
			}
			catch (MelmeTro.MIRORELException ex) {
				RequestDispatcher.HandleError(context, client, ex);
				throw;
			}
		}

		public String Info() {
			return "";
		}

		public void OnTable(string name) {
		}

		public void OnError(int row, string message) {
		}

		public void OnColumn(int row, string column, string type, string role) {
		}

		private string pushMessage = "";
        protected internal MelmeTro.MIRORELContext Context;
        ListItemsClient client;

		private const string ContentTypeField = "contenttype";
		private const string IsFolderOutput = "isfolder";
		private const string FolderValue = "folder";
		private const string FieldPrefix = "ows_";
	}
}
