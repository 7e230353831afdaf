/*
 * Turns a report type into the vector pictogram for that type, taken from the shared image
 * dictionary, for a one-way WPF binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.RUI.Vue.Resources;

namespace MyPage.RUI.Vue.Converters;

public sealed class ConverterTypeReportToPictogramme : IValueConverter
{
   public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
   {
      // An unset binding value or any value of another type yields null, so the target shows no
      // image.
      if (value != DependencyProperty.UnsetValue && value is EnumTypeReportVM enumTypeReportVM)
      {
         // The helper turns the report type into the key that is then looked up in the dictionary.
         return ResourceImagesVectorielles.DictionaryVectoriels[TypeReportVMHelper.GetPictogramme(enumTypeReportVM)];
      }

      return null;
   }

   public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
   {
      throw new NotImplementedException();
   }
}
