/*
 * Fetches an access token from the Azure managed-identity service and stores it on the connection.
 * It uses the App Service endpoint when both MSI_ENDPOINT and MSI_SECRET are set, and the fixed
 * metadata token URL otherwise. The API version, the client-id parameter name and the
 * authentication header are set to match the endpoint. The token and its lifetime in seconds are
 * saved as _persist_ connection properties and also returned as outputs.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
	internal class ManagedIdentityTokenOperation : MIRORELOperation
	{
		public void Exec(MIRORELContext context)
		{
			MIRORELItem item = context.CreateItem();
			StringUtil2.CopyAttributes(context.GetInputItem(), item, false);
			// The connection pool key and verbosity defaults apply only when the input did not
			// supply those attributes.
			if (item.GetAttrCount("connectionpoolkey") <= 0)
			{
				item.SetAttr("connectionpoolkey", "OAuthOputils");
			}
			IConnection connection = (IConnection)context.GetObject("connection");
			if (item.GetAttrCount("verbosity") <= 0)
			{
				item.SetAttr("verbosity", "" + connection.GetVerbosity());
			}
			string clientId = connection.GetConnectionProperty("oauthclientid");
			HttpRequestSettings request = new HttpRequestSettings(item, ProviderUtilities.GetLogger(context));
			string msiEndpoint = global::System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
			string msiSecret = global::System.Environment.GetEnvironmentVariable("MSI_SECRET");
			bool useAppService = !StringUtil2.IsNullOrEmpty(msiEndpoint) && !StringUtil2.IsNullOrEmpty(msiSecret);
			string tokenUrl = (useAppService ? msiEndpoint : "http://169.254.169.254/metadata/identity/oauth2/token");
			ItemList<NameValuePair> queryParams = new ItemList<NameValuePair>();
			queryParams.Add(new NameValuePair("api-version", (useAppService ? "2017-09-01" : "2018-02-01")));
			// The client id and the resource are added as query parameters only when they are
			// non-empty.
			if (!StringUtil2.IsNullOrEmpty(clientId))
			{
				queryParams.Add(new NameValuePair((useAppService ? "clientid" : "client_id"), clientId));
			}
			string resource = item.GetAttr("Resource");
			if (!StringUtil2.IsNullOrEmpty(resource))
			{
				queryParams.Add(new NameValuePair("resource", resource));
			}
			request.SetUrl(tokenUrl + ProviderUtilities.BuildQueryString(queryParams));
			request.SetContentType("application/json");
			request.SetAccept("application/json");
			if (useAppService)
			{
				request.SetHeader("Secret", msiSecret);
			}
			else
			{
				request.SetHeader("Metadata", "true");
			}
			request.SetEncodeSensitiveAttributes(true);
			request.SetSensitiveResponseAttributes("access_token,refresh_token");
			request.SetLogger(connection.GetLogger());
			HttpRequestProcessor processor = new HttpRequestProcessor(request);
			ReceiverAdapter receiver = new ReceiverAdapter();
			string response = receiver.Send(processor, "GET");
			JsonParser parser = new JsonParser();
			parser.SetBuildDom(true);
			// A parse or XPath failure becomes a generic 500 error. Reading the value below is
			// outside this guard.
			try
			{
				parser.Parse(response);
				parser.SetXPath("/json/access_token");
			}
			catch (Exception)
			{
				throw new MIRORELException("500", "Failed to get Managed Identities OAuth Access Token");
			}
			string accessToken = StringUtil2.UnescapeJson(parser.GetValue(), true);
			connection.SetConnectionProperty("_persist_oauthaccesstoken", accessToken);
			string expiresIn;
			// App Service returns an absolute expiry, which is converted to seconds remaining.
			// Dividing ticks by 10000 gives milliseconds, and dividing the difference by 1000
			// gives seconds, so an expiry one hour from now gives 3600000 ms and then "3600". The
			// metadata endpoint's expires_in is stored as is.
			if (useAppService)
			{
				parser.SetXPath("/json/expires_on");
				DateTime expiresOn = DateParser.Parse(StringUtil2.UnescapeJson(parser.GetValue(), true), "MM/dd/yy HH:mm:ss zzzz").ToDateTime();
				expiresIn = "" + ((expiresOn.Ticks / 10000 - DateTime.Now.Ticks / 10000) / 1000);
			}
			else
			{
				parser.SetXPath("/json/expires_in");
				expiresIn = StringUtil2.UnescapeJson(parser.GetValue(), true);
			}
			connection.SetConnectionProperty("_persist_oauthexpiresin", expiresIn);
			context.SetOutput("OAuthAccessToken", accessToken);
			context.SetOutput("ExpiresIn", expiresIn);
			context.PushItem();
		}

		public string Info()
		{
			return null;
		}
	}
}
