using MyCore.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// Helper pour l'énumération <see cref="EnumFonction"/>.
/// </summary>
public static class EnumFonctionHelper
{
    /// <summary>
    /// Retourne <c>True</c> si la fonction accepte uniquement l'agrégation <see cref="EnumAgregation.Aucune"/>.
    /// Retourne <c>False</c> sinon.
    /// </summary>
    /// <returns> <c>True</c> si la fonction accepte uniquement l'agrégation <see cref="EnumAgregation.Aucune"/>.
    /// Retourne <c>False</c> sinon.</returns>
    public static bool IsAccepteAgregationAucune(this EnumFonction fonction)
    {
        // These functions accept only the Aucune aggregation, and every other function returns
        // false.
        return fonction.IsIn(
            EnumFonction.Ligne,
            EnumFonction.Colonne,
            EnumFonction.Listing,
            EnumFonction.Rupture,
            EnumFonction.Liste,
            EnumFonction.Invite,
            EnumFonction.Segment);
    }
}
