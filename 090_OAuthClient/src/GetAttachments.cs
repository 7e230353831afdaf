using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns the attached files of an item.
	/// </summary>
	
 internal class GetAttachments : MIRORELOperation, IContextReceiver {
  
/// <summary>
/// These fields hold this call's inputs so SinkContext can copy them onto every attachment row it
/// receives.
/// </summary>
private string listName;
private string listDisplayName;
private string itemId;
private string fileName;   
private string url;
      public void Exec(MIRORELContext context) {
     
		// Execution logic starts
		listName = context.GetInput("list");
		// The display name falls back to the "list" input as read here, before the "library"
		// fallback below replaces listName.
		listDisplayName = StringUtil2.kq(context.GetInput("ListDisplayName"), listName);

		// The "library" input stands in for "list" when "list" fails the StringUtil2.Tk check.
		if (StringUtil2.Tk(listName)) {
			listName = context.GetInput("library");
		}

		itemId = context.GetInput("itemid");
       
		// The list and the item id are both required, so the request is never built without them.
		if (StringUtil2.Tk(listName) || StringUtil2.Tk(itemId)) {
			throw new QueryException(
				"07007", 
				"SharePointException", 
				ResourceStrings.Format("Both a List and an ItemId must be specified to return Attachments.", new System.Object[]{}));
		}

		// Start constructing Web service request from base class

		ListItemsClient wsRequest = new ListItemsClient(this);
       
        RequestDispatcher.j(context, wsRequest);

		// Set platform HTTP client if using GAE
		if (StringUtil2.V()) {
			StringUtil2.Eh(context, null);
			wsRequest.GetSetting("UsePlatformHTTPClient=true");
		}
		// Set main web method specific information
		wsRequest.SetListName(listName);

		// Only set the Http Cookies if needed
		string cookies = wsRequest.GetSetting("HttpCookies");
		if (!StringUtil2.Tk(cookies)) {
			wsRequest.GetSetting("HttpCookies=" + cookies);
		}
		// Make web service request and process results

		try {
		   
            wsRequest.SetParentRequest(this);

			wsRequest.SetContentType(itemId);
		} 
		catch (SoapException wsex) {
			// SOAP faults go to RequestDispatcher.o and are not rethrown here, while an
			// MIRORELException is rethrown after RequestDispatcher.a.
			RequestDispatcher.a(context, wsRequest, wsex);
			RequestDispatcher.o(context, wsex);
		} 
		catch (MIRORELException ex) {
			RequestDispatcher.a(context, wsRequest, ex);

			// Re-throw exception
			throw;
		}
		// Finish execution and cleanup resources
		RequestDispatcher.k(context, wsRequest);

	} // End Exec();

	/// <summary>
	/// Returns the description of the operation.
	/// </summary>
	/// <returns></returns>
	public string Info() {
		return GetFilterFields();
	}

	/// <summary>
	/// Description of the operation.
	/// </summary>
	/// <returns></returns>
	protected internal virtual string GetFilterFields() { return ""; }
	
	/// <summary>
	/// Schema for results produced by this operation.
	/// </summary>
	/// <returns></returns>
	protected internal virtual string GetExtraFields() { return ""; }

 
	/// <summary>
	/// Invoked for a given output <see cref="MIRORELItem"/>.
	/// <para>
	/// The input values, the attachment url and its file name are set on the given <see cref="MIRORELItem"/>.
	/// </para>
	/// </summary>
	/// <param name="context">Runtime execution context</param>
	public void SinkContext(MIRORELContext context) {
		MIRORELItem item = context.GetOutputItem();

		// Set input attributes as output attributes
		item.SetAttr("list", listName);
		item.SetAttr("ListDisplayName", listDisplayName);
		item.SetAttr("itemid", itemId);

		// The item's "." attribute holds the attachment URL, and the file name is taken from it.
		SetUrl(item.GetAttr("."));
		item.SetAttr("url", url);
		item.SetAttr("name", fileName);

        context.PushItem();
	} // End SinkContext()

	/// <summary>
	/// Sets url on every call but sets fileName only when the URL passes the check, so a row with
	/// no URL keeps the previous row's file name.
	/// </summary>
	private void SetUrl(string attachmentUrl) {
	 
		url = attachmentUrl;
		
		if (!StringUtil2.Tk(attachmentUrl)) {
			// The file name is the last piece StringUtil2.LN returns for "/", so
			// "Attachments/1/a.txt" gives "a.txt".
			string[] parts = StringUtil2.LN(attachmentUrl, "/");
			fileName = parts [parts.Length - 1];
		}
	} // End SetUrl();
	}	// End of class

} // End of namespace
