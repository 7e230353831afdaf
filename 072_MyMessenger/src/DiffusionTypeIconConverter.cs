/*
 * Maps a diffusion type to its vector icon in the shared image dictionary, for WPF bindings.
 * Conversion runs one way only, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.MyEnum;

internal sealed class DiffusionTypeIconConverter : System.Windows.Data.IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    // An unset dependency property yields null, so the binding shows no icon instead of failing
    // the cast below.
    if (value == DependencyProperty.UnsetValue)
    {
      return null;
    }
    // The cast throws when value is null or not an EnumTypeDiffusion. Aucun and any unlisted type
    // both fall back to the generic Diffusion icon.
    switch ((EnumTypeDiffusion)value)
    {
      case EnumTypeDiffusion.Aucun:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.Diffusion.ToString()];
      case EnumTypeDiffusion.Messenger:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.Messenger.ToString()];
      case EnumTypeDiffusion.Exchange:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.Exchange.ToString()];
      case EnumTypeDiffusion.ReseauInterne:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.ReseauInterneCircleDark.ToString()];
      case EnumTypeDiffusion.PointDePartage:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.PointDePartageCircleDark.ToString()];
      case EnumTypeDiffusion.FTP:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.ServeurFTP.ToString()];
      default:
        return ResourceImagesVectorielles.DictionaryVectoriels[ResourceImageVectorielle.Diffusion.ToString()];
    }
  }

  public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
