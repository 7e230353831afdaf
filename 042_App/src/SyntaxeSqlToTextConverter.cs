/*
 * Turns a nullable SQL syntax value from a binding into display text through SqlSyntaxFormatter.
 * Null stays null, and the reverse conversion always yields null.
 */
using System.Windows.Data;
using MyKernel.BI.BI.MyEnum;

/// <summary>
///     Convertit une syntaxe SQL en texte
/// </summary>
internal sealed class SyntaxeSqlToTextConverter : IValueConverter
{
    #region Methodes

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A value of another type, such as a string, makes this unboxing cast throw
        // InvalidCastException.
        EnumSyntaxeSQL? syntaxe = (EnumSyntaxeSQL?)value;
        if (!syntaxe.HasValue)
        {
            return null;
        }

        return SqlSyntaxFormatter.Format(syntaxe.GetValueOrDefault());
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }

    #endregion
}
