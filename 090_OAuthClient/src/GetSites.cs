using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns the sites of the web.
	/// </summary>

	internal class GetSites : MIRORELOperation {

		public void Exec(MIRORELContext context) {
			ListManagementClient wsRequest = new ListManagementClient(this);

			// Start constructing Web service request from base class
            RequestDispatcher.j(context, wsRequest);

			// Set platform HTTP client if using GAE
			if (StringUtil2.V()) {
				StringUtil2.Eh(context, null);
				wsRequest.GetPropertyValue("UsePlatformHTTPClient=true");
			}
			// Make web service request and process results

			try {
				wsRequest.GetWebCollection();

				// Finish execution and cleanup resources
				RequestDispatcher.k(context, wsRequest);
			} catch (System.Exception ex) {
				RequestDispatcher.a(context, wsRequest, ex);
				RequestDispatcher.o(context, ex);
			}
		} // End Exec();

		/// <summary>
		/// Returns the description of the operation.
		/// </summary>
		/// <returns></returns>
public string Info() {
		return "";
        }
	} // End of GetSites class
} // End Namespace
