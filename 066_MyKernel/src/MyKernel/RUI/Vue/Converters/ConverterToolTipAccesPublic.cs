/*
 * Builds the tooltip text for a public access right. Read and modify rights give a translated
 * label followed by the lowercased right. No right, owner, unset or non-enum values give null, so
 * no tooltip is shown.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

/// <summary>
/// Renvoi la tooltip d'un droit d'accès public
/// </summary>
public sealed class ConverterToolTipAccesPublic:IValueConverter
{
    #region Constructeurs

    public ConverterToolTipAccesPublic()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == DependencyProperty.UnsetValue || value is not EnumDroit enumeration)
            return null;
        string toolTipString = Traduction.rs_AutorisationsUtilisateurs + " : ";

        switch (enumeration)
        {
            // ReSharper disable ArrangeStaticMemberQualifier
            case EnumDroit.Aucun:
                return null;
            case EnumDroit.Lecture:
                // ToLower here uses the current culture.
                return toolTipString + Traduction.rs_AccesPublicEnLecture.ToLower();
            case EnumDroit.Modification:
                return toolTipString + Traduction.rs_AccesPublicEnModification.ToLower();
            case EnumDroit.Proprietaire:
                return null;
            default:
                // Thrown for any EnumDroit value not listed above.
                throw new ArgumentOutOfRangeException();
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
