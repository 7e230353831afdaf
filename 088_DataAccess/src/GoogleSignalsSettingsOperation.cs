/*
 * Reads the Google Signals settings of a GA4 property from the Analytics Data API and emits the
 * parsed JSON as a row. ExecuteQuery initializes the context and calls FetchSignalsSettings, which
 * checks the permission, requires an OAuth token, resolves the property id, sends the request and
 * parses the response with this object as sink; EmitRow then strips ordering properties and ends
 * the row.
 */
namespace DataAccess
{
	internal partial class GoogleSignalsSettingsOperation : ProfileResolverBase, CacheHandlerBase, IRowEmitter
	{

		public string GetCaption() {
			return "";
		}

		public void ExecuteQuery(CacheContext context) {
			Initialize(context);
            FetchSignalsSettings();
        }

		public void FetchSignalsSettings() {
            ((ProviderConnection)RequestContext.GetOption("connection")).CheckPermissions(OperationNames.CreateSchemaKeyword, "GetSignalsSettings");
			string accessToken = ConnectionSettings.GetProperty("oauthaccesstoken");
			// A propertyid from the request takes precedence over the connection setting;
			// ResolvePropertyId is the last resort.
			string propertyId = StringUtil.ValueOrDefault(RequestContext.GetProperty("propertyid"), ConnectionSettings.GetProperty("propertyid"));
			if (!StringUtil.IsNullOrEmpty(RequestContext.GetProperty("propertyid")) && !StringUtil.IsNullOrEmpty(ConnectionSettings.GetProperty("propertyid")))
				propertyId = RequestContext.GetProperty("propertyid");
			if (StringUtil.IsNullOrEmpty(accessToken))
			{
				throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			if (StringUtil.IsNullOrEmpty(propertyId))
			{
                propertyId = ResolvePropertyId(RequestContext, ConnectionSettings);
            }

			HttpRequestConfig clientRequest = new HttpRequestConfig(ConnectionSettings, ProviderHelpers.GetConnectionLogger(RequestContext));
			clientRequest.SetContentType("application/json; charset=utf-8");
			// The URL embeds the property id, and the token goes in a Bearer Authorization header.
			clientRequest.SetUrl("https://analyticsdata.googleapis.com/v1beta/properties/" + propertyId + "/googleSignalsSettings");
			clientRequest.AddHeader("Authorization", "Bearer " + accessToken);

			HttpRequest rest = new HttpRequest(clientRequest);
			ResponseSink clientResponse = new ResponseSink();
			JsonPathReader odataParser = new JsonPathReader(RequestContext);
			odataParser.SetSink(this);
			try {
				odataParser.ReadJsonText(clientResponse.Send(rest), "/json/");
			} catch (ProviderException ex) {
				// A 404 is turned into KeyNotFoundException. Any other provider error is
				// passed on to the caller.
				if (StringUtil.EqualsIgnoreCase(ex.GetMessageText(), "HTTP protocol error. 404 Not Found.")){
					throw new KeyNotFoundException("404 Not Found");
				}
				throw;
			}
		}

		public void EmitRow(CacheContext context) {
            // Properties matching json:repeatelementorder* are removed before the row is ended.
            RequestContext.GetRow().RemoveProperties("json:repeatelementorder*");
            RequestContext.EndRow();
        }

        public void EmitRows(ItemList2<ConnectionProperties2> rows) {
        }

		public GoogleSignalsSettingsOperation() {
		}
    }
}
