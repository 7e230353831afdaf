/*
 * Gives the translated label for each ETL loading mode and tells whether a mode counts as without
 * ETL; both throw InterneException on an undeclared value.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper de <see cref="EnumChargementETL"/>.
/// </summary>
public static class EnumChargementHelper
{
    public static string GetLibelle(this EnumChargementETL chargementETL)
    {
        // AvecETL is shown with the yes resource and SansETL with the no resource.
        return chargementETL switch
        {
            EnumChargementETL.Automatique => Traduction.rs_Automatique,
            EnumChargementETL.AvecETL => Traduction.rs_Oui,
            EnumChargementETL.SansETL => Traduction.rs_No,
            _ => throw new InterneException("autre cas non prévu")
        };
    }

    /// <summary>
    /// Indique la valeur correspond au sans ETL.
    /// </summary>
    internal static bool IsSansEtl(this EnumChargementETL chargementETL)
    {
        // Automatique is treated like SansETL, so only AvecETL returns false.
        return chargementETL switch
        {
            EnumChargementETL.Automatique => true,
            EnumChargementETL.AvecETL => false,
            EnumChargementETL.SansETL => true,
            _ => throw new InterneException("autre cas non prévu"),
        };
    }
}
