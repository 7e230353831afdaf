using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Interface;

namespace ServerIdentity.Helper
{
    /// <summary>
    /// Links an account to the OpenID Connect scheme of its identity provider: the scheme, named after the account, is
    /// added once with the provider's authority, client id and secret, and its name is returned for the challenge.
    /// </summary>
    public static class ProviderLinkHelper
    {
        public static async Task<RetourAvecErreur<string>> BuildExternalRedirect(IAuthenticationSchemeProvider schemes,
            IOptionsMonitorCache<OpenIdConnectOptions> optionsCache, OpenIdConnectPostConfigureOptions postConfigure, InfoCompteDTO infoCompte)
        {
            if (infoCompte.ConfigurationIdentityProvider is not IConfigurationIdentityProviderGraph config)
            {
                return new RetourAvecErreur<string>(string.Format(MyTranslation.FW.Traduction.rs_CompteIntrouvable0, infoCompte.Nom));
            }

            string nomSchema = "oidc_" + infoCompte.Id;
            if (await schemes.GetSchemeAsync(nomSchema) == null)
            {
                var options = new OpenIdConnectOptions
                {
                    Authority = config.Authority,
                    ClientId = config.ClientId,
                    ClientSecret = config.ClientSecret,
                    ResponseType = "code",
                    CallbackPath = "/signin-" + nomSchema,
                    SignedOutCallbackPath = "/signout-callback-" + nomSchema,
                };
                postConfigure.PostConfigure(nomSchema, options);
                optionsCache.TryRemove(nomSchema);
                optionsCache.TryAdd(nomSchema, options);
                schemes.AddScheme(new AuthenticationScheme(nomSchema, infoCompte.Nom, typeof(OpenIdConnectHandler)));
            }

            return nomSchema;
        }
    }
}
