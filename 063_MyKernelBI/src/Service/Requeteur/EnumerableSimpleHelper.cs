using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.Service.Requeteur;

/// <summary>
/// Parcours d'un requêteur page par page (MoveNext/Current), à plat : un enregistrement après l'autre.
/// </summary>
public static class EnumerableSimpleHelper
{
    /// <summary>
    /// Un déplacement ou une page en erreur est rendu comme un dernier élément en erreur.
    /// </summary>
    public static IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement(this IEnumerableSimple requeteur)
    {
        while (true)
        {
            RetourAvecErreur<bool> deplacement = requeteur.MoveNext();
            if (!deplacement.IsOperationReussie)
            {
                yield return new RetourAvecListErreur<Enregistrement>(deplacement);
                yield break;
            }
            if (!deplacement.Retour)
                yield break;

            var page = requeteur.Current();
            if (!page.IsOperationReussie)
            {
                yield return new RetourAvecListErreur<Enregistrement>(page);
                yield break;
            }
            foreach (RetourAvecListErreur<Enregistrement> enregistrement in page.Retour)
                yield return enregistrement;
        }
    }
}
