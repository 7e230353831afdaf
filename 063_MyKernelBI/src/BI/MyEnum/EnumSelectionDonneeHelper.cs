/*
 * Gives translated labels for the two ways of selecting data, by cell path or by sheet number, and
 * the list of those choices.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumSelectionDonneeHelper
{
    #region Public

    public static string GetLibelle(this EnumSelectionDonnee enumSelection)
    {
        switch (enumSelection)
        {
            case EnumSelectionDonnee.CheminCellules:
                return Traduction.rs_CheminCellules;

            case EnumSelectionDonnee.NumeroFeuille:
                return Traduction.rs_SelectionFeuille;

            default:
                throw new ArgumentOutOfRangeException(nameof(enumSelection));
        }
    }

    /// <summary>
    /// Returns a new list on every call, in the order CheminCellules then NumeroFeuille, so a
    /// caller that changes it does not affect later calls.
    /// </summary>
    public static List<EnumSelectionDonnee> GetChoix()
        => new List<EnumSelectionDonnee> { EnumSelectionDonnee.CheminCellules, EnumSelectionDonnee.NumeroFeuille };

    #endregion
}
