using System.Collections.Generic;
using GalroVik.FW.Interface;

namespace MyBuilder.Engine.Interface;

/// <summary> Helper pour les opérations d'indicateurs. </summary>
public static class OperationIndicateurHelper
{
    /// <summary>
    /// Récupère l'index de l'indicateur.
    /// Retourne l'index reçu s'il n'y a pas d'indicateur de référence.
    /// Sinon recherche son index parmi la liste des indicateurs.
    /// </summary>
    /// <param name="operation"> Opération. </param>
    /// <param name="indicateur"> Indicateur. </param>
    /// <param name="indicateurs"> Indicateurs. </param>
    /// <returns> L'index de l'indicateur. </returns>
    public static int GetIndexIndicateur(this IReadOnlyOperationIndicateur operation, IMyIndex<IChampIndicateur> indicateur, IEnumerable<IMyIndex<IChampIndicateur>> indicateurs)
    {
        // With no reference indicator the operation applies to the indicator itself, so its own
        // index is kept.
        if (operation.ReferenceIndicateur == null)
        {
            return indicateur.Index;
        }

        // Otherwise the index of the reference indicator in the list is used, which can differ
        // from the received index.
        return indicateurs.GetIndexOf(operation.ReferenceIndicateur);
    }
}
