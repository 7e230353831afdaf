/*
 * Updates one role definition. Exec loads it, overwrites slot 0 with each non-empty input, sends
 * the update, and echoes slot 0 back as one output row. SOAP faults are recorded and still lead to
 * that row, while other library exceptions are rethrown.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class UpdateRoleDefinition: MelmeTro.MIRORELOperation
	{
    private SharePointService soapLib;

    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        soapLib = new SharePointService();

        RequestDispatcher.setLibProperties(oCtx, soapLib);
        if(StringUtil2.UseNative())
        {
          StringUtil2.useWebRequest(oCtx, null);
          soapLib.GetPropertyValue("UsePlatformHTTPClient=true");
        }
        try
        {
            // Called before the setters, which change only fields whose input is non-empty.
            soapLib.LoadRoleDefinition();
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("name")))
                soapLib.SetRoleName(0, oCtx.GetInput("name"));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("description")))
                soapLib.SetRoleDescription(0, oCtx.GetInput("description"));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("permissions")))
                soapLib.SetRolePermissions(0, StringUtil2.parseNumber(oCtx.GetInput("permissions")));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("newname")))
                soapLib.SetRoleNewName(0, oCtx.GetInput("newname"));
            soapLib.CallUpdateRoleDefinition();
        }
        catch (SoapException wex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, wex);
            RequestDispatcher.returnAffectedRows(oCtx, wex);
        }
        catch(MelmeTro.MIRORELException rex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, rex);
            throw;
        }
        // Outputs are read back from the client's slot 0 after the update, and the row is pushed
        // before the client is released.
        oCtx.SetOutput("@affectedrows", "1");
        oCtx.SetOutput("name", soapLib.GetRoleName(0));
        oCtx.SetOutput("description", soapLib.GetRoleDescription(0));
        oCtx.SetOutput("permissions", soapLib.GetRolePermissions(0) + "");
        oCtx.PushItem();
        RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
    }

    public string Info() {
        return "";
    }
  }
}
