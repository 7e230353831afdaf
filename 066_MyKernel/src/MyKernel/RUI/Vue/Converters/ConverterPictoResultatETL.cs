/*
 * Maps an ETL result enum value to a vector image taken from
 * ResourceImagesVectorielles.DictionaryVectoriels. The constructor supplies three resource keys,
 * one each for the OK, error and problem outcomes. Any other value uses a fixed key.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.Classe;

/// <summary>
/// Converter du picto en fonction du résultat de l'ETL
/// </summary>
public sealed class ConverterPictoResultatETL:IValueConverter
{

    #region Fields

    private readonly string _NomPictoOk;
    private readonly string _NomPictoErreur;
    private readonly string _NomPictoLitigeExecution;


    #endregion

    #region Constructeurs

    /// <summary>
    /// The third key is the one returned for EnumResultatLog.Problem.
    /// </summary>
    public ConverterPictoResultatETL(string nomPictoOk, string nomPictoErreur, string nomPictoProbleme) 
    {
        _NomPictoOk = nomPictoOk;
        _NomPictoErreur = nomPictoErreur;
        _NomPictoLitigeExecution = nomPictoProbleme;
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // An unset binding source returns null before the enum cast is reached, since that cast
        // would throw on a non-enum value.
        if (value == DependencyProperty.UnsetValue)
            return null;

        switch ((EnumResultatLog)value)
        {
            case EnumResultatLog.OK:
                return ResourceImagesVectorielles.DictionaryVectoriels[_NomPictoOk];
            case EnumResultatLog.Error:
                return ResourceImagesVectorielles.DictionaryVectoriels[_NomPictoErreur];
            case EnumResultatLog.Problem:
                return ResourceImagesVectorielles.DictionaryVectoriels[_NomPictoLitigeExecution];
            default:
                // Any other enum value falls back to the fixed Image_Inconnu key.
                return ResourceImagesVectorielles.DictionaryVectoriels["Image_Inconnu"];
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
