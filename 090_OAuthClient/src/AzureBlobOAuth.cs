/*
 * Adapts the shared OAuth base class to a storage-account connection. HandleConnection runs the
 * base handling and then, depending on the SharedAccessSignature value, adds sig to the item's
 * sensitive URL parameters. ApplyAuthSettings switches to the authorization-code flow with
 * built-in client values for the AzureAD scheme before the base applies its settings.
 * ReleaseConnection copies the storage properties and the signature onto the item.
 */
namespace OAuthClient
{
  using System;
  using EvdeFen.Sql;
  using MelmeTro;

  internal class AzureBlobOAuth : SharePointOAuthBase
  {
    public override void HandleConnection(MIRORELContext context, IDataConnection connection, MIRORELItem item)
    {
      base.HandleConnection(context, connection, item);
      // The SharedAccessSignature value from the item and the connection decides this. When Tk
      // rejects it, sig joins the comma list of sensitive URL parameters: if Tk holds for the
      // stored list it becomes just sig, otherwise ",sig" is appended, so "token" becomes
      // "token,sig".
      if (!StringUtil2.Tk(StringUtil2.kq(item.GetAttr("SharedAccessSignature"), connection.GetConnectionProperty("SharedAccessSignature"))))
      {
        string attr = item.GetAttr("sensitiveurlparams");
        item.SetAttr("sensitiveurlparams", StringUtil2.Tk(attr) ? "sig" : attr + ",sig");
      }
    }

    public override void ApplyAuthSettings()
    {
      // The AzureAD values are assigned before the base call so that call sees them; other schemes
      // reach the base with Flow and the client fields untouched.
      if (StringUtil2.kC(this.Connection.GetConnectionProperty("AuthScheme"), "AzureAD"))
      {
        this.Flow = SharePointOAuthBase.OAuthFlow.AuthorizationCode;
        this.ClientId = "VREHtfbbca+Lnl647zvAqSLHOhZQt8/x3L2uusAH0dNH3QmFhbAwMscvWzLJONg6";
        this.ClientSecret = "nfa+boxYCYFhg6Alz9lQCifN8NKaWJK4rMLTCr51ce3iAAkKeN3Q3srru9oDtiaF";
        this.UseEvdeFenCallback = true;
      }
      base.ApplyAuthSettings();
    }

    public override void ReleaseConnection()
    {
      this.ApplyProperty("Directory");
      this.ApplyProperty("ChunkSize");
      this.ApplyProperty("MaxThreads");
      this.ApplyProperty("IncludeSubDirectories");
      this.ApplyProperty("Account", true);
      this.ApplyProperty("AccessKey");
      this.ApplyProperty("FileSystem");
      // AzureEnvironment is applied with a string built by Lx from a comma and the five
      // environment names.
      this.ApplyProperty("AzureEnvironment", StringUtil2.Lx(",", new string[5]
      {
        "GLOBAL",
        "CHINA",
        "USGOVT",
        "USGOVTDOD",
        "GERMANY"
      }));
      if (!StringUtil2.Tk(this.Connection.GetConnectionProperty("SharedAccessSignature")))
      {
        string signature = this.Connection.GetConnectionProperty("SharedAccessSignature");
        // A signature beginning with ? is first passed through StringHelper.S with argument 1
        // before it is stored on the item.
        if (signature.StartsWith("?"))
          signature = StringHelper.S(signature, 1);
        this.Item.SetAttr("SharedAccessSignature", signature);
      }
    }
  }
}
