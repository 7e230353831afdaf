/*
 * Fetches an Azure managed identity access token over HTTP and stores it on the connection and the
 * context. It uses the App Service endpoint when both MSI_ENDPOINT and MSI_SECRET are set, and
 * otherwise the fixed instance metadata endpoint. It builds a GET with the query and header each
 * path expects, reads access_token and the expiry from the JSON response, and records both.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
  internal class ManagedIdentityAuthenticator : CommandBase {
    /// <summary>
    /// Explicit interface member: it can be reached only through a CommandBase reference, and it
    /// simply runs Authenticate.
    /// </summary>
    void CommandBase.Execute(IStreamContext context) { Authenticate(context); }
    public void Authenticate(IStreamContext context) {
      DataRow2 settings = context.pI();
      StringUtil.NI(context.pe(), settings, false);
      // Defaults are applied only when Dc returns zero or less for the key, so a pool key or
      // verbosity supplied by the caller is kept.
      if (settings.Dc("connectionpoolkey") <= 0)
        settings.Lc("connectionpoolkey", "OAuthOputils");
      ODataConnection2 connection = (ODataConnection2)context.DV("connection");
      if (settings.Dc("verbosity") <= 0) {
        settings.Lc("verbosity", connection.GetLogVerbosity() + "");
      }
      string clientId = connection.GetConnectionProperty("oauthclientid");
      RequestConfig config = new RequestConfig(settings, HashUtil.WJ(context));
      string ep = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
      string sec = System.Environment.GetEnvironmentVariable("MSI_SECRET");
      bool useAppService = !StringUtil.Nm(ep) && !StringUtil.Nm(sec);
      string url = useAppService ?
        ep :
        "http://169.254.169.254/metadata/identity/oauth2/token";
      ItemList2<TextPair> query = new ItemList2<TextPair>();
      query.Add(new TextPair("api-version", useAppService ? "2017-09-01" : "2018-02-01"));
      if (!StringUtil.Nm(clientId)) {
        // The client id parameter is spelled clientid for App Service and client_id for the
        // metadata endpoint.
        query.Add(new TextPair(useAppService ? "clientid" : "client_id", clientId));
      }
      string resource = settings.Dq("Resource");
      if (!StringUtil.Nm(resource)) {
        query.Add(new TextPair("resource", resource));
      }
      config.SetUrl(url + HashUtil.m(query));
      config.SetContentType("application/json");
      config.SetAcceptHeader("application/json");
      if (useAppService) {
        config.AddHeader("Secret", sec);
      } else {
        config.AddHeader("Metadata", "true");
      }
      config.SetEncodingSensitiveAttributes(true);
      config.SetSensitiveResponseAttributes("access_token,refresh_token");
      config.SetLogger(connection.GetLogger());
      MetadataRequest request = new MetadataRequest(config);
      HttpClient bn = new HttpClient();
      string response = bn.y(request, "GET");
      JsonReader reader = new JsonReader();
      reader.X(true);
      // Any exception while parsing the response or selecting access_token becomes a
      // ConnectorException with code 500.
      try {
        reader.d(response);
        reader.S("/json/access_token");
      } catch (Exception) {
        throw new ConnectorException("500", "Failed to get Managed Identities OAuth Access Token");
      }
      string accessToken = StringUtil.Nd(reader.A(), true);
      connection.SetConnectionProperty("_persist_oauthaccesstoken", accessToken);
      string expiresIn;
      if (useAppService) {
        reader.S("/json/expires_on");
        DateTime expiresOn = DateTimeParts.C(StringUtil.Nd(reader.A(), true), "MM/dd/yy HH:mm:ss zzzz").WB();
        // expires_on is an absolute time and is converted to seconds remaining. A value 30 minutes
        // after now gives 1,800,000 ms, which divided by 1000 is 1800.
        expiresIn = ((expiresOn.Ticks/TimeSpan.TicksPerMillisecond - DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond)/1000) + "";
      } else {
        reader.S("/json/expires_in");
        expiresIn = StringUtil.Nd(reader.A(), true);
      }
      connection.SetConnectionProperty("_persist_oauthexpiresin", expiresIn);
      context.hz("OAuthAccessToken", accessToken);
      context.hz("ExpiresIn", expiresIn);
      context.pY();
    }
    public string GetSecretName() {
      return null;
    }
  }
}
