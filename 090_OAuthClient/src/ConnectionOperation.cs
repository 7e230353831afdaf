/*
 * Works out which cloud storage or SSO provider a connection targets and sends an OAuth request
 * for it. Exec takes the connection from the context, builds a data source and a connection type
 * from it, checks the prefix and resolves an Auto type, then hands off to Route. Route builds a
 * new request item in two passes. The first pass fills in provider-specific settings; the second
 * uses the "operation" input to choose between an authorization-URL operation and a token
 * operation. Items fired by those operations come back through FireItem, which uses the context
 * that Exec stored, so Exec must run before any callback arrives.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient {
	class ConnectionOperation : MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {
		/// <summary>
		/// Set by Exec and read by FireItem. It is null until Exec has run.
		/// </summary>
		MelmeTro.MIRORELContext context;

		/// <summary>
		/// Callback entry point. The fired item's attributes go through OAuthAttributes mapping
		/// before PushItem is called on the stored context. Route passes this instance only to the
		/// provider operations that take a callback; the Box and generic branches call without one.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem item) {
			OAuthAttributes.MapGoogleAttributes(item);
			context.PushItem();
		}

		public string Info() {
			return String.Empty;
		}

		public void Exec(MelmeTro.MIRORELContext ctx) {
			context = ctx;

			// The connection must be stored in the context under "connection". An object of any
			// other type makes this cast throw.
			EvdeFen.Sql.IDataConnection connection = ((EvdeFen.Sql.IDataConnection)context.GetObject("connection"));

			// The data source comes from nested StringUtil2.kq calls over the DataSource property,
			// the URI property and the URI input, in that nesting. Both prefix validation and Auto
			// resolution use it.
			string dataSource = StringUtil2.kq(connection.GetConnectionProperty("DataSource"), StringUtil2.kq(connection.GetConnectionProperty("URI"), ctx.GetInput("URI")));
			// The ConnectionType input is nested before the connection's ConnectionType property,
			// and GetTypeByName maps the chosen name to the enum.
			ConnectionType connectionType = ConnectionTypeResolver.GetTypeByName(StringUtil2.kq(ctx.GetInput("ConnectionType"), connection.GetConnectionProperty("ConnectionType")));

			// Validation runs on the data source before Auto is resolved, so it sees the same
			// value ResolveType will later use.
			ConnectionTypeResolver.ValidatePrefix(connection, ctx.GetInputItem(), dataSource);

			// Only an Auto type is inferred from the data source. Any explicit type is kept as
			// given.
			if (connectionType == ConnectionType.Auto) {
				connectionType = ConnectionTypeResolver.ResolveType(dataSource, connection);
			}

			Route(connectionType, connection, ctx, this);
		}

		/// <summary>
		/// Builds the request item and dispatches it. The item gets connection attributes first,
		/// then goes through StringUtil2.Ji with the input item, and then the first if-chain adds
		/// provider settings. The second chain, keyed on the possibly updated type, picks the
		/// operation. The two chains must stay in step: a type with no matching branch in the
		/// second chain ends up in the generic token path.
		/// </summary>
		private static void Route(ConnectionType type, IDataConnection connection, MelmeTro.MIRORELContext context, MelmeTro.MIRORELCallback callback) {
			MelmeTro.MIRORELItem item = context.CreateItem();
			ProviderUtilities.ApplyConnectionAttributes(item, connection);
			StringUtil2.Ji(context.GetInputItem(), item, false);

			if (type == ConnectionType.Box) {
				AuthRouter.RunSettingsLoad(context, item);
			}
			else if (type == ConnectionType.GoogleDrive) {
				AuthRouter.RunSyncOperation(context, item);
			}
			else if (type == ConnectionType.GoogleCloudStorage) {
				AuthRouter.ApplyOAuthDelegate(context, item);
			}
			else if (type == ConnectionType.Dropbox) {
				AuthRouter.ApplyDropboxContext(context, item);
			}
			else if (type == ConnectionType.OneDrive) {
				AuthRouter.ApplyOAuthDelegation(item, context);
			}
			else if (type == ConnectionType.SharePointOnline) {
				AuthRouter.ApplyOAuthVersionDefaults(context, item);
			}
			else if (type == ConnectionType.AzureDataLakeStorageGen2 || type == ConnectionType.AzureDataLakeStorageGen1) {
				AuthRouter.ApplyAzureDataLakeSettings(item, connection);
			}
			else if (type == ConnectionType.AzureBlobStorage || type == ConnectionType.AzureFiles) {
				AuthRouter.ApplyOAuthGrantSettings(item, connection);
			}
			else if (type == ConnectionType.IbmObjectStorage) {
				AuthRouter.RunQsbOperation(context, item, connection);
			}
			else {
				// Types without their own branch, such as SharePointSso and Auto, get SSO settings
				// only when StringUtil2.Tk is false for the SSOProperties property.
				string ssoProperties = connection.GetConnectionProperty("SSOProperties");

				if (!StringUtil2.Tk(ssoProperties)) {
					SsoHelper.ApplySsoProperties(connection, item);
					AuthSchemeKind scheme = SsoHelper.GetSsoScheme(connection);

					// A SharePointSso connection whose SSO scheme is not SAML is turned into Auto.
					// The second chain then sends it to the generic authorization-URL or
					// access-token operation instead of the SAML pair. If the Tk check above skips
					// this block, the type stays SharePointSso.
					if (type == ConnectionType.SharePointSso && scheme != AuthSchemeKind.Saml) {
						type = ConnectionType.Auto;
					}
				}
			}

			string operation = context.GetInput("operation");

			// This is evaluated once. Every later branch except IBM uses it to choose between its
			// authorization-URL operation and its token operation.
			bool isAuthorizationUrl = StringUtil2.kC(operation, "GetOAuthAuthorizationURL");

			if (type == ConnectionType.Box) {

				if (isAuthorizationUrl == true) {
					AuthRouter.RunPrimaryOperation(context, item);
				}
				else if (!StringUtil2.Tk(item.GetAttr("grant_type")) && item.GetAttr("grant_type").Equals("REFRESH")) {
					item.SetAttr("refresh_token", item.GetAttr("oauthrefreshtoken"));
					AuthRouter.RunSecondaryOperation(context, item);
				}
				else {
					AuthRouter.RunRefreshOperation(context, item);
				}
			}
			else if (type == ConnectionType.GoogleCloudStorage || type == ConnectionType.GoogleDrive) {
				// Both Google types share this path; they differ only in the first chain, where
				// Drive gets sync configuration and Cloud Storage gets OAuth setup. Authorization
				// parameters are built before the defaults are filled in, so that step sees only
				// values already on the item.
				ApplyAuthorizationParams(item);
				ApplyGoogleDefaults(item);
				if (isAuthorizationUrl == true) {
					AuthRouter.RunDrDOperation(context, item, callback);
				}
				else {
					AuthRouter.RunDrhOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.Dropbox) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunDrkOperation(context, item, callback);
				}
				else if (StringUtil2.kC(operation, "RefreshOAuthAccessToken")) {
					AuthRouter.RunDrfOperation(context, item, callback);
				}
				else {
					AuthRouter.RunDrNOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.OneDrive) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunLgOperation(context, item, callback);
				}
				else {
					AuthRouter.RunLrOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.SharePointOnline) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunQsLOperation(context, item, callback);
				}
				else {
					AuthRouter.RunQsuOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.AzureDataLakeStorageGen2 || type == ConnectionType.AzureDataLakeStorageGen1) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunQsAOperation(context, item, callback);
				}
				else {
					AuthRouter.RunQsmOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.SharePointSso) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunBeLOperation(context, item, callback);
				}
				else {
					AuthRouter.RunBeGOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.AzureBlobStorage || type == ConnectionType.AzureFiles) {
				if (isAuthorizationUrl == true) {
					AuthRouter.RunQDpOperation(context, item, callback);
				}
				else {
					AuthRouter.RunQDkOperation(context, item, callback);
				}
			}
			else if (type == ConnectionType.IbmObjectStorage) {
				// IBM Object Storage has no authorization-URL step. Only GetOAuthAccessToken
				// dispatches, and any other operation returns from Route without a call.
				if (StringUtil2.kC(operation, "GetOAuthAccessToken")) {
					AuthRouter.RunDZDOperation(context, item, callback);
				}
			}
			else {
				if (isAuthorizationUrl == true) {
					context.Call(new GetAuthorizationUrlOperation3(), item);
				}
				else {
					// The refresh marker becomes a GrantType of REFRESH for
					// GetAccessTokenOperation. Any other grant_type leaves GrantType as it already
					// is on the item.
					if (!StringUtil2.Tk(item.GetAttr("grant_type")) && item.GetAttr("grant_type").Equals("REFRESH")) {
						item.SetAttr("GrantType", "REFRESH");
					}
					context.Call(new GetAccessTokenOperation(), item);
				}
			}
		}

		/// <summary>
		/// Sets authmode to WEB, scope to the Drive plus Cloud Storage full-control pair, and
		/// access_type to OFFLINE. Each value is written only where StringUtil2.Tk holds for the
		/// item's current value.
		/// </summary>
		private static void ApplyGoogleDefaults(MelmeTro.MIRORELItem item) {
			if (StringUtil2.Tk(item.GetAttr("authmode"))) {
				item.SetAttr("authmode", "WEB");
			}
			if (StringUtil2.Tk(item.GetAttr("scope"))) {
				item.SetAttr("scope", "https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/devstorage.full_control");
			}
			if (StringUtil2.Tk(item.GetAttr("access_type"))) {
				item.SetAttr("access_type", "OFFLINE");
			}
		}

		private static void ApplyAuthorizationParams(MelmeTro.MIRORELItem item) {
			OAuthAttributes.BuildAuthorizationParams(item);
		}
	}
}
