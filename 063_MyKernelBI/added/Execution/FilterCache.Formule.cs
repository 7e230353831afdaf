using System.Collections.Generic;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;

internal static partial class FilterCache
{
    /// <summary>
    /// Formule d'un groupe de filtres : les formules des filtres actifs (niées quand le filtre l'est) et
    /// celles des sous-groupes, jointes par l'opérateur du groupe (And / Or). Nulle quand aucun filtre ne
    /// porte de formule.
    /// </summary>
    internal static FormuleBase CreerFormuleFiltre(IFiltreGroupeExecution groupe, bool isRemonterProblemeFiltre)
    {
        var formules = new List<FormuleBase>();

        foreach (IFiltreExecutionBase element in groupe.Liste)
        {
            FormuleBase formule = element switch
            {
                IFiltreGroupeExecution sousGroupe => CreerFormuleFiltre(sousGroupe, isRemonterProblemeFiltre),
                IFiltreExecution filtre when filtre.IsActif && filtre.FormuleTelbeZa != null => filtre.ApplyNegation(filtre.FormuleTelbeZa),
                _ => null
            };

            if (formule != null)
            {
                formules.Add(formule);
            }
        }

        if (formules.Count == 0)
        {
            return null;
        }

        FormuleBase retour = formules.Count == 1
            ? formules[0]
            : new FormuleXParametre(groupe.Operateur == EnumOperateurLogique.And ? EnumFormule.And : EnumFormule.Or, formules.ToArray());

        return groupe.ApplyNegation(retour);
    }
}
