using System;
using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Service.Requeteur;

namespace MyKernel.Engine.Moteur
{
    /// <summary>
    /// Called by GenerateurListeEnregistrementKernel.cs.
    /// </summary>
    public static partial class GenerateurListeEnregistrementKernel
    {
        /// <summary>
        /// Whether the records are already in the fields' order: EstDejaOrdonne is asked for the first record only, and
        /// its answer is kept for every record of the sequence (they all come from the same query).
        /// </summary>
        private static Func<Enregistrement, bool> CreerPredicatEstDejaOrdonne(IReadOnlyList<IMyIndex<IFormuleExecution>> indexChamps, IReadOnlyCollection<IFormuleExecution> champs)
        {
            return MemoriserPremierResultat<Enregistrement, bool>(enregistrement => EstDejaOrdonne(indexChamps, champs, enregistrement));
        }
    }

    /// <summary>
    /// The records of a SQL reader, read until the caller asks to stop (called by GenerateurListeEnregistrementKernel).
    /// </summary>
    internal static class RequeteurClientSQLEnumerationHelper
    {
        internal static IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererRequeteur(this RequeteurClientSQL requeteur, Func<bool> isDemandeAnnuler)
        {
            foreach (RetourAvecListErreur<Enregistrement> enregistrement in requeteur.EnumererEnregistrement())
            {
                if (isDemandeAnnuler())
                {
                    yield break;
                }

                yield return enregistrement;
            }
        }
    }
}
