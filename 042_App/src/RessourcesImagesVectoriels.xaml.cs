/*
 * WPF binding converter that turns a join kind value into a vector image taken from a shared
 * resource dictionary, each kind mapped to one key; it works one way only.
 */
using System.Windows;
using System.Windows.Data;
using MyKernel.BI.BI.MyEnum;

internal sealed class JointureIconConverter : System.Windows.Data.IValueConverter
{
    public JointureIconConverter() { }
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // DependencyProperty.UnsetValue arrives while the binding has no value yet; returning null
        // shows no image instead of letting the unboxing cast below throw.
        if (value == System.Windows.DependencyProperty.UnsetValue)
            return null;
        switch ((MyKernel.BI.BI.MyEnum.EnumJointure)value)
        {
            case MyKernel.BI.BI.MyEnum.EnumJointure.Simple:
                return GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels[(object)StringDecoder.GetText(-1034653970)];
            case MyKernel.BI.BI.MyEnum.EnumJointure.Gauche:
                return GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels[(object)StringDecoder.GetText(-1034654072)];
            case MyKernel.BI.BI.MyEnum.EnumJointure.Droite:
                return GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels[(object)StringDecoder.GetText(-1034654038)];
            case MyKernel.BI.BI.MyEnum.EnumJointure.Totale:
                return GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels[(object)StringDecoder.GetText(-1034653868)];
            // An enum number outside the four handled kinds throws here.
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
    /// <summary>
    /// Binding back to the source is not supported, so this converter suits only one-way bindings.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new System.NotSupportedException();
    }
}
