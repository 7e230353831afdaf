/*
 * Holds the provider-specific steps that prepare and dispatch OAuth requests for storage
 * connections. AuthRouter's Apply methods move connection properties and defaults onto a request
 * item, mostly guarded by a Tk check on the item's own value. Its Run methods pass the item to one
 * concrete operation through context.Call. The Azure Storage operations at the end prepare a new
 * item from the input item and wrap it in AzureStorageItemBuilder, which runs the shared Azure
 * configuration and then sets the EvdeFen callback flag on the item.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// A stateless set of static helpers. Each Run method only chooses the operation type; the
	/// request itself is left to that operation.
	/// </summary>
	internal class AuthRouter {
		/// <summary>
		/// Resolves the version and fills in OAuth credentials from the connection.
		/// </summary>
		public static void ApplyOAuthSettings(MelmeTro.MIRORELItem item, IDataConnection connection) {
			// An OAuthVersion attribute on the item overrides version outright.
			if (!StringUtil2.Tk(item.GetAttr("OAuthVersion"))) {
				item.SetAttr("version", item.GetAttr("OAuthVersion"));
			}
			else if (StringUtil2.Tk(item.GetAttr("version")) || item.GetAttr("version").ToLower().Equals("disabled")) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("OAuthVersion")) && !connection.GetConnectionProperty("OAuthVersion").ToLower().Equals("disabled")) {
					item.SetAttr("version", connection.GetConnectionProperty("OAuthVersion"));
				}
			}
			// Token, token secret, client id, client secret and browser command all follow one
			// rule: the property is written only when Tk holds for the item attribute and not for
			// the connection property.
			if (StringUtil2.Tk(item.GetAttr("token")) && !StringUtil2.Tk(connection.GetConnectionProperty("OAuthAccessToken"))) {
				item.SetAttr("token", connection.GetConnectionProperty("OAuthAccessToken"));
			}
			if (StringUtil2.Tk(item.GetAttr("token_secret")) && !StringUtil2.Tk(connection.GetConnectionProperty("OAuthAccessTokenSecret"))) {
				item.SetAttr("token_secret", connection.GetConnectionProperty("OAuthAccessTokenSecret"));
			}
			if (StringUtil2.Tk(item.GetAttr("client_id")) && !StringUtil2.Tk(connection.GetConnectionProperty("OAuthClientId"))) {
				item.SetAttr("client_id", connection.GetConnectionProperty("OAuthClientId"));
			}
			if (StringUtil2.Tk(item.GetAttr("client_secret")) && !StringUtil2.Tk(connection.GetConnectionProperty("OAuthClientSecret"))) {
				item.SetAttr("client_secret", connection.GetConnectionProperty("OAuthClientSecret"));
			}
			if (StringUtil2.Tk(item.GetAttr("launch_browser_cmd")) && !StringUtil2.Tk(connection.GetConnectionProperty("OAuthLaunchBrowserCmd"))) {
				item.SetAttr("launch_browser_cmd", connection.GetConnectionProperty("OAuthLaunchBrowserCmd"));
			}
		}

		public static void ApplyS3Region(MelmeTro.MIRORELItem item, IDataConnection connection) {
			// The item's AmazonS3Region attribute is only tested here. The connection property is
			// written under Region.
			if (StringUtil2.Tk(item.GetAttr("AmazonS3Region")) && !StringUtil2.Tk(connection.GetConnectionProperty("AmazonS3Region"))) {
				item.SetAttr("Region", connection.GetConnectionProperty("AmazonS3Region"));
			}

			// This must run before the next check, which reads AWSResolvedRegion once
			// authentication is configured.
			AwsCredentialResolver.ConfigureAuthentication(item, (IConnection)connection);

			// A resolved region replaces Region outright. Otherwise any Region that passes the
			// check is run through AwsSigner.ResolveRegion.
			if (!StringUtil2.Tk(item.GetAttr("AWSResolvedRegion"))) {
				item.SetAttr("Region", item.GetAttr("AWSResolvedRegion"));
			}
			else if (!StringUtil2.Tk(item.GetAttr("Region"))) {
				item.SetAttr("Region", AwsSigner.ResolveRegion(item.GetAttr("Region")));
			}
		}

		/// <summary>
		/// Configures authentication, then sets the region and virtual-hosting attributes. Oracle
		/// Cloud Storage and S3-compatible types get a fallback region and therefore always receive
		/// a Region attribute. Other types receive one only when the connection's Region passes the
		/// Tk check.
		/// </summary>
		public static void ApplyRegionDefaults(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, IDataConnection connection, ConnectionType type) {
			AwsCredentialResolver.ConfigureAuthentication(item, (IConnection)connection);

			string defaultRegion = null;

			if (type == ConnectionType.OracleCloudStorage) {
				defaultRegion = "us-ashburn-1";

				// The Oracle namespace follows the same item-first rule as the OAuth credentials.
				if (StringUtil2.Tk(item.GetAttr("OracleNamespace")) && !StringUtil2.Tk(connection.GetConnectionProperty("OracleNamespace"))) {
					item.SetAttr("OracleNamespace", connection.GetConnectionProperty("OracleNamespace"));
				}
			}
			else if (type == ConnectionType.S3Compatible) {
				defaultRegion = "us-east-1";
			}

			if (defaultRegion != null) {
				item.SetAttr("Region", StringUtil2.kq(connection.GetConnectionProperty("Region"), defaultRegion));
			}
			else if (!StringUtil2.Tk(connection.GetConnectionProperty("Region"))) {
				item.SetAttr("Region", connection.GetConnectionProperty("Region"));
			}

			// UseVirtualHosting is filled only when Tk holds for the item's value, from the
			// connection property combined with "true" through kq.
			if (StringUtil2.Tk(item.GetAttr("UseVirtualHosting"))) {
				item.SetAttr("UseVirtualHosting", StringUtil2.kq(connection.GetConnectionProperty("UseVirtualHosting"), "true"));
			}
		}

		public static void ApplyBaseConnection(MelmeTro.MIRORELItem item, IDataConnection connection) {
			BoxOAuthHelper.ConfigureBoxItem(connection, item);
		}

		public static void RunSettingsLoad(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			BoxOAuthHelper.ConfigureBox(context, item);
		}

		public static void RunPrimaryOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			context.Call(new GetAuthorizationUrlOperation2(), item);
		}

		public static void RunRefreshOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			context.Call(new GetOAuthTokenOperation(), item);
		}

		public static void RunSecondaryOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			context.Call(new RefreshOAuthTokenOperation(), item);
		}

		public static void ApplyCloudSettings(MelmeTro.MIRORELItem item, IDataConnection connection) {
			DriveConnectionHelper.ConfigureDriveItem(connection, item);
		}

		public static void RunSyncOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			DriveConnectionHelper.ConfigureDrive(context, item);
		}

		public static void RunDrDOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new OAuthAuthorizationUrlHelper(), item, callback);
		}

		public static void RunDrhOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new GetOAuthAccessToken(), item, callback);
		}

		public static void ApplyDropboxTeamSettings(MelmeTro.MIRORELItem item, IDataConnection connection) {
			// HandleConnection gets a null context here, unlike ApplyDropboxContext, which passes
			// its context along and also takes the connection from it.
			new DropboxOAuth().HandleConnection(null, connection, item);
			// IncludeTeamResources is always overwritten, from IncludeDropboxTeamResources
			// combined with "false" through kq.
			item.SetAttr("IncludeTeamResources", StringUtil2.kq(connection.GetConnectionProperty("IncludeDropboxTeamResources"), "false"));
		}

		public static void ApplyDropboxContext(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			IDataConnection connection = ((IDataConnection)context.GetObject("connection"));
			new DropboxOAuth().HandleConnection(context, connection, item);
		}

		public static void RunDrkOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new OfflineTokenHandler(), item, callback);
		}

		public static void RunDrNOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new DropboxTokenRequest(), item, callback);
		}

		public static void RunDrfOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new JsonRequestHandler(), item, callback);
		}

		/// <summary>
		/// Shared by the Data Lake setup and the Blob/Files setup. The account is rewritten through
		/// nested kq over the item value and the AzureStorageAccount, AzureAccount and Account
		/// properties. The access key and the shared access signature are written only when Tk
		/// holds for the item's value. In each case the Azure-prefixed property is checked before
		/// the plain one.
		/// </summary>
		static void ApplyAzureAccount(MelmeTro.MIRORELItem item, IDataConnection connection) {
			item.SetAttr("account", StringUtil2.kq(item.GetAttr("account"), StringUtil2.kq(connection.GetConnectionProperty("AzureStorageAccount"), StringUtil2.kq(connection.GetConnectionProperty("AzureAccount"), connection.GetConnectionProperty("Account")))));
			if (StringUtil2.Tk((item.GetAttr("accesskey")))) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("AzureAccessKey"))) {
					item.SetAttr("accesskey", connection.GetConnectionProperty("AzureAccessKey"));
				}
				else if (!StringUtil2.Tk(connection.GetConnectionProperty((("accesskey"))))) {
					item.SetAttr("accesskey", connection.GetConnectionProperty((("accesskey"))));
				}
			}
			if (StringUtil2.Tk(item.GetAttr("AzureSharedAccessSignature"))) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("AzureSharedAccessSignature"))) {
					item.SetAttr("AzureSharedAccessSignature", connection.GetConnectionProperty("AzureSharedAccessSignature"));
				}
				else if (!StringUtil2.Tk(connection.GetConnectionProperty("SharedAccessSignature"))) {
					item.SetAttr("AzureSharedAccessSignature", connection.GetConnectionProperty("SharedAccessSignature"));
				}
			}
			// AzureEnvironment is always reset from the connection, with GLOBAL as the fallback,
			// whatever value the item had.
			item.SetAttr("AzureEnvironment", StringUtil2.kq(connection.GetConnectionProperty("AzureEnvironment"), "GLOBAL"));
		}

		public static void RunQsAOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new DataLakeAuthOperation(), item, callback);
		}

		public static void RunQsmOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new DataLakeAccessTokenOperation(), item, callback);
		}

		/// <summary>
		/// Generation and filesystem use the same two-property fallback as the access key.
		/// OAuthVersion is then forced to 2.0, and GrantType is taken from grant_type and
		/// oauthgranttype through kq, overwriting any earlier values.
		/// </summary>
		public static void ApplyAzureDataLakeSettings(MelmeTro.MIRORELItem item, IDataConnection connection) {
			ApplyAzureAccount(item, connection);
			if (StringUtil2.Tk(item.GetAttr("generation"))) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("AzureDataLakeStoreGeneration"))) {
					item.SetAttr("generation", connection.GetConnectionProperty("AzureDataLakeStoreGeneration"));
				}
				else if (!StringUtil2.Tk(connection.GetConnectionProperty("generation"))) {
					item.SetAttr("generation", connection.GetConnectionProperty("generation"));
				}
			}
			if (StringUtil2.Tk(item.GetAttr("filesystem"))) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("AzureFileSystem"))) {
					item.SetAttr("filesystem", connection.GetConnectionProperty("AzureFileSystem"));
				}
				else if (!StringUtil2.Tk(connection.GetConnectionProperty("filesystem"))) {
					item.SetAttr("filesystem", connection.GetConnectionProperty("filesystem"));
				}
			}
			item.SetAttr("OAuthVersion", "2.0");
			item.SetAttr("GrantType", StringUtil2.kq(item.GetAttr("grant_type"), item.GetAttr("oauthgranttype")));
		}

		/// <summary>
		/// Builds a separate item from the context through AzureAuthBase and sets lowercase
		/// oauthversion and granttype on it. It then passes that item and target to Ji; target is
		/// changed only through that call. Route uses this for OneDrive, and
		/// ApplyOAuthVersionDefaults repeats the same steps for SharePoint Online with its
		/// parameters in the opposite order.
		/// </summary>
		public static void ApplyOAuthDelegation(MelmeTro.MIRORELItem target, MelmeTro.MIRORELContext context) {
			AzureAuthBase auth = new AzureAuthBase();
			MelmeTro.MIRORELItem item = auth.BuildItem(context);
			item.SetAttr("oauthversion", "2.0");
			item.SetAttr("granttype", item.GetAttr("grant_type"));
			StringUtil2.Ji(item, target, false);
		}

		public static void RunLgOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new OAuthOperations.lg(), item);
		}

		public static void RunLrOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new OAuthOperations.lr(), item);
		}

		public static void ApplyOAuthVersionDefaults(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem target) {
			AzureAuthBase auth = new AzureAuthBase();
			MelmeTro.MIRORELItem item = auth.BuildItem(context);
			item.SetAttr("oauthversion", "2.0");
			item.SetAttr("granttype", item.GetAttr("grant_type"));
			StringUtil2.Ji(item, target, false);
		}

		public static void RunQsLOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new GraphAuthorizeOperation(), item, callback);
		}

		public static void RunQsuOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new GraphAccessTokenOperation(), item, callback);
		}

		public static void ApplyOAuthDelegate(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
			OAuthSetup.ConfigureOAuth(context, item);
		}

		public static void RunBeLOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			// Both SharePoint SSO operations get OAuthVersion 2.0 just before the call,
			// overwriting any earlier value.
			item.SetAttr("OAuthVersion", "2.0");
			context.Call(new SamlTokenOperation(), item, callback);
		}

		public static void RunBeGOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			item.SetAttr("OAuthVersion", "2.0");
			// A GrantType already on the item is nested before grant_type in kq.
			item.SetAttr("GrantType", StringUtil2.kq(item.GetAttr("GrantType"), item.GetAttr("grant_type")));
			context.Call(new TokenIssueOperation(true), item, callback);
		}

		/// <summary>
		/// Blob Storage and Azure Files get the account fields plus the same forced OAuth 2.0 and
		/// GrantType as Data Lake, but no generation or filesystem.
		/// </summary>
		public static void ApplyOAuthGrantSettings(MelmeTro.MIRORELItem item, IDataConnection connection) {
			ApplyAzureAccount(item, connection);
			item.SetAttr("OAuthVersion", "2.0");
			item.SetAttr("GrantType", StringUtil2.kq(item.GetAttr("grant_type"), item.GetAttr("oauthgranttype")));
		}

		public static void RunQDpOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new ItemCallWithAuthOperation(), item, callback);
		}

		public static void RunQDkOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new ItemCallOperation(), item, callback);
		}

		public static void RunQsbOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, IDataConnection connection) {
			// Unlike the other Run methods, this configures the item instead of dispatching it.
			// Route calls it in the first chain, and the token call comes later through
			// RunDZDOperation.
			new IbmCloudObjectStorageAuth().HandleConnection(context, connection, item);
		}

		public static void RunDZDOperation(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, MelmeTro.MIRORELCallback callback) {
			context.Call(new IbmCloudTokenOperation(), item, callback);
		}
	}

#region OAuth+Token_Generation

	/// <summary>
	/// Token operation for Blob Storage and Azure Files. It creates a new item, passes it with the
	/// input item to Ji, and runs the base class's ExecuteAuth with a builder that wraps the new
	/// item.
	/// </summary>
	sealed class ItemCallOperation : AzureAuthOperation {
		public override void Exec(MelmeTro.MIRORELContext context) {
			MelmeTro.MIRORELItem item = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), item, false);
			ExecuteAuth(context, new AzureStorageItemBuilder(item));
		}
	}

	/// <summary>
	/// Authorization-URL counterpart of ItemCallOperation. The item is prepared the same way but
	/// goes through OAuthGrantOperation's ExecuteWithAuth.
	/// </summary>
	sealed class ItemCallWithAuthOperation : OAuthGrantOperation {
		public override void Exec(MelmeTro.MIRORELContext context) {
			MelmeTro.MIRORELItem item = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), item, false);
			ExecuteWithAuth(context, new AzureStorageItemBuilder(item));
		}
	}

	/// <summary>
	/// Ties one prepared item to the Azure auth base. BuildItem configures and returns that same
	/// instance instead of creating a new one, so every BuildItem call on a builder acts on one
	/// shared item.
	/// </summary>
	sealed class AzureStorageItemBuilder : AzureAuthBase {
		private readonly MelmeTro.MIRORELItem item;

		public AzureStorageItemBuilder(MelmeTro.MIRORELItem item) {
			this.item = item;
		}

		/// <summary>
		/// Marks the item with UseEvdeFenCallback after the base configuration has run, so base
		/// setup cannot overwrite the flag.
		/// </summary>
		public override MelmeTro.MIRORELItem BuildItem(MelmeTro.MIRORELContext context) {
			base.BuildConfiguredItem(context, item);
			item.SetAttr("UseEvdeFenCallback", "true");
			return item;
		}

		/// <summary>
		/// A fixed Azure Storage token resource, returned in place of the base class's value.
		/// </summary>
		public override string GetResource() { return "https://storage.azure.com/"; }
		public override string GetRedirectUrl() { return "IOrOSmSkJB4JslPlW1ncyVm9mFH23NNJMcvtxAO3P+1QlTn1lHXJ51B2h6+zNgRR"; }
		public override string GetAuthorizationEndpoint() { return "tgv/dR3t+pir+B5QPi8GFrz9bzSlWk8nRoAzPTnv8ny0epavnb3+/+ZXgkZ1JdQT"; }
	}

#endregion
}
