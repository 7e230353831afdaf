/*
 * How often an update runs: manually, once, or on a schedule from daily to yearly.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumFrequenceMAJ
    {
        Manuelle,
        Unique,
        Quotidienne,
        Hebdomadaire,
        Mensuelle,
        Bimestrielle,
        Trimestrielle,
        Quadrimestrielle,    
        Semestrielle,
        Annuelle
    }
}
