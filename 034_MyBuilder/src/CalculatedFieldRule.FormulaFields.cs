using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;

internal sealed partial class CalculatedFieldRule
{
    /// <summary>
    /// The field references of the field's formula, those of the report's calculated fields that it names being
    /// replaced by their own, each calculated field read once.
    /// </summary>
    private RetourAvecErreur InternalGetBaseFormulesAll(Champ champ, List<FormuleBase> formules, HashSet<Champ>? lus = null)
    {
        lus ??= new HashSet<Champ> { champ };
        var retour = Interpreteur.Interpreter(champ.TexteFormule, false, new ContainerGenerateurIdentifiantChamp(_rapport, (IChampOwner)_rapport.Modele), _rapport, null, null, null);
        if (!retour.IsOperationReussie)
            return retour.ToRetourAvecErreur();
        foreach (FormuleChamp formule in retour.Retour.EnumererFormulesChamp())
        {
            if (formule.Champ is ChampReport { ChampSource: null } calcule)
            {
                var sous = lus.Add(calcule) ? InternalGetBaseFormulesAll(calcule, formules, lus) : RetourAvecErreur.OperationReussie;
                if (!sous.IsOperationReussie)
                    return sous;
            }
            else
            {
                formules.Add(formule);
            }
        }
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The fields all fall on one of the model's queries, through its joins.
    /// </summary>
    private bool Controle(List<FormuleChamp> formuleChamps, IReadOnlyList<Chainage> chainages) => !_modele!.IsChampsRequetesDifferentes(formuleChamps.Select(f => f.Champ));
}
