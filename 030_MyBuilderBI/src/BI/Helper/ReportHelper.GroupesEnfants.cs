/*
 * Extension methods walk a persisted group's numbered child groups, keyed by a "Ligne" or
 * "Colonne" prefix plus a zero-based index, and turn either those children or the group itself
 * into SourceBase results with error reporting. The methods are iterators, so nothing runs until
 * the caller enumerates.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using System.Collections.Generic;

namespace MyBuilder.BI.BI.Helper
{
    public static partial class ReportHelper
    {
        public static IEnumerable<GroupePersistantDico> GetGroupesEnfants(this GroupePersistantDico pGroupe, bool pIsLigne)
        {
            var xPrefixe = pIsLigne ? "Ligne" : "Colonne";
            var xIndex = 0;
            GroupePersistantDico xGroupe;

            // Indices are read one after another until the first missing key, so with Ligne0,
            // Ligne1 and Ligne3 only the first two are yielded.
            while ((xGroupe = pGroupe.GetDonnee<GroupePersistantDico>(xPrefixe + xIndex++)) != null)
            {
                yield return xGroupe;
            }
        }

        private static IEnumerable<RetourAvecErreur<SourceBase>> GetSourcesEnfants(GroupePersistantDico pGroupe, SourceBase pSource, bool pIsLigne)
        {
            var xPrefixe = pIsLigne ? "Ligne" : "Colonne";
            var xIndex = 0;
            GroupePersistantDico xGroupe;

            while ((xGroupe = pGroupe.GetDonnee<GroupePersistantDico>(xPrefixe + xIndex++)) != null)
            {
                var xRetour = RemplirSourceBase(pSource, xGroupe);

                // Failed results pass through unchanged, while successful ones are rewrapped from
                // their Retour value.
                if (!xRetour.IsOperationReussie)
                {
                    yield return xRetour;
                }
                else
                {
                    yield return RetourAvecErreurHelper.Create<SourceBase>(xRetour.Retour);
                }
            }
        }

        public static IEnumerable<RetourAvecErreur<SourceBase>> GetSourceBase(this GroupePersistantDico pGroupe, SourceBase pSource, bool pIsLigne)
        {
            // The flag defaults to false, and then exactly one result is produced for the group
            // itself rather than one for each child.
            if (pGroupe.GetPropriete<bool>("IsReporting", "SousColonne", false, null))
            {
                foreach (var xRetour in GetSourcesEnfants(pGroupe, pSource, pIsLigne))
                {
                    yield return xRetour;
                }
            }
            else
            {
                yield return RemplirSourceBase(pSource, pGroupe);
            }
        }
    }
}
