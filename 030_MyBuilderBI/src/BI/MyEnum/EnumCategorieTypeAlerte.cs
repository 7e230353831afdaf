/*
 * Two categories of alert type, AlerteReport and AlerteReportCenter.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumCategorieTypeAlerte
{
    AlerteReport,
    AlerteReportCenter
}
