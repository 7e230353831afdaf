/*
 * Read-only view of a non-SQL engine preparation: the field formulas it uses and a list of integer
 * indexes.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.Moteur.Classe
{
    public interface IReadOnlyPreparationMoteurNonSQL
    {
        IReadOnlyList<IFormuleExecutionBI<Champ>> ChampUtilises { get; }
        IReadOnlyList<int> IndexChampDestDansRequete { get; }
    }
}
