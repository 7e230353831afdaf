/*
 * Maps an element's authorization for one user column to one of seven vector images, for use in a
 * multi-binding. Convert reads the authorization and the override state for the column's user,
 * then picks the matching image. The reverse conversion is not supported.
 */
using System;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.VueModele;
using MyKernel.BI.Securite.Enum;

internal sealed class AutorisationImageConverter : IMultiValueConverter
{
    /// <summary>
    /// The images are looked up once from the vector resource dictionary when the type is first
    /// used, and every conversion shares them.
    /// </summary>
    private static readonly object Uninit = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationUninit"];
    private static readonly object Interdit = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationInterdit"];
    private static readonly object PasDAcces = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationPasDaccesAChanger"];
    private static readonly object Lecture = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationLecture"];
    private static readonly object Autorise = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationAutorise"];
    private static readonly object AutoriseRH = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationAutoriseHeriteSurchargee"];
    private static readonly object AutoriseH = ResourceImagesVectorielles.DictionaryVectoriels["ImageAutorisationAutoriseHerite"];

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any missing or wrongly typed binding value yields null, so the cell shows no image
        // instead of failing.
        if (values == null || values.Length < 2)
        {
            return null;
        }
        if (values[0] is not ElementAvecAutorisationsBaseVM elementAvecAutorisationsBaseVm)
        {
            return null;
        }
        if (values[1] is not ColonneAutorisationVM colonneAutorisationVm)
        {
            return null;
        }
        EnumAutorisation ea = elementAvecAutorisationsBaseVm.GetAutorisation(colonneAutorisationVm.UtilisateurBaseVm);
        bool isheriteSurchargee = elementAvecAutorisationsBaseVm.IsSurcharge(colonneAutorisationVm.UtilisateurBaseVm);

        // The override flag switches each case except Uninitialisee to an alternate image. For
        // example, Lecture with IsSurcharge true gives AutoriseRH, and without the override it
        // gives PasDAcces. Values outside the four handled ones throw.
        switch (ea)
        {
            case EnumAutorisation.Uninitialisee:
                {
                    return Uninit;
                }
            case EnumAutorisation.Interdit:
                {
                    return isheriteSurchargee ? Autorise : Interdit;
                }
            case EnumAutorisation.Lecture:
                {
                    return isheriteSurchargee ? AutoriseRH : PasDAcces;
                }
            case EnumAutorisation.CompletPartiel:
                {
                    return isheriteSurchargee ? AutoriseH : Lecture;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException("value", values,"Autorisation non implémenté");
                }
        }
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only one-way binding is possible with this converter.
        throw new NotSupportedException();
    }
}
