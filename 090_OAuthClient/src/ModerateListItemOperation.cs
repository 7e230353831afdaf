/*
 * Sets the moderation status of one list item. Exec builds a single row with three columns: ID,
 * _ModerationStatus and _ModerationComments. GetAuthMode is then called on the client, followed by
 * k and a success push. The callbacks are empty.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class ModerateListItemOperation : MIRORELOperation, ClientContext
	{
		MIRORELContext context;
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			context = mirorelContext;
			ListItemsClient list = new ListItemsClient(this);
			RequestDispatcher.j(mirorelContext, list);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetSetting("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.Y("list", mirorelContext);
			RequestDispatcher.Y("itemid", mirorelContext);
			RequestDispatcher.Y("status", mirorelContext);

			list.SetListName(mirorelContext.GetInput("list"));
			// Moderate=True is set before the try, together with the list name.
			list.GetSetting("Moderate=True");

			try
			{
				list.AddItem();
				int rowIndex = list.GetResultText() - 1;
				// The row gets exactly three columns, filled at indices 0, 1 and 2 below.
				list.ReorderItem(rowIndex, 3);
				list.SetItemCurrentIndex(rowIndex, 0);
				list.SetItemName(rowIndex, "ID");
				list.SetItemValue(rowIndex, mirorelContext.GetInput("itemid"));
				string status = mirorelContext.GetInput("status").ToLower();
				list.SetItemCurrentIndex(rowIndex, 1);
				list.SetItemName(rowIndex, "_ModerationStatus");
				// The status is lower-cased first, so "Approved" gives "0", "rejected" gives "1"
				// and "PENDING" gives "2".
				if (status.Equals("approved"))
				{
					list.SetItemValue(rowIndex, "0");
				}
				else if (status.Equals("rejected"))
				{
					list.SetItemValue(rowIndex, "1");
				}
				else if (status.Equals("pending"))
				{
					list.SetItemValue(rowIndex, "2");
				}
				// Missing comments become "" through kq before EE processes them.
				string comments = StringUtil2.EE(StringUtil2.kq(mirorelContext.GetInput("comments"), ""));
				list.SetItemCurrentIndex(rowIndex, 2);
				list.SetItemName(rowIndex, "_ModerationComments");
				list.SetItemValue(rowIndex, comments);
				list.GetAuthMode();
			}
			catch (SoapException e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				RequestDispatcher.o(mirorelContext, e);
			}
			catch (MIRORELException e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				throw;
			}
			RequestDispatcher.k(mirorelContext, list);
			mirorelContext.SetOutput("result", "true");
			mirorelContext.PushItem("Successfully performing approval item on " + mirorelContext.GetInput("list"), null);
		}


		public string Info()
		{
			return "";
		}

		public void OnModerationComment(string id)
		{
		}

		public void OnModerationIndexed(int order, string name)
		{
		}

		public void OnModerationSet(int iD, string displayDateTime, string relative, string id)
		{

		}
	}
}
