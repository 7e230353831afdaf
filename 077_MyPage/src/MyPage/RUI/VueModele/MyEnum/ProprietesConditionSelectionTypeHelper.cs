/*
 * Turns each condition selection type into its translated label for display.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele.MyEnum
{
    /// <summary>
    /// Classe d'extension des types de sélection des conditions
    /// </summary>
    public static class ProprietesConditionSelectionTypeHelper
    {
        /// <summary>
        /// Retourne le libelle du Selecteur
        /// </summary>
        public static string GetLibelle(this EnumProprietesConditionSelectionType type)
        {
            // Only Multiple, Unique and UniqueTout have a label. Any other value, such as an
            // integer cast to the enum that matches no member, throws an InterneException carrying
            // the enum's type name.
            switch (type)
            {
                case EnumProprietesConditionSelectionType.Multiple:
                    return Traduction.rs_SelectionMultiple;
                case EnumProprietesConditionSelectionType.Unique:
                    return Traduction.rs_SelectionUnique;
                case EnumProprietesConditionSelectionType.UniqueTout:
                    return Traduction.rs_SelectionUniqueAvecTout;
                default:
                    throw new InterneException(nameof(EnumProprietesConditionSelectionType));
            }
        }
    }
}
