/*
 * Runs an OAuth 2 sign-in for the AzureADOpenID path. It builds settings through the given
 * AzureAuthenticatorBase and creates an AzureOAuthAuthenticator for the value GetTenant returns.
 * It then adjusts that authenticator by grant type and prompt and calls AuthenticateOAuth2.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace ODataProvider {
  internal class AzureAdOpenIdAuthenticator : CommandBase {
    public void Authenticate(IStreamContext context, AzureAuthenticatorBase authenticator) {
      DataRow2 settings = authenticator.CreateSettings(context);
      IDataConnection connection = (IDataConnection)context.DV("connection");
      AzureOAuthAuthenticator oauth = new AzureOAuthAuthenticator(GetTenant(connection, authenticator), settings);
      // Unless OAuthGrantType is CLIENT, the authenticator's Scope and TenantName are filled from
      // the client id and client secret getters.
      if (StringUtil.Nm(connection.GetConnectionProperty("OAuthGrantType")) || !StringUtil.TL(connection.GetConnectionProperty("OAuthGrantType"), "CLIENT")) {
        ((OAuthAuthenticatorBase)oauth).Scope = authenticator.GetClientId();
        ((OAuthAuthenticatorBase)oauth).TenantName = authenticator.GetClientSecret();
      }
      oauth.UseEvdeFenCallback = StringUtil.Tx(settings.Dq("iscdataapp"), StringUtil.Tx(settings.Dq("UseEvdeFenCallback"), false));
      string prompt = settings.Dq("prompt");
      if (StringUtil.Nm(prompt))
        prompt = "select_account";
      // The prompt is lowercased, so a setting of Login is sent as login, and an empty prompt
      // becomes select_account.
      settings.Lc("param:prompt", prompt.ToLower());
      oauth.AuthenticateOAuth2(context, settings);
    }
    public virtual string GetTenant(IDataConnection connection, AzureAuthenticatorBase authenticator) {
      return authenticator.GetResource();
    }
    public virtual void Execute(IStreamContext context) {}
    public string DM() {
      return "";
    }
  }
}
