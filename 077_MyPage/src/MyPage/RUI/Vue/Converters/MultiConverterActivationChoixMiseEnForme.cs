/*
 * Combines three bound values into a single boolean that turns a formatting choice on or off.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.MyEnum;

namespace MyPage.RUI.Vue.Converters;

public class MultiConverterActivationChoixMiseEnForme : IMultiValueConverter
{
   public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
   {
      // The bindings must supply values in this order: active flag, alert choice, KPI formatting.
      // An unset or mistyped value makes these casts throw.
      var dependencyPropertyEstActif = (bool)values[0];
      var enumChoixAlerte = (EnumChoixAlerte)values[1];
      var enumMiseEnFormeKpi = (EnumMiseEnFormeKPI)values[2];

      // && binds tighter than ||. The result is true for three cases: an active flag with
      // AlerteManquante, an inactive flag with AlerteNonExploitee, or MiseEnFormeReport whatever
      // the other two values are. For example, active with AlerteNonExploitee and a different
      // formatting gives false.
      if (dependencyPropertyEstActif && enumChoixAlerte == EnumChoixAlerte.AlerteManquante || !dependencyPropertyEstActif && enumChoixAlerte == EnumChoixAlerte.AlerteNonExploitee || enumMiseEnFormeKpi == EnumMiseEnFormeKPI.MiseEnFormeReport)
      {
         return true;
      }

      return false;
   }

   public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
   {
      throw new NotImplementedException();
   }
}
