/*
 * Two categories of report field, ChampReport and ChampReportCenter.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumCategorieChampReport
{
    ChampReport,
    ChampReportCenter
}
