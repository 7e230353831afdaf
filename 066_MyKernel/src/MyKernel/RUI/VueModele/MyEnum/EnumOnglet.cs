/*
 * Eighteen tab identifiers, from General to OnglSansSousTotalATous. Values follow declaration
 * order from 0, so reordering changes the stored numbers.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumOnglet
{
    General,
    Affichage,
    MiseEnPageTableau,
    MiseEnPageListing,
    MiseEnPage,
    MasqueAffichage,
    Graphique,
    Jauge,
    Avanced,
    TotauxListing,
    TotauxLigne,
    TotauxColonne,
    Conception,
    ExtendedPropertiesGraphique,
    Formater,
    Listing,
    OnglSansSousTotalATA,
    OnglSansSousTotalATous
}
