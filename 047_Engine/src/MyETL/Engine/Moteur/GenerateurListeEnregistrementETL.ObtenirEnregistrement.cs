using MyKernel.BI.Execution.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyKernel.Engine.Moteur.Helper;

namespace MyETL.Engine.Moteur;

public static partial class GenerateurListeEnregistrementETL
{
    /// <summary>
    /// Lazy pass over the records: failed reads go through untouched, successful ones lose their
    /// leading technical columns. E.g. values [id, maxIdx, a, b] give [a, b] when removal is on,
    /// else [maxIdx, a, b].
    /// </summary>
    public static IEnumerable<RetourAvecListErreur<Enregistrement>> ObtenirEnregistrement(int statementId,
        IEnumerable<RetourAvecListErreur<Enregistrement>> enregInDb, bool isRetirerLesChampsMaxIndexTechniques)
    {
        foreach (var enregistrement in enregInDb)
        {
            if (!enregistrement.IsOperationReussie)
            {
                // Errors are kept in the stream so the caller still sees them.
                yield return enregistrement;
                continue;
            }

            Enregistrement enregistrementFiltre = new Enregistrement(
                enregistrement.Retour.Where((_, index) =>
                {
                    // index 0 est la clé primaire, ou une clé temporaire qui a été décidée pour numéroter les enregistrements.
                    if (index == 0)
                    {
                        return false;
                    }

                    // filtre les index à 0 qui sont des valeurs techniques d'index max.
                    if (index == 1 && isRetirerLesChampsMaxIndexTechniques)
                    {
                        return false;
                    }

                    return true;
                }));

            // A new wrapper is built, so any error list on the successful input is not carried
            // over.
            yield return new RetourAvecListErreur<Enregistrement>(enregistrementFiltre);
        }
    }
}
