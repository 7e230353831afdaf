/*
 * Maps each destination type to a short or a full translated label; both methods throw
 * InterneException for any value other than DW and CSV.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper sur le type de destination.
/// </summary>
public static class DestinationTypeHelper
{
    public static string GetLibelle(this EnumDestinationType destination)
    {
        return destination switch
        {
            EnumDestinationType.DW => Traduction.rs_DW,
            EnumDestinationType.CSV => Traduction.rs_CSV,
            _ => throw new InterneException("Autre cas non prévu"),
        };
    }

    /// <summary>
    /// Same cases as GetLibelle, but returns the longer wording, e.g. the data warehouse label
    /// instead of the DW one.
    /// </summary>
    public static string GetLibelleComplet(this EnumDestinationType destination)
    {
        return destination switch
        {
            EnumDestinationType.DW => Traduction.rs_Datawarehouse,
            EnumDestinationType.CSV => Traduction.rs_FichierCSV,
            _ => throw new InterneException("Autre cas non prévu"),
        };
    }
}
