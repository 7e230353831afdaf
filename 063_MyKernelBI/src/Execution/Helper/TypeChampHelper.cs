/*
 * Picks a field's type: report runs on fields owned by ETL-loaded models use the aggregated type,
 * and every other case uses the plain type.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Execution.Helper;

public static partial class TypeChampHelper
{
    public static EnumChamp GetTypeChamp(this Champ champ, EnumTypeExecution execution)
    {
        if (execution == EnumTypeExecution.Report)
        {
            if (champ.Owner is Modele modele && modele.ChargementETL == EnumChargementETL.AvecETL)
                return champ.TypeAvecAgregation;
        }

        return champ.Type;
    }
}
