/*
 * WPF binding converter that turns a destination field view model into a label: the sub-query
 * formula name in the field's language, inserted into either the apply wording or the remove
 * wording.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyTranslation.FW;

internal sealed class FormuleLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        ChampDestinationVM champDestinationVM = value as ChampDestinationVM;
        // The converter parameter must be a boxed bool; true picks the apply wording, false the
        // remove one.
        bool isPlus = (bool)parameter;

        if (champDestinationVM != null)
        {
            string formule = FormuleBIHelper.GetNomFormule(EnumFormule.SousRequete, champDestinationVM.Langue);

            return string.Format(isPlus ? Traduction.rs_AppliquerFonction : Traduction.rs_RetirerFonction, formule);
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
