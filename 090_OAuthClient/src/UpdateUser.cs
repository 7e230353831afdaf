/*
 * Updates a user's display name, login name, email and notes. Exec loads the user, overwrites slot
 * 0 with the non-empty inputs, and sends the update. The succeeded flag decides whether the
 * updated values are echoed back as a row, and only a SOAP fault whose message is
 * SoapServerException clears it. The callback methods are empty, so data passed to them is
 * ignored.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class UpdateUser: MelmeTro.MIRORELOperation,IUserCallback
	{
    private SharePointService soapLib;
    private MelmeTro.MIRORELContext context;
    /// <summary>
    /// Starts true and is cleared only in the SOAP fault handler.
    /// </summary>
    private bool succeeded = true;

    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        context = oCtx;
        soapLib = new SharePointService(this);

        RequestDispatcher.setLibProperties(oCtx, soapLib);
        if(StringUtil2.UseNative())
        {
          StringUtil2.useWebRequest(oCtx, null);
          soapLib.GetPropertyValue("UsePlatformHTTPClient=true");
        }
        try
        {
            soapLib.LoadUserInfo();
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("name")))
                soapLib.SetUserDisplayName(0, oCtx.GetInput("name"));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("loginname")))
                soapLib.SetUserLoginName(0, oCtx.GetInput("loginname"));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("email")))
                soapLib.SetUserEmail(0, oCtx.GetInput("email"));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("notes")))
                soapLib.SetUserNotes(0, oCtx.GetInput("notes"));
            soapLib.CallUpdateUser();
        }
        catch (SoapException wex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, wex);
            // Other SOAP faults still produce the output row below.
            if(StringUtil2.nullSafeEquals(StringUtil2.getMessage(wex), "SoapServerException", true))
                succeeded = false;
            RequestDispatcher.returnAffectedRows(oCtx, wex);
        }
        catch(MelmeTro.MIRORELException rex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, rex);
            throw;
        }
        if(succeeded)
        {
            oCtx.SetOutput("@affectedrows", "1");
            oCtx.SetOutput("name", soapLib.GetUserDisplayName(0));
            oCtx.SetOutput("loginname", soapLib.GetUserLoginName(0));
            // email and notes become empty strings when null; groupname just echoes the input.
            oCtx.SetOutput("email", soapLib.GetUserEmail(0) ?? "");
            oCtx.SetOutput("notes", soapLib.GetUserNotes(0) ?? "");
            oCtx.SetOutput("groupname", oCtx.GetInput("groupname") ?? "");
            oCtx.PushItem();
        }
        // Runs after success and after a SOAP fault; a rethrown exception skips it.
        RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
    }

    public string Info() {
        return "";
    }

    /// <summary>
    /// Left empty, as are the three callbacks below.
    /// </summary>
    public void AddItemField(int index, string value) {}

    public void AddListField(string name, string displayName, string type, string defaultValue, string description) {}

    public void AddSiteField(string name, bool flag, string type, string displayName, long length, string description) {}

    public void AddTaxonomyField(string name, string displayName, bool required, bool multiple, string termSetId, string sspId, string anchorId, string description) {}
  }
}
