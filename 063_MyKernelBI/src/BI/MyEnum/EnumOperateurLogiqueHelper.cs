/*
 * Maps the logical operators Or and And to a translated label and, internally, to the matching
 * EnumFormule operator; both throw InterneException on any other value.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumOperateurLogiqueHelper
{
    public static string GetLibelle(this EnumOperateurLogique operateur)
    {
        return operateur switch
        {
            EnumOperateurLogique.Or => Traduction.rs_Ou,
            EnumOperateurLogique.And => Traduction.rs_Et,
            _ => throw new InterneException("Autre cas non prévu")
        };
    }

    /// <summary>
    /// Unlike GetLibelle, the exception message here comes from a translated resource.
    /// </summary>
    internal static EnumFormule ToFormule(this EnumOperateurLogique operateur)
    {
        return operateur switch
        {
            EnumOperateurLogique.Or => EnumFormule.Or,
            EnumOperateurLogique.And => EnumFormule.And,
            _ => throw new InterneException(Traduction.rs_CasNonPrevu),
        };
    }
}
