/*
 * A multi-binding converter that asks an authorisation tree element for its tooltip for a given
 * column. Any other input gives an empty string.
 */
using System;
using MyKernel.RUI.VueModele;

internal sealed class ToolTipElementConverter : System.Windows.Data.IMultiValueConverter
{
  public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    // Exactly two bound values are expected, in the order element then column. Any other count
    // yields an empty tooltip.
    if ((value != null) && (value.Length == 2))
    {
      if (value[0] is ElementAvecAutorisationsBaseVM currentchamp)
      {
        if (value[1] is ColonneAutorisationVM autorisationVM)
        {
          return currentchamp.ToolTipElement(autorisationVM);
        }
        else
        {
          return string.Empty;
        }
      }
    }
    return string.Empty;
  }

  public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    // Conversion runs one way only.
    throw new NotSupportedException();
  }
}
