/*
 * Adds an attachment to a list item. Exec reads the list, item id and file from the inputs, sets
 * them on a ListItemsClient, and keeps the site URL in a field. SinkContext later reads that field
 * to build the returned url. A raw stream:content object takes the place of the local file and
 * makes the filename input required. A handled SoapException still lets execution reach
 * RequestDispatcher.k.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AddAttachmentOperation : MIRORELOperation, IContextReceiver
	{
		private string siteurl = null;

		/// <summary>
		/// Perform the execute operation
		/// </summary>
		/// <param name="mirorelContext">Execution context</param>
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			ListItemsClient list = new ListItemsClient(this);
			RequestDispatcher.j(mirorelContext, list);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetSetting("UsePlatformHTTPClient=true");
			}

			string CookieString = list.GetSetting("HttpCookies");
			if (!StringUtil2.Tk(CookieString))
			{
				list.GetSetting("HttpCookies=" + CookieString);
			}

			//Retrieve the query arguments
			string listId = (mirorelContext.GetInput("list") == null) ? "" : mirorelContext.GetInput("list");
			string itemId = (mirorelContext.GetInput("itemid") == null) ? "" : mirorelContext.GetInput("itemid");
			// Backslashes in the file path become forward slashes, so "docs\a.txt" becomes
			// "docs/a.txt".
			string fileName = (mirorelContext.GetInput("file") == null) ? "" : mirorelContext.GetInput("file").Replace("\\", "/");
			if (!StringUtil2.Tk(fileName))
			{
				((IConnection)mirorelContext.GetObject("connection")).D(OperationKinds.DiskIoKeyword, "AddAttachment");
			}

			try
			{
				siteurl = mirorelContext.GetInput("siteurl");
				if (StringUtil2.Tk(siteurl))
				{
					throw ResourceStrings.CreateException("SharePoint Exception", "URL is null or empty.");
				}
				// The URL is forced to end with "/", so "site" becomes "site/". SinkContext
				// appends the returned file location straight onto it.
				siteurl = siteurl.EndsWith("/") ? siteurl : siteurl + "/";

				list.SetParentRequest(this);

				list.SetListName(listId);
				list.AddPath("/soap:Envelope/soap:Body/AddAttachmentResponse/");

				// When stream content is supplied, the filename input replaces the file input and
				// the stream goes to SetCustomHandler. Without a filename this throws
				// SoapException 908.
				if (mirorelContext.GetObject("stream:content") != null)
				{
					if (StringUtil2.Tk(mirorelContext.GetInput("filename")))
					{
						throw new SoapException(908, "FileName is required when content is not null");
					}
					fileName = mirorelContext.GetInput("filename");
					list.SetCustomHandler((BinaryValue)mirorelContext.GetObject("stream:content"));
				}

				list.SetHeader(itemId, fileName);
			}
			catch (SoapException e)
			{
				// A SoapException goes to a and then o and is not rethrown here, so control still
				// reaches k below. A MIRORELException is rethrown after a.
				RequestDispatcher.a(mirorelContext, list, e);
				RequestDispatcher.o(mirorelContext, e);
			}
			catch (MIRORELException e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				throw;
			}
			RequestDispatcher.k(mirorelContext, list);
		}

		public string Info()
		{
			return null;
		}

		/// <summary>
		/// Relies on Exec having set siteurl first. Success is "false" when StringUtil2.Tk holds
		/// for addattachmentresult; otherwise url is siteurl plus that value.
		/// </summary>
		public void SinkContext(MelmeTro.MIRORELContext mirorelContext)
		{
			MIRORELItem item = mirorelContext.GetOutputItem();

			string fileLocation = item.GetAttr("addattachmentresult");
			item.UseVectorItem(false);
			if (StringUtil2.Tk(fileLocation))
			{
				item.SetAttr("Success", "false");
			}
			else
			{
				item.SetAttr("url", siteurl + fileLocation);
				item.SetAttr("Success", "true");
			}
			mirorelContext.PushItem();
		}
	}
}
