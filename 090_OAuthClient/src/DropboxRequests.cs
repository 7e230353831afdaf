/*
 * Builds the authenticated request settings that the Dropbox storage, lister and uploaders start
 * from, and looks up the team namespace id that CreateRequest puts in a path-root header when team
 * resources are requested.
 */
using MelmeTro;

namespace OAuthClient
{
	internal sealed class DropboxRequests
	{
		/// <summary>
		/// Private constructor: only the static members are used.
		/// </summary>
		private DropboxRequests()
		{
		}

		public static HttpRequestSettings CreateRequest(ConnectionContext context, bool forDownload)
		{
			HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
			string token = context.GetAttribute("token");
			// A null token stops here with error code 500 before any header is set.
			if (token == null)
			{
				throw new MelmeTro.MIRORELException("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			settings.SetAuthorization("Bearer " + token);
			if (forDownload)
			{
				// Download requests get a 10000000-byte transfer limit and the content URL; other
				// requests are JSON calls whose URL the caller sets.
				settings.SetTransferDataLimitBytes(10000000);
				settings.SetUrl("https://content.dropboxapi.com/2/files/download");
			}
			else
			{
				settings.SetContentType("application/json");
			}
			VariableDictionary<string, string[]> retryMap = new VariableDictionary<string, string[]>();
			// The map names where a Dropbox error body keeps its error tag and summary, which
			// ConfigureRetryFromMap receives.
			retryMap.S("errorcodepath", new string[]
			{
				"/json/error/.tag",
				"/json/error/path/.tag"
			});
			retryMap.S("errormessagepath", new string[]
			{
				"/json/error_summary"
			});
			settings.ConfigureRetryFromMap(retryMap);
			if (StringUtil2.kd(context.GetAttribute("IncludeTeamResources"), false))
			{
				settings.SetHeader("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + DropboxRequests.GetTeamNamespaceId(context) + "\"}");
			}
			return settings;
		}

		public static string GetTeamNamespaceId(ConnectionContext context)
		{
			IConnection connection = (IConnection)context.GetContext().GetObject("connection");
			// The id is stored on the connection under TeamNamespaceID, so later calls reuse it
			// without another request.
			string namespaceId = (string)ProviderUtilities.GetStoredValue(connection.gH(), "TeamNamespaceID");
			if (StringUtil2.Tk(namespaceId) && !StringUtil2.Tk(context.GetAttribute("token")))
			{
				HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
				settings.SetUrl("https://api.dropboxapi.com/2/users/get_current_account");
				settings.SetAuthorization("Bearer " + context.GetAttribute("token"));
				settings.SetContentType("");
				ReceiverAdapter receiver = new ReceiverAdapter();
				string response = receiver.c(new HttpRequestProcessor(settings), "POST");
				FormattedFileParser parser = new FormattedFileParser();
				parser.u(true);
				parser.E(response);
				parser.x();
				parser.OU("/json/root_info/root_namespace_id");
				namespaceId = StringUtil2.LV(parser.dp(), true);
				// An account reply without root_namespace_id throws instead of storing an empty
				// id.
				if (StringUtil2.Tk(namespaceId))
				{
					throw new MelmeTro.MIRORELException("500", "Unable to obtain team namespace id!");
				}
				ProviderUtilities.SetStoredValue(connection.gH(), "TeamNamespaceID", namespaceId);
			}
			return namespaceId;
		}
	}
}
