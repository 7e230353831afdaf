using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// The two members of CalculationPipeline that the snapshot does not hold: whether a field
/// is calculated in an ETL run (the kernel's rule, as the data product's ETL screens ask it), and the field whose
/// aggregated type an aggregation group takes.
/// </summary>
internal sealed partial class CalculationPipeline
{
    private static bool IsChampCalcule(Champ champ) => GestionnaireElementSourceChampHelper.IsChampCalculed(champ, EnumTypeExecution.ETL);

    private readonly partial struct AggregationGroup
    {
        private Champ GetDefinitionAgregation() => champ;
    }
}
