using MyKernel.BI.BI.Classe;

internal sealed partial class ChampFormuleValidator
{
   // A calculated field whose formula aggregates.
   private static bool IsChampAgregeCalcule(Champ champ) => champ.IsTousChampsAgregeSource;
}
