using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Helper;

/// <summary>
/// The type test that 035's ReportCenter.GetChampCondition calls: the field of a condition
/// report that holds the condition is its boolean field.
/// </summary>
public static partial class TypeChampHelper
{
    public static bool IsBoolRapportCondition(EnumChamp type) => type == EnumChamp.Booleen;
}
