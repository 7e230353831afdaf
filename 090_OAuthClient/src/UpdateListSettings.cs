/*
 * Applies list settings one property at a time. Twelve optional inputs are mapped by index to list
 * property names, and each non-empty one is sent in its own update call. Any exception is recorded
 * and reported as affected rows, and the Success row is pushed afterwards either way.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal class UpdateListSettings: MelmeTro.MIRORELOperation
	{
    /// <summary>
    /// Must stay index-aligned with settingNames: input i is sent as property i.
    /// </summary>
    private static readonly string[] settingInputs = {
        "allowmultiresponses", "description", "direction", "enableassignedtoemail",
        "enableattachments", "enablemoderation", "enableversioning", "hidden",
        "multipledatalist", "ordered", "showuser", "title"
    };

    private static readonly string[] settingNames = {
        "AllowMultiResponses", "Description", "Direction", "EnableAssignedToEmail",
        "EnableAttachments", "EnableModeration", "EnableVersioning", "Hidden",
        "MultipleDataList", "Ordered", "ShowUser", "Title"
    };

    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        ListManagementClient soapLib = new ListManagementClient(this);

        RequestDispatcher.setLibProperties(oCtx, soapLib);
        if(StringUtil2.UseNative())
        {
          StringUtil2.useWebRequest(oCtx, null);
          soapLib.GetPropertyValue("UsePlatformHTTPClient=true");
        }
        string listName = oCtx.GetInput("list");
        try
        {
            for(int i = 0; i < settingInputs.Length; i++)
            {
                string value = oCtx.GetInput(settingInputs[i]);
                if(!StringUtil2.nullOrEmptyString(value))
                {
                    soapLib.UpdateListProperty(listName, settingNames[i], value);
                    // the last setting is released together with the final release below
                    if(i < settingInputs.Length - 1)
                        RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
                }
            }
            // Also runs when no setting input was given.
            RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
        }
        catch (System.Exception ex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, ex);
            RequestDispatcher.returnAffectedRows(oCtx, ex);
        }
        oCtx.SetOutput("Success", "true");
        oCtx.PushItem();
    }

    public string Info() {
        return "";
    }
  }
}
