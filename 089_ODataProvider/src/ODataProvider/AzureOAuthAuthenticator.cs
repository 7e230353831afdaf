/*
 * Builds the OAuth 2.0 endpoint URLs and request parameters for Azure AD or ADFS sign-in on top of
 * OAuthAuthenticatorBase. The constructor fills the authorize, token, refresh and admin consent
 * template arrays for the configured environment through AudienceResolver and formats a first set
 * of URLs. LoadConnectionSettings later reads resource, tenant and ADFS server from the connection
 * and settings and formats the URLs again. ApplyRequestParameters then writes resource or scope
 * into the settings row and settles the grant type from the authentication scheme, and
 * ValidateCredentials checks the client values before the base class runs the operation.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// In each template array, index 0 is the v1 endpoint, index 1 the v2.0 endpoint and index 2
	/// the ADFS endpoint; UpdateEndpointUrls chooses the index.
	/// </summary>
	internal class AzureOAuthAuthenticator : OAuthAuthenticatorBase
	{
		/// <summary>
		/// Compared with "2.0" through StringUtil.TL to choose the template index and whether scope
		/// or resource is sent.
		/// </summary>
		private string endpointVersion;

		private string authScheme;

		/// <summary>
		/// When true, UpdateEndpointUrls takes AuthorizationUrl from the admin consent templates,
		/// and ApplyRequestParameters forces the CODE grant on the fallback path.
		/// </summary>
		private bool useAdminConsent;

		/// <summary>
		/// Substituted for {0} in the non-ADFS templates; the exact value "common" is rejected for
		/// client-credential and service-principal flows.
		/// </summary>
		public string Tenant = "common";

		public string AdfsServer;

		public string ResourceUri;

		public string ConfiguredScope;

		/// <summary>
		/// These defaults are replaced by environment-specific arrays in the constructor.
		/// </summary>
		public string[] AuthorizeUrlTemplates = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/authorize",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
			"{0}/adfs/oauth2/authorize"
		};

		public string[] TokenUrlTemplates = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};

		public string[] RefreshUrlTemplates = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};

		/// <summary>
		/// Holds only the v1 and v2.0 entries; UpdateEndpointUrls reads it only on the non-ADFS
		/// path, where the index is 0 or 1.
		/// </summary>
		public string[] AdminConsentUrlTemplates = new string[]
		{
			"https://login.microsoftonline.com/{0}/adminconsent",
			"https://login.microsoftonline.com/{0}/v2.0/adminconsent"
		};

		public static string AdfsServerKey = "ADFSServer";

		public static string ApiVersionKey = "ApiVersion";

		public static string IncludeNavigationPropertiesKey = "IncludeNavigationProperties";

		public static string AzureTenantKey = "AzureTenant";

		public static string TenantKey = "Tenant";

		public static string UseDeprecatedTenantKey = "UseDeprecatedTenant";

		public static string DefaultCallbackUrl = "http://localhost:33333";

		/// <summary>
		/// The templates must be rebuilt before UpdateEndpointUrls formats them, here still with
		/// the default tenant. With endpoint version 2.0 the scope setting is kept and the resource
		/// argument is ignored; otherwise the resource becomes ResourceUri.
		/// </summary>
		public AzureOAuthAuthenticator(string resource, DataRow2 settings)
		{
			endpointVersion = settings.Dq("oauthendpointversion");
			base.OAuthVersion = "2.0";

			string environment = StringUtil.Tf(settings.Dq("AzureEnvironment"), "GLOBAL");
			// The third element of each array is the fixed ADFS path, with the server URL as {0}.
			AuthorizeUrlTemplates = new string[]
			{
				AudienceResolver.R(environment, "{0}", 1),
				AudienceResolver.R(environment, "{0}", 2),
				"{0}/adfs/oauth2/authorize"
			};
			TokenUrlTemplates = new string[]
			{
				AudienceResolver.S(environment, "{0}", 1),
				AudienceResolver.S(environment, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			RefreshUrlTemplates = new string[]
			{
				AudienceResolver.S(environment, "{0}", 1),
				AudienceResolver.S(environment, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			AdminConsentUrlTemplates = new string[]
			{
				AudienceResolver.g(environment, "{0}", 1),
				AudienceResolver.g(environment, "{0}", 2)
			};

			UpdateEndpointUrls();

			ConfigureErrorPaths(settings);
			if (StringUtil.TL(endpointVersion, "2.0"))
			{
				ConfiguredScope = settings.Dq("scope");
			}
			else
			{
				ResourceUri = resource;
			}
		}

		/// <summary>
		/// Stores the JSON paths of the error description and error codes in the settings row.
		/// </summary>
		public static void ConfigureErrorPaths(DataRow2 settings)
		{
			settings.Le("errormessagepath", "/json/error_description");
			settings.Le("errorcodepath", "/json/error_codes");
		}

		/// <summary>
		/// Tenant precedence is the connection's Tenant, then the settings' Tenant, both only while
		/// the UseDeprecatedTenant value is true, then AzureTenant from the connection, then from
		/// the settings; if none applies, Tenant keeps its current value.
		/// </summary>
		protected internal override void LoadConnectionSettings(IStreamContext context, DataRow2 settings)
		{
			EvdeFen.Sql.IDataConnection dataConnection = (EvdeFen.Sql.IDataConnection)context.DV("connection");
			authScheme = dataConnection.GetConnectionProperty("authscheme");

			// A connection-level AzureADResource replaces the constructor's resource even for
			// endpoint version 2.0, and ApplyRequestParameters then sends resource instead of
			// scope.
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty("AzureADResource")))
			{
				ResourceUri = dataConnection.GetConnectionProperty("AzureADResource");
			}
			bool useDeprecatedTenant = StringUtil.Tx(settings.Dq(AzureOAuthAuthenticator.UseDeprecatedTenantKey), true);
			if (!StringUtil.Nm(dataConnection.GetConnectionProperty(AzureOAuthAuthenticator.TenantKey)) && useDeprecatedTenant)
			{
				Tenant = dataConnection.GetConnectionProperty(AzureOAuthAuthenticator.TenantKey);
			}
			else if (!StringUtil.Nm(settings.Dq(AzureOAuthAuthenticator.TenantKey)) && useDeprecatedTenant)
			{
				Tenant = settings.Dq(AzureOAuthAuthenticator.TenantKey);
			}
			else if (!StringUtil.Nm(dataConnection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey)))
			{
				Tenant = dataConnection.GetConnectionProperty(AzureOAuthAuthenticator.AzureTenantKey);
			}
			else if (!StringUtil.Nm(settings.Dq(AzureOAuthAuthenticator.AzureTenantKey)))
			{
				Tenant = settings.Dq(AzureOAuthAuthenticator.AzureTenantKey);
			}
			string connectionProperty = dataConnection.GetConnectionProperty(AzureOAuthAuthenticator.AdfsServerKey);
			if (!StringUtil.Nm(connectionProperty))
			{
				AdfsServer = StringUtil.NN(connectionProperty, true);
			}
			// URLs are formatted again because Tenant and AdfsServer may have changed; this runs
			// before the base call, so explicit OAuthAuthorizationUrl, OAuthAccessTokenUrl or
			// OAuthRefreshTokenURL connection properties still override them.
			if (!StringUtil.Nm(Tenant))
			{
				UpdateEndpointUrls();
			}
			base.LoadConnectionSettings(context, settings);
		}

		/// <summary>
		/// The settings grant type is used only when LoadConnectionSettings set none. Resource
		/// takes priority over scope, and scope is not sent for the PASSWORD grant.
		/// </summary>
		protected internal override void ApplyRequestParameters(IStreamContext context, DataRow2 settings)
		{
			if (base.GrantType == null && !StringUtil.Nm(settings.Dq("granttype")))
			{
				base.GrantType = settings.Dq("granttype");
			}
			if (!StringUtil.Nm(ResourceUri))
			{
				settings.Lc("oauthparam:resource", ResourceUri);
				settings.Lc("param:resource", ResourceUri);
			}
			else if (!StringUtil.Nm(ConfiguredScope) && !StringUtil.TL(base.GrantType, "PASSWORD"))
			{
				settings.Lc("oauthparam:scope", ConfiguredScope);
				settings.Lc("param:scope", ConfiguredScope);
			}
			string scheme = StringUtil.Tf(settings.Dq(""), authScheme);
			base.ApplyRequestParameters(context, settings);

			if (StringUtil.TL(scheme, "AzureADOpenID"))
			{
				settings.Lc("oauth_use_jwt", "false");
			}
			settings.Lc("authscheme", "NONE");
			bool servicePrincipal = StringUtil.TL(authScheme, "AzureServicePrincipal") || StringUtil.TL(authScheme, "AzureServicePrincipalCert");
			if (base.GrantType != null && StringUtil.TL(base.GrantType, "CLIENT") || servicePrincipal)
			{
				if (StringUtil.TL(endpointVersion, "2.0"))
				{
					if (!StringUtil.Nm(ConfiguredScope) && !ConfiguredScope.Contains("/.default") && ConfiguredScope.IndexOf("https://") > -1)
					{
						string[] scopes = StringUtil.TP(ConfiguredScope, true, ' ');
						for (int i = 0; i < scopes.Length; i++)
						{
							if (scopes[i].IndexOf("https://") == 0)
							{
								string defaultScope = "https://" + StringUtil.TA(scopes[i]) + "/.default";
								settings.Lc("oauthparam:scope", defaultScope);
								settings.Lc("param:scope", defaultScope);
								break;
							}
						}
					}
					settings.Lc("other_options", " ");
				}
				// String.Equals is case-sensitive here, so only the lower-case default is
				// rejected.
				if (Tenant.Equals("common"))
				{
					throw new ConnectorException("500", "When the client credential grant type, the Tenant must be specified!");
				}
			}
			// Scheme-based grant types are applied last and override earlier values: service
			// principal forces CLIENT, AzurePassword gives PASSWORD unless the GrantType setting
			// is SAML_1, and other schemes fall back to CODE only when no grant type is set.
			if (servicePrincipal)
			{
				base.GrantType = "CLIENT";
				settings.Lc("other_options", " ");
				settings.Lc("grant_type", "client");
				return;
			}
			else if (StringUtil.TL(authScheme, "AzurePassword"))
			{
				string grantType = "PASSWORD";
				string configuredGrantType = settings.Dq("GrantType");
				if (StringUtil.TL(configuredGrantType, "SAML_1"))
				{
					grantType = configuredGrantType;
				}
				base.GrantType = grantType;
				return;
			}
			else
			{
				if (base.GrantType == null || useAdminConsent)
				{
					base.GrantType = "CODE";
					return;
				}
				return;
			}
		}

		private void UpdateEndpointUrls()
		{
			// Index 1 for endpoint version 2.0, otherwise 0; an ADFS server replaces it with 2.
			int index = StringUtil.TL(endpointVersion, "2.0") ? 1 : 0;
			if (!StringUtil.Nm(AdfsServer))
			{
				index = 2;
				if (!AdfsServer.ToLower().StartsWith("http:", StringComparison.OrdinalIgnoreCase) && !AdfsServer.ToLower().StartsWith("https:", StringComparison.OrdinalIgnoreCase))
				{
					AdfsServer = "https://" + AdfsServer;
				}
				base.AuthorizationUrl = StringUtil.rd(AuthorizeUrlTemplates[index], new string[]
				{
					AdfsServer
				});
				base.AccessTokenUrl = StringUtil.rd(TokenUrlTemplates[index], new string[]
				{
					AdfsServer
				});
				RefreshTokenUrl = StringUtil.rd(RefreshUrlTemplates[index], new string[]
				{
					AdfsServer
				});
				return;
			}
			else
			{
				// The tenant path is reached only without an ADFS server, so the admin consent
				// array is never read at index 2.
				base.AuthorizationUrl = (useAdminConsent ? StringUtil.rd(AdminConsentUrlTemplates[index], new string[]
				{
					Tenant
				}) : StringUtil.rd(AuthorizeUrlTemplates[index], new string[]
				{
					Tenant
				}));
				base.AccessTokenUrl = StringUtil.rd(TokenUrlTemplates[index], new string[]
				{
					Tenant
				});
				RefreshTokenUrl = StringUtil.rd(RefreshUrlTemplates[index], new string[]
				{
					Tenant
				});
				return;
			}
		}

		/// <summary>
		/// Skipped when a JWT certificate is set or for the PASSWORD and SAML_1 grants. The
		/// AzureADPKCE scheme needs only a client id; every other scheme needs both id and secret.
		/// </summary>
		protected internal override void ValidateCredentials()
		{
			if (StringUtil.Nm(JwtCertificate) && !StringUtil.TL(base.GrantType, "PASSWORD") && !StringUtil.TL(base.GrantType, "SAML_1"))
			{
				bool isPkce = StringUtil.TL("AzureADPKCE", authScheme);
				if (isPkce && StringUtil.Nm(base.ClientId))
				{
					throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthClientId value must be specified.", Array.Empty<object>());
				}
				if (!isPkce && (StringUtil.Nm(base.ClientId) || StringUtil.Nm(base.ClientSecret)))
				{
					throw OAuthMessages.CreateError("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", Array.Empty<object>());
				}
			}
		}
	}
}
