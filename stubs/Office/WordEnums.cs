// Stand-in for the Word interop enums (Microsoft.Office.Interop.Word): the members that the add-ins and Office wrappers name.
namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsMessageBox = -2, wdAlertsAll = -1 }
}
