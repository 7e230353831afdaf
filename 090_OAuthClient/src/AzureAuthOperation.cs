/*
 * Runs Azure sign-in for a connection. It builds the request item through an AzureAuthBase and
 * then picks a path from the auth scheme and the grant type. The AzureMSI scheme is handed off
 * entirely to ManagedIdentityTokenOperation. Other schemes go through tenant checks, then the
 * grant type is resolved from the item or the connection and an AzureAdOAuth is configured for it.
 * A SAML assertion or JWT client-assertion attributes are added where the scheme calls for them,
 * and Authorize is called last with the same item that ApplyJwtAttributes filled.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
	internal class AzureAuthOperation : MIRORELOperation
	{
		public void ExecuteAuth(MIRORELContext context, AzureAuthBase utils)
		{
			MIRORELItem item = utils.BuildItem(context);
			IDataConnection connection = (IDataConnection)context.GetObject("connection");
			string oAuthEndpoint = ResolveResource(connection, utils);
			string authScheme = connection.GetConnectionProperty("authscheme");
			if (StringUtil2.EqualsIgnoreCase(authScheme, "AzureMSI"))
			{
				item.SetAttr("Resource", oAuthEndpoint);
				context.Call(new ManagedIdentityTokenOperation(), item);
				return;
			}
			// Both service-principal schemes need a tenant. The check runs before any grant type
			// is resolved, so it applies whatever OAuthGrantType is set.
			if ((StringUtil2.EqualsIgnoreCase("AzureServicePrincipal", authScheme) || StringUtil2.EqualsIgnoreCase("AzureServicePrincipalCert", authScheme)) && StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey)))
			{
				throw new MIRORELException("500", "When connecting with AzureServicePrincipal Authentication, the " + AzureAdOAuth.AzureTenantKey + " must be specified!");
			}
			string grantType = item.GetAttr("GrantType");
			string prompt = item.GetAttr("prompt");
			// An empty prompt becomes select_account. The value is lower-cased and sent as the
			// prompt request parameter.
			if (StringUtil2.IsNullOrEmpty(prompt))
			{
				prompt = "select_account";
			}
			item.SetAttr("param:prompt", prompt.ToLower());
			// A GrantType already on the item, such as saml_1 or password set by
			// ApplyAzurePasswordGrant, wins over the connection's OAuthGrantType.
			if (StringUtil2.IsNullOrEmpty(grantType))
			{
				grantType = connection.GetConnectionProperty("OAuthGrantType");
			}
			if (StringUtil2.EqualsIgnoreCase(grantType, "CLIENT") && StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey)))
			{
				throw new MIRORELException("", "When using CLIENT OAuthGrantType, the " + AzureAdOAuth.AzureTenantKey + " must be specified!");
			}
			AzureAdOAuth oauth = new AzureAdOAuth(oAuthEndpoint, item);
			// Grant types other than CLIENT, SAML_1 and password, including an empty one, take the
			// redirect URL and the authorization endpoint from utils. SAML_1 and password instead
			// get the default client id, but only when neither the item nor the connection
			// supplies oauthclientid. CLIENT gets neither.
			if (StringUtil2.IsNullOrEmpty(grantType) || (!StringUtil2.EqualsIgnoreCase(grantType, "CLIENT") && !StringUtil2.EqualsIgnoreCase(grantType, "SAML_1") && !StringUtil2.EqualsIgnoreCase(grantType, "password")))
			{
				oauth.VersionAttribute = utils.GetRedirectUrl();
				oauth.SettingsPrefix = utils.GetAuthorizationEndpoint();
			}
			else if (StringUtil2.EqualsIgnoreCase(grantType, "SAML_1") || StringUtil2.EqualsIgnoreCase(grantType, "password"))
			{
				if (StringUtil2.IsNullOrEmpty(item.GetAttr("oauthclientid")) && StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("oauthclientid")))
				{
					item.SetAttr("oauthclientid", utils.GetDefaultClientId());
				}
			}
			// iscdataapp is parsed first. The parsed UseEvdeFenCallback value, false when absent,
			// is passed as its fallback.
			oauth.UseEvdeFenCallback = StringUtil2.ParseBool(item.GetAttr("iscdataapp"), StringUtil2.ParseBool(item.GetAttr("UseEvdeFenCallback"), false));
			// For SAML_1, user and password are filled from the connection when the item lacks
			// them. The assertion is then fetched and its Base64 form stored as verifier; an empty
			// assertion throws.
			if (StringUtil2.EqualsIgnoreCase(grantType, "SAML_1"))
			{
				if (StringUtil2.IsNullOrEmpty(item.GetAttr("user")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("user")))
				{
					item.SetAttr("user", connection.GetConnectionProperty("user"));
				}
				if (StringUtil2.IsNullOrEmpty(item.GetAttr("password")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("password")))
				{
					item.SetAttr("password", connection.GetConnectionProperty("password"));
				}
				string assertion = SamlAssertionHelper.GetAssertion(item, item, connection);
				if (StringUtil2.IsNullOrEmpty(assertion))
				{
					throw new MIRORELException("WSTrustAuth", "Failed to get ws-trust assertion.");
				}
				item.SetAttr("verifier", StringUtil2.Base64EncodeString(assertion));
			}
			// JWT client-assertion attributes are always added for OAUTHJWT and
			// AzureServicePrincipalCert. The five listed schemes get them only when oauthjwtcert
			// is set, so AzureServicePrincipal without a certificate skips this step.
			if (StringUtil2.EqualsIgnoreCase(authScheme, "OAUTHJWT") || StringUtil2.EqualsIgnoreCase(authScheme, "AzureServicePrincipalCert") || (StringUtil2.ContainsIgnoreCase(new string[5] { "AzureServicePrincipal", "AzureAd", "oauth", "auto", "AzureADOpenID" }, authScheme) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("oauthjwtcert"))))
			{
				ApplyJwtAttributes(connection, item);
			}
			oauth.Authorize(context, item);
		}

		/// <summary>
		/// Writes the settings for an RS256 client assertion. These are the x5t header from the
		/// thumbprint; the nbf, jti and sub claims at indexes 0, 1 and 2, with names and values
		/// paired by index; the issuer as both jwt_issuer and client_id; and the token URL as
		/// audience. The thumbprint is computed before the tenant check, so a missing certificate
		/// is reported ahead of a missing tenant.
		/// </summary>
		private static void ApplyJwtAttributes(IDataConnection connection, MIRORELItem remoteItem)
		{
			string issuer = StringUtil2.IfEmpty(connection.GetConnectionProperty("OAuthJWTIssuer"), connection.GetConnectionProperty("oauthclientid"));
			string authScheme = connection.GetConnectionProperty("authscheme");
			// When an HTTP test file is used or generated, nbf comes from OAuthJWTNotBeforeTime
			// and jti is fixed, so the assertion is repeatable. Otherwise the current Unix time
			// and a new GUID are used.
			bool isTestMode = !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile")) || !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile"));
			remoteItem.SetAttr("jwt_signature_algorithm", "RS256");
			remoteItem.SetAttr("jwt_extraHeaderParams", "x5t");
			remoteItem.SetAttr("jwt_extraHeaderParamsValue", AzureAuthBase.BuildJwtCertificate(connection));
			string notBefore = (isTestMode ? remoteItem.GetAttr("OAuthJWTNotBeforeTime") : "" + DateParser.Now().ToUnixTime());
			remoteItem.SetAttr("jwt_extraClaimParams", "nbf", 0);
			remoteItem.SetAttr("jwt_extraClaimParamsValue", notBefore, 0);
			string jwtId = (isTestMode ? "offline-test-guid" : StringUtil2.NewGuid());
			remoteItem.SetAttr("jwt_extraClaimParams", "jti", 1);
			remoteItem.SetAttr("jwt_extraClaimParamsValue", jwtId, 1);
			remoteItem.SetAttr("jwt_extraClaimParams", "sub", 2);
			remoteItem.SetAttr("jwt_extraClaimParamsValue", issuer, 2);
			remoteItem.SetAttr("jwt_assertion_name", "client_assertion");
			remoteItem.SetAttr("jwt_cert_subject", StringUtil2.IfEmpty(connection.GetConnectionProperty("OAuthJWTSubject"), "*"));
			remoteItem.SetAttr("jwt_issuer", issuer);
			remoteItem.SetAttr("param:client_id", issuer);
			remoteItem.SetAttr("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = StringUtil2.IfEmpty(remoteItem.GetAttr("GrantType"), connection.GetConnectionProperty("oauthgranttype"));
			// CLIENT, or any of the three listed schemes, requests client_credentials. CODE is
			// rejected, and any other grant type leaves param:grant_type unset here.
			if (StringUtil2.EqualsIgnoreCase(grantType, "CLIENT") || StringUtil2.ContainsIgnoreCase(new string[3] { "AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT" }, authScheme))
			{
				remoteItem.SetAttr("param:grant_type", "client_credentials");
			}
			else if (StringUtil2.EqualsIgnoreCase(grantType, "CODE"))
			{
				throw new MIRORELException("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");
			}
			string tenant = connection.GetConnectionProperty(AzureAdOAuth.AzureTenantKey);
			if (StringUtil2.IsNullOrEmpty(tenant))
			{
				throw new MIRORELException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			string azureEnvironment = StringUtil2.IfEmpty(connection.GetConnectionProperty("AzureEnvironment"), "GLOBAL");
			// Version 2 is chosen only when OAuthEndpointVersion equals 2.0, ignoring case; any
			// other or empty value gives version 1.
			int endpointVersion = (StringUtil2.EqualsIgnoreCase(remoteItem.GetAttr("OAuthEndpointVersion"), "2.0") ? 2 : 1);
			string audience = AuthEndpoints.GetTokenUrl(azureEnvironment, tenant, endpointVersion);
			remoteItem.SetAttr("jwt_audience", audience);
		}

		/// <summary>
		/// Overridable hook. By default it returns utils.GetResource(), which is null in
		/// AzureAuthBase itself.
		/// </summary>
		public virtual string ResolveResource(IDataConnection connection, AzureAuthBase utils)
		{
			return utils.GetResource();
		}

		public virtual void Exec(MIRORELContext context)
		{
		}

		public string Info()
		{
			return "";
		}
	}
}
