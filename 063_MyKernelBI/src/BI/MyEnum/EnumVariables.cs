/*
 * Named variables, from element and user names to date parts, links and a server folder. Values
 * are implicit, so new members go at the end.
 */
using MyKernel.BI.Execution;

namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumVariables
    {
        ElementName, // (Center)
        FirstName,
        LastName,
        User,
        FileName,
        Logs,
        Errors,
        Date,
        Month,
        Year,
        Week,
        Week_WW,
        WeekOfTheMonth,
        Time,
        DriveLink,
        Day,
        DossierServeur,
        LinkCenterBE,           //(CenterBE)
        VersionCenterBE
    }
}
