/*
 * How data is selected; FeuilleOuZone is an alias that shares Feuille's value 2.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumSelectionDonnee
    {
        CheminCellules,
        NumeroFeuille,
        Feuille,
        FeuilleOuZone = Feuille
    }
}
