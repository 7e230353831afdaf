/*
 * Maps the state of an embedded request to a colour for a WPF binding: each known ConnexionResult
 * value gets its own colour, and the converter works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Dialogs;
using GalroVik.RUI.Vue.Resources;

namespace MyPage.RUI.Vue.Converters;

public sealed class ConverterEtatRequeteEmbeddedToColor : IValueConverter
{
   public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
   {
      // A null value or any value that is not a ConnexionResult gets the pure white resource
      // instead of an exception.
      if (value is not ConnexionResult request)
      {
         return Couleurs.BlancPur;
      }

      // An enum value not listed here, including one added to ConnexionResult later, falls through
      // to a new hot pink brush.
      return request switch
      {
         ConnexionResult.EnCours => Couleurs.GrisEB,
         ConnexionResult.RetourOk => Couleurs.VertSuccesAdministrator,
         ConnexionResult.RetourErreur or ConnexionResult.EchecConnexion => Couleurs.RougeErreurAdministrator,
         _ => new SolidColorBrush(Colors.HotPink)
      };
   }

   public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
   {
      // ConvertBack is never meant to be used, so bindings must stay one-way.
      throw new NotImplementedException();
   }
}
