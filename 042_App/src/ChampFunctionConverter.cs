/*
 * Turns a destination field view model into a label for applying or removing a function, chosen by
 * the boolean binding parameter. Any other value gives null, and converting back is not supported,
 * so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using MyData.RUI.VueModele;

using MyTranslation.FW;

internal sealed class ChampFunctionConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    ChampDestinationVM champ = value as ChampDestinationVM;
    // The parameter is unboxed before the null check, so a null or non-bool parameter throws even
    // when value is not a ChampDestinationVM.
    bool appliquer = (bool)parameter;
    if (champ != null)
    {
      if (appliquer)
        return string.Format(Traduction.rs_AppliquerFonction, StringDecoder.GetText(-1034664113));
      return string.Format(Traduction.rs_RetirerFonction, StringDecoder.GetText(-1034664113));
    }
    // Values that are not ChampDestinationVM, including null, give no label.
    return null;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
