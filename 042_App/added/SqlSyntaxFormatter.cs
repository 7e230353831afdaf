using System.Reflection;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

/// <summary>
/// An SQL syntax entry's label: the translation that bears the entry's name (rs_DelimTexteG, rs_FormatDate, ...), else
/// the entry's own name.
/// </summary>
internal static class SqlSyntaxFormatter
{
    internal static string Format(EnumSyntaxeSQL syntaxe) =>
        typeof(Traduction).GetProperty("rs_" + syntaxe, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string ?? syntaxe.ToString();
}
