/*
 * Empties the Box trash. It queries the TrashedItems table through the connection and sends one
 * trash-removal request per row. When an AsUserId is given, it first checks that the user exists
 * in Users and then works as that user. Deletion stops at the first failed request, and Exec then
 * throws a single generic error, so items removed before the failure stay removed and the rest
 * stay in the trash.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class EmptyTrashOperation : MIRORELOperation {
		public void Exec(MIRORELContext context) {
			string query = "SELECT Id, type FROM TrashedItems";
			if (!StringUtil2.Tk(context.GetInput("AsUserId")))
			{
				// A user id that matches no Users row fails here, before any trashed item is
				// touched.
				if (PipelineHelpers.q("SELECT Id FROM Users WHERE Id = '" + EscapeLiteral(context.GetInput("AsUserId")) + "'", (IConnection) context.GetObject("connection")).Length == 0)
					throw ErrorMessages.CreateException("Box | EmptyTrash", "User with id {0} does not exist.", new object[]
					{
						context.GetInput("AsUserId")
					});
				query = query + " WHERE AsUserId ='" + EscapeLiteral(context.GetInput("AsUserId")) + "'";
			}
			MIRORELItem[] items = PipelineHelpers.q(query, (IConnection) context.GetObject("connection"));
			bool DeletedSuccessfully = true;
			foreach (MIRORELItem rsbitem in items)
			{
				// DeleteTrashedItem reports failure by returning false instead of throwing, so the
				// loop ends on the first false.
				DeletedSuccessfully = DeleteTrashedItem(context, rsbitem.GetAttr("id"), rsbitem.GetAttr("type"));
				if(!DeletedSuccessfully)
					break;
			}
			if (!DeletedSuccessfully)
				throw ErrorMessages.CreateException("500", "Trash could not be deleted successfully", Array.Empty<object>());
			context.SetOutput("success", "true");
			context.PushItem();
		}

		/// <summary>
		/// Doubles each single quote so the value fits inside the quoted SQL literal. For example,
		/// O'Neil becomes O''Neil, and null stays null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		private static bool DeleteTrashedItem(MIRORELContext context, string itemId, string itemType)
		{
			// The types file and folder get their own trash URLs, and any other type is sent to
			// the web_links URL. The {0} slot in the template takes the item id.
			string url = (!StringUtil2.kC(itemType, "file")) ? ((!StringUtil2.kC(itemType, "folder")) ? "https://api.box.com/2.0/web_links/{0}/trash" : "https://api.box.com/2.0/folders/{0}/trash") : "https://api.box.com/2.0/files/{0}/trash";
            HttpRequestSettings tp = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
			// The access token is read from the context input here rather than from a copied input
			// item.
			tp.SetAuthorization("Bearer " + context.GetInput("accesstoken"));
			string AsUserId = context.GetInput("AsUserId");
			if (!StringUtil2.Tk(AsUserId))
				tp.SetHeader("As-User", AsUserId);
            tp.SetUrl(StringUtil2.ui(url, itemId));
			HttpRequestProcessor request = new HttpRequestProcessor(tp);
			try
			{
				request.E();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
                request.Y();
            }
		}

		public string Info()
		{
			return "";
		}
	}
}
