/*
 * Sort kinds, stored by number starting from Aucun at 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTri
    {
        Aucun = 0,
        Croissant = 1,
        Decroissant = 2,
        FixerValeur = 3,
        Indicateur = 4,
        FixerZone = 5,
        // named by Champ (tri hérité), appended
        DecroissantSansValeur,
        /// <summary>
        /// DecroissantSansValeur implicitly takes 6 after FixerZone 5, so the explicit 7 here
        /// leaves no gap and no duplicate.
        /// </summary>
        AgregationCroisee = 7,
        IndicateurAlphanumerique = 8,
        TCroissantNonEditable = 9
    }
}
