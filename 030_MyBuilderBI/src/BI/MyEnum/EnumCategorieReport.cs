/*
 * Report categories, returned from a key by IManagerReport.GetEnumCategorieReport.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumCategorieReport
{
    ReportBuilder,
    ReportCenter,
    ReportKPI,
    ReportTexte
}
