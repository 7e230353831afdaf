/*
 * Updates a site group. Exec copies each non-empty input into slot 0, registers itself as parent
 * request and sends the request. SinkContext writes one row for each result it receives. SOAP
 * faults are recorded and reported as affected rows; other library exceptions are rethrown without
 * releasing the client.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal class UpdateSiteGroup: MelmeTro.MIRORELOperation,IContextReceiver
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
            soapLib.GetContentType();
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("name")))
                soapLib.SetGroupName(0, oCtx.GetInput("name", 0));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("newname")))
                soapLib.SetGroupNewName(0, oCtx.GetInput("newname", 0));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("description")))
                soapLib.SetGroupDescription(0, oCtx.GetInput("description", 0));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("ownerlogin")))
                soapLib.SetGroupOwnerLogin(0, oCtx.GetInput("ownerlogin", 0));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("defaultlogin")))
                soapLib.SetGroupDefaultLogin(0, oCtx.GetInput("defaultlogin", 0));
            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("ownertype")))
            {
                // Compared after lowercasing: user gives owner type 0, and any other value gives
                // 1.
                if(oCtx.GetInput("ownertype", 0).ToLower().Equals("user"))
                    soapLib.SetGroupOwnerType(0, 0);
                else
                    soapLib.SetGroupOwnerType(0, 1);
            }
            // Needed so that results from GetResponse reach SinkContext.
            soapLib.SetParentRequest(this);
            soapLib.GetResponse();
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
        RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
    }

    public string Info() {
        return "";
    }

    public void SinkContext(MelmeTro.MIRORELContext oCtx) {
        // The name comes from the client's slot 0, not from the result item; null becomes an empty
        // string.
        oCtx.SetOutput("name", soapLib.GetGroupName(0) ?? "");
        // An affected row is counted only when the result carries no fault string.
        if(StringUtil2.nullOrEmptyString(oCtx.GetOutputItem().GetAttr("fault.faultstring")))
            oCtx.SetOutput("@affectedrows", "1");
        oCtx.PushItem();
    }
  }
}
