/*
 * Read-only view of an SQL engine preparation: an ordered list of selected fields, an unordered
 * table collection and a blob-masking flag.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using System.Collections.Generic;

namespace MyKernel.BI.Moteur.Classe
{
    public partial interface IReadOnlyPreparationMoteurSQL
    {
        IReadOnlyList<ChampMoteurSQL> ChampDansSelect { get; }
        IReadOnlyCollection<Table> Tables { get; }
        bool IsMasquerValeurBlob { get; }
    }
}
