/*
 * Produces an OAuth authorization URL. The request attributes are checked first. Settings built
 * from the configuration are then passed to GoogleAuthorizationUrlBuilder, and the result is
 * written to the context as "url". With the OAuthPKCE scheme, PKCE with SHA256 is switched on
 * before the URL is built, and settings.mg() is also written as "pkceverifier".
 */
using EvdeFen.Sql;

namespace DataAccess {
internal class GetOAuthAuthorizationUrlProcedure : CacheHandlerBase {

	public string GetDescription() {
		return null;
	}

	public void Execute(CacheContext context) {
		ValidateAttributes(context.PH());
		OAuthSettings settings = OAuthSettings.CreateFromConfig(context);
		bool usePkce = StringUtil.Iq(context.dN("AuthScheme"), "OAuthPKCE");
		if (usePkce) {
			settings.mx(true);
			settings.mg("SHA256");
		}

		context.WA("url", GoogleAuthorizationUrlBuilder.BuildAuthorizationUrl(settings, context));
		if (usePkce) {
			context.WA("pkceverifier", settings.mg());
		}

		context.Pu();
	}

	/// <summary>
	/// client_id and scope have no default, so they must be present. response_type, access_type and
	/// prompt may be left out, but when given they must match one of their listed choices.
	/// </summary>
	private static void ValidateAttributes(ConnectionProperties2 attributes) {
		new GetOAuthAuthorizationUrlProcedure.AttributeValidator("client_id").Validate(attributes);
		new GetOAuthAuthorizationUrlProcedure.AttributeValidator("scope").Validate(attributes);
		new GetOAuthAuthorizationUrlProcedure.AttributeValidator("response_type", "code", "CODE,TOKEN").Validate(attributes);
		new GetOAuthAuthorizationUrlProcedure.AttributeValidator("access_type", "online", "ONLINE,OFFLINE").Validate(attributes);
		new GetOAuthAuthorizationUrlProcedure.AttributeValidator("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").Validate(attributes);
	}

	private sealed class AttributeValidator {
		private string attributeName;
		private string defaultValue;
		private string allowedValues;
		public AttributeValidator(string attributeName) {
			this.attributeName = attributeName;
		}

		public AttributeValidator(string attributeName, string defaultValue, string allowedValues) {
			this.attributeName = attributeName;
			this.defaultValue = defaultValue;
			this.allowedValues = allowedValues;
		}

		public void Validate(ConnectionProperties2 attributes) {
			string value = attributes.dL(this.attributeName);
			// An empty value passes only when a default exists. The default is not written back
			// here; GoogleAuthorizationUrlBuilder applies the same fallbacks itself.
			if (StringUtil.IsNullOrEmpty(value)) {
				if (StringUtil.IsNullOrEmpty(this.defaultValue)) {
					throw new ProviderException("300", StringUtil.Yh("The attribute {0} is required by GetOAuthAuthorizationURL.", this.attributeName));
				}
			} else if (!StringUtil.IsNullOrEmpty(allowedValues)) {
				bool found = false;
				// The value is tested with StringUtil.Iq against each comma-separated entry in
				// turn; for example, access_type "offline" is tried against ONLINE and then
				// OFFLINE.
				foreach (string allowed in StringUtil.Cr(allowedValues, true, ",")) {
					if (StringUtil.Iq(value, allowed)) {
						found = true;
						break;
					}
				}
				if (!found) {
					throw new ProviderException("300", StringUtil.YR("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute \'{0}\'. The eligible values are: {1}", new string[] { this.attributeName, allowedValues }));
				}
			}
		}

	}
}

}
