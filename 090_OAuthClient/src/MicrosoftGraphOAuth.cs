/*
 * Supplies Azure auth settings for Microsoft Graph and handles service command callbacks.
 * BuildItem sets endpoint version 2.0, the callback flag and a scope chosen from grant type, auth
 * scheme, scope input and authType; the getters return the resource, redirect value and
 * authorization endpoint. CommandBlock decides whether to accept a server certificate and records
 * it, and CommandTriple forwards messages to the connection's logger; the other command callbacks
 * do nothing.
 */
namespace OAuthClient
{
  using System;
  using EvdeFen.Sql;
  using MelmeTro;

  internal class MicrosoftGraphOAuth : AzureAuthBase, IServiceCommands
  {
    /// <summary>
    /// A static list of 34 user property names, open to subclasses through protected internal
    /// access.
    /// </summary>
    protected internal static string[] ReservedFields = new string[34]
    {
      "ParentReference",
      "serviceProvisioningErrors",
      "authorizationInfo_certificateUserIds",
      "interests",
      "pastProjects",
      "responsibilities",
      "schools",
      "skills",
      "aboutMe",
      "birthday",
      "deviceEnrollmentLimit",
      "mailboxSettings",
      "mySite",
      "preferredName",
      "hireDate",
      "ageGroup",
      "assignedLicenses",
      "assignedPlans",
      "consentProvidedForMinor",
      "creationType",
      "customSecurityAttributes",
      "externalUserState",
      "externalUserStateChangeDateTime",
      "faxNumber",
      "legalAgeGroupClassification",
      "licenseAssignmentStates",
      "passwordPolicies",
      "passwordProfile",
      "preferredDataLocation",
      "provisionedPlans",
      "proxyAddresses",
      "showInAddressList",
      "signInSessionsValidFromDateTime",
      "usageLocation"
    };
    public object progressState;
    protected internal byte[] tokenBytes;
    protected internal MIRORELContext context;
    protected internal IConnection connection;
    /// <summary>
    /// CommandBlock checks IsLogOpen on certStore to choose between validating and logging; the
    /// default is NoOpSslValidator.Instance.
    /// </summary>
    public ILogWriter certStore = NoOpSslValidator.Instance;
    private string authType = "AuthURL";

    public MicrosoftGraphOAuth()
    {
    }

    public MicrosoftGraphOAuth(string authType) => this.authType = authType;

    public override MIRORELItem BuildItem(MIRORELContext context)
    {
      MIRORELItem mirorelItem = base.BuildItem(context);
      IDataConnection connection = (IDataConnection) context.GetObject("connection");
      string connectionProperty = connection.GetConnectionProperty("oauthgranttype");
      mirorelItem.SetAttr("useEvdeFenCallback", "true");
      mirorelItem.SetAttr("oauthendpointversion", "2.0");
      // The CLIENT grant type or either service principal scheme selects the .default scope.
      // Otherwise a scope is set only when Tk holds for the scope input: files.readwrite.all for
      // AdminAuthURL, with offline_access added for other types.
      if (!StringUtil2.Tk(connectionProperty) && StringUtil2.kC(connectionProperty, "CLIENT") || (StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "azureServicePrincipal") || StringUtil2.kC(connection.GetConnectionProperty("authscheme"), "azureServicePrincipalcert")))
        mirorelItem.SetAttr("scope", "https://graph.microsoft.com/.default");
      else if (StringUtil2.Tk(context.GetInput("scope")) && StringUtil2.kC(this.authType, "AdminAuthURL"))
        mirorelItem.SetAttr("scope", "https://graph.microsoft.com/files.readwrite.all");
      else if (StringUtil2.Tk(context.GetInput("scope")))
        mirorelItem.SetAttr("scope", "offline_access https://graph.microsoft.com/files.readwrite.all");
      return mirorelItem;
    }

    public override string GetRedirectUrl() => "w4ser4Iv0so8ij2rLG8UnhkIgTMLpwK0g3la2xtykUlMVhzsCuYzjuUIlkkOi3eh";

    public override string GetAuthorizationEndpoint() => "6XlSg7Vb5EOUp09GxgMLF/LArIpXHF+M4sRCU07HqK6qMRfVsG9X5tunq0uPofjU";

    public override string GetResource() => "https://graph.microsoft.com/";

    public void CommandBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept)
    {
      // Validation runs while certStore's log is closed and accept[0] is still false.
      // ValidateContext's answer is written back into accept[0] and the certificate is kept in
      // tokenBytes; otherwise TryLogCertificate receives the sslcert input. Exceptions in either
      // branch are caught, so a failed validation leaves accept[0] unchanged.
      if (!this.certStore.IsLogOpen() && !accept[0])
      {
        try
        {
          accept[0] = CertificateValidator.ValidateContext(this.context, certificate, accept[0]);
          this.tokenBytes = certificate;
        }
        catch (Exception ex)
        {
        }
      }
      else
      {
        try
        {
          CertificateValidator.TryLogCertificate(this.context, this.context.GetInput("sslcert"), certificate, accept[0]);
        }
        catch (Exception ex)
        {
        }
      }
      try
      {
        // WriteLog runs on both paths with the logger, certificate, progressState and the accept
        // array; its exceptions are ignored as well.
        this.certStore.WriteLog((ILogger) this.context.GetObject("logger"), certificate, this.progressState, accept);
      }
      catch (Exception ex)
      {
      }
    }

    public void ExecuteCommand(string command, string target, string source, int port, string user, string password)
    {
    }

    public void CommandStatus(int status)
    {
    }

    public void CommandArgument(int index, string value)
    {
    }

    public void CommandFlags(int index, int count, bool[] flags)
    {
    }

    public void CommandPair(string name, string value)
    {
    }

    public void CommandTriple(int level, string message, string detail)
    {
      // Nothing is logged until connection is set; the value from gi is mapped through ToLogLevel,
      // and yi's result labels the Http category.
      if (this.connection == null)
        return;
      this.connection.GetLogger().Log(MicrosoftGraphOAuth.ToLogLevel(this.connection.gi()), (ILogModule) LogCategory.Http.WithLabel(this.connection.yi()), message);
    }

    public void CommandRange(int kind, long offset, long length, int count)
    {
    }

    public void CommandFull(string a, string b, string c, string d, int e, string f, string g, long h, string i, bool j)
    {
    }

    public void CommandName(string name)
    {
    }

    public void CommandCode(int code)
    {
    }

    public void CommandChunk(int kind, long offset, int length, byte[] data)
    {
    }

    /// <summary>
    /// Maps 1 or below to 0, 2 to 1, 3 to 2, and 4 or higher to 3; so 0 gives 0 and 5 gives 3.
    /// </summary>
    private static int ToLogLevel(int level)
    {
      if (level <= 1)
        return 0;
      if (level == 2)
        return 1;
      return level != 3 ? 3 : 2;
    }
  }
}
