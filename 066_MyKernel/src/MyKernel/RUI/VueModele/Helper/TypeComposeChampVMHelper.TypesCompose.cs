using MyKernel.RUI.VueModele.MyEnum;

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// Helper des types de composé
    /// </summary>
    public static partial class TypeComposeChampVMHelper
    {
        /// <summary>
        /// Enumere les différents champs de type composé
        /// </summary>
        /// <returns>Retourne l'énumération sur les différents typeComposeChampVM</returns>
        public static IEnumerable<EnumTypeComposeChampVM> EnumererTypesCompose()
        {
            // Fixed list in display order; a new composite type must be added here to be offered.
            yield return EnumTypeComposeChampVM.Texte;
            yield return EnumTypeComposeChampVM.Entier;
            yield return EnumTypeComposeChampVM.Decimal;
            yield return EnumTypeComposeChampVM.Date;
            yield return EnumTypeComposeChampVM.Heure;
            yield return EnumTypeComposeChampVM.DateHeure;
            yield return EnumTypeComposeChampVM.Booleen;
            yield return EnumTypeComposeChampVM.Localisation;
        }
    }
}
