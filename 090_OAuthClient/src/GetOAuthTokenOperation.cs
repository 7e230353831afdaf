/*
 * Obtains a Box OAuth access token through one of three flows and writes it to the output. Exec
 * starts from the authorization-code settings made by CreateTokenRequest. It uses client
 * credentials when the connection's authscheme is OAuthClient or GrantType is client, otherwise
 * JWT when oauth_use_jwt is set, otherwise the web or app code flow. Client credentials win when
 * both client credentials and JWT apply. WriteTokenOutput runs last in every flow.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class GetOAuthTokenOperation : MIRORELOperation, IItemReceiver
	{
		/// <summary>
		/// Reads expires_in, and refresh_token when asked, from the token parameters filled in by
		/// the exchange, then pushes one item.
		/// </summary>
		public static void WriteTokenOutput(MIRORELContext context, OAuthSettings settings, bool includeRefreshToken)
		{
			context.SetOutput("OAuthAccessToken", settings.Token());
			string expiresIn = settings.TokenParams().k("expires_in").ToString();
			context.SetOutput("ExpiresIn", expiresIn);
			if (includeRefreshToken)
				context.SetOutput("OAuthRefreshToken", settings.TokenParams().k("refresh_token").ToString());
			context.PushItem();
		}

		/// <summary>
		/// Returns authorization-code settings with the Box success and failure messages. Exec may
		/// switch the grant type or turn on JWT afterwards.
		/// </summary>
		public OAuthSettings CreateTokenRequest(MIRORELContext context)
		{
			OAuthSettings ms = OAuthSettings.CreateFromContext(context);
			context.GetInputItem();
			ms.Version("2.0");
			ms.GrantType("authorization_code");
			ms.SuccessMessage("Box Authorization Successful!");
			ms.FailureMessage("Box Authorization Failed!");
			return ms;
		}

		public void Exec(MIRORELContext context)
		{
			MIRORELItem inputItem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), inputItem, false);
			OAuthSettings ms = CreateTokenRequest(context);
			IConnection connection = (IConnection) context.GetObject("connection");
			if(StringUtil2.kC(context.GetInput("ImpersonateUserMode"), "ADMIN"))
				ms.TokenParams().t("scope", "gcm");
			bool useJwt = StringUtil2.kd(context.GetInput("oauth_use_jwt"), false);
			bool useClientCredentials = StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "OAuthClient") || StringUtil2.kC(context.GetInput("GrantType"), "client");
			if (useClientCredentials) {
				// Subject type and id are taken from the SubjectType and SubjectId context objects
				// together with the matching connection properties. No callback URL is sent for
				// this grant.
				ms.TokenParams().t("box_subject_type", StringUtil2.kq((string) context.GetObject("SubjectType"), connection.GetConnectionProperty("SubjectType")));
				ms.TokenParams().t("box_subject_id", StringUtil2.kq((string) context.GetObject("SubjectId"), connection.GetConnectionProperty("SubjectId")));
				ms.IncludeCallbackUrl(false);
				ms.GrantType("client");
				OAuthSignatureBuilder.B(ms, context, true);
			} else if (useJwt) {
				ms.UseJwt(true);
				// The issuer starts as client_id, and the Box token endpoint serves as both the
				// access token URL and the JWT audience.
				ms.JwtValidityTime(30);
				ms.AccessTokenUrl("https://api.box.com/oauth2/token");
				ms.JwtCertStoreType(context.GetInput("jwt_cert_store_type"));
				ms.JwtCertSubject(context.GetInput("jwt_cert_subject"));
				ms.IsRefreshing(true);
				ms.JwtIssuer(context.GetInput("client_id"));
				ms.JwtAudience("https://api.box.com/oauth2/token");
				HeaderCollection claims = new HeaderCollection();
				HeaderCollection headers = new HeaderCollection();
				claims.t("box_sub_type", StringUtil2.kq(context.GetInput("OAuthJWTSubjectType"), ""));
				claims.t("jti", StringUtil2.q());
				string text = StringUtil2.kq(context.GetInput("jwt_cert_store"), "");
				// With is_jwt_json, the client id and secret, private key, enterprise subject and
				// key id all come from settings read out of jwt_cert_store. Otherwise
				// jwt_cert_store is the certificate store itself, and the other values come from
				// separate inputs.
				if (StringUtil2.kd(context.GetInput("is_jwt_json"), false))
				{
					OAuthJwtSettingsReader reader = new OAuthJwtSettingsReader(context, text);
					VariableDictionary<string, string> settings = reader.ReadSettings();
					ms.ClientId(settings.N("clientId"));
					ms.ClientSecret(settings.N("clientSecret"));
					ms.JwtCertStore(settings.N("privateKey"));
					ms.JwtCertStorePassword(settings.N(""));
					ms.JwtSubject(settings.N("enterpriseId"));
					ms.JwtIssuer(settings.N("clientId"));
					headers.t("kid", settings.N("publicKeyId"));
				}
				else
				{
					ms.JwtCertStore(text);
					ms.JwtCertStorePassword(context.GetInput("jwt_cert_store_password"));
					ms.JwtSubject(context.GetInput("jwt_subject"));
					ms.JwtIssuer(context.GetInput("client_id"));
					headers.t("kid", StringUtil2.kq(context.GetInput("OAuthJWTPublicKeyId"), ""));
				}
				ms.JwtClaims(claims);
				ms.JwtHeaders(headers);
				ms.JwtSignatureAlgorithm("RS256");
				OAuthSignatureBuilder.B(ms, context, true);
			} else {
				// Only an authmode that upper-cases to APP selects mode 1, and every other value
				// selects mode 0.
				string text = StringUtil2.kq(context.GetInput("authmode"), "WEB").ToUpper();
				if (!StringUtil2.Tk(text) && text.Equals("APP"))
					OAuthSignatureBuilder.k(ms, context, true, 1);
				else
					OAuthSignatureBuilder.k(ms, context, true, 0);
			}
			// Only the authorization-code flow asks for OAuthRefreshToken. JWT and
			// client-credential tokens are written without it.
			WriteTokenOutput(context, ms, !useJwt && !(useClientCredentials));
		}
		public string Info()
		{
			return null;
		}

		public virtual void SinkItems(ItemList<MIRORELItem> items)
		{
		}

		public virtual void SinkContext(MIRORELContext context)
		{
		}
	}
}
