/*
 * One-way WPF converter that maps a project tree node to its vector icon. Folders and connections
 * each get their own entry from the shared vector resource dictionary.
 */
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;
using System.Globalization;
using System.Windows.Data;

internal sealed class ProjetItemIconConverter : IValueConverter
{
    public ProjetItemIconConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A binding passes UnsetValue while it has no value yet, so null is returned here instead
        // of attempting the cast.
        if (value == System.Windows.DependencyProperty.UnsetValue)
        {
            return null;
        }
        // The value must be a NommableValeurArbreVM<ItemProjetBase>; anything else fails this
        // cast.
        ItemProjetBase itemProjetBase = ((NommableValeurArbreVM<ItemProjetBase>)value).Valeur;
        EnumItemProjetType itemProjetType = itemProjetBase.ItemProjetType;
        switch (itemProjetType)
        {
            case EnumItemProjetType.Dossier:
                return ResourceImagesVectorielles.DictionaryVectoriels["IconDossierKey"];
            case EnumItemProjetType.Connexion:
                return ResourceImagesVectorielles.DictionaryVectoriels["IconConnexionKey"];
            default:
                // Every item type other than folder and connection, models included, has no icon
                // here and throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Converting an icon back to a tree node is not supported.
        throw new NotSupportedException();
    }
}
