using System;
using MyKernel.BI.BI.MyEnum;

namespace MyAdministrator.RUI.Enumere
{
    /// <summary>
    /// Shows the format of a CSV column (the CLR type its values are exported as) by the name of
    /// the matching field type.
    /// </summary>
    internal static class FormatageHelper
    {
        internal static string GetDescription(Type format)
        {
            return (format == typeof(bool) ? EnumChamp.Booleen : EnumChamp.Texte).GetLibelle();
        }
    }
}
