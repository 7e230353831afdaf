/*
 * Flattens a fixer node tree into a depth-first, pre-order sequence that starts with the node
 * itself.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI.BI.Classe;

[System.Diagnostics.DebuggerDisplay("Nom = {Nom}, Count = {Enfants.Count}")]
public sealed partial class NoeudFixer : INoeudFixer, IReadOnlyNoeudFixerExecution
{
    #region Méthodes internes et protected

    internal IEnumerable<NoeudFixer> GetTousLesNoeuds()
    {
        // Example: root A with children B (which has child C) and D yields A, B, C, D. Each level
        // of depth adds one nested iterator per item.
        yield return this;
        foreach (var noeudFixer in Enfants)
        {
            foreach (var noeudFixerEnfant in noeudFixer.GetTousLesNoeuds())
            {
                yield return noeudFixerEnfant;
            }
        }
    }
    #endregion
}
