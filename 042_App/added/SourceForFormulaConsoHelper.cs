using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Execution.Formule;

/// <summary>
/// A consolidated model's field formula reads only the model's source fields: a field that the formula names is
/// allowed when it stands among them.
/// </summary>
internal static class SourceForFormulaConsoHelper
{
    internal static bool IsSourcePourDefinitionFormuleConso(ModeleConso modeleConso, FormuleChamp formuleChamp)
        => modeleConso.ChampsSource.EnumererArbreChamp().Any(champ => champ.Identifiant == formuleChamp.Champ?.Identifiant);
}
