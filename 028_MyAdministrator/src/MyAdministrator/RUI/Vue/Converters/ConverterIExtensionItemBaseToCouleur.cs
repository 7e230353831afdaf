/*
 * Chooses a brush for an extension item in the view. Only model items that carry a loading type
 * get a state-specific colour from CouleursItemsHelper. Every other case gets the neutral
 * Couleurs.Gris5 brush. The converter is one-way: ConvertBack throws.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.Helper;

namespace MyAdministrator.RUI.Vue.Converters;

public sealed class ConverterIExtensionItemBaseToCouleur : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // This default is returned in every branch except the one for a model with a loading type.
        SolidColorBrush solidColorBrush = Couleurs.Gris5;
        // DependencyProperty.UnsetValue arrives while a binding has not resolved yet. It is
        // answered with the neutral brush.
        if (value == DependencyProperty.UnsetValue)
        {
            return solidColorBrush;
        }

        if (value is not IExtensionItemBaseVM iExtensionItemBaseVM)
        {
            return solidColorBrush;
        }

        // Both conditions are required. A model whose ModeleTypeChargement is null keeps the
        // neutral brush, so .Value below cannot throw.
        if (iExtensionItemBaseVM.TypeItem == EnumTypeItemExtensionVM.Modele && iExtensionItemBaseVM.ModeleTypeChargement.HasValue)
        {
            return CouleursItemsHelper.GetEtatChargementCouleur(iExtensionItemBaseVM.ModeleTypeChargement.Value);
        }

        return solidColorBrush;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
