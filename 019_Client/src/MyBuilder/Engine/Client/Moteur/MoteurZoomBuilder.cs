/*
 * Builds filters for the cells a user selected in a report area whose anchor cell holds a comment.
 * The comment is parsed into a dictionary that gives the properties to show. Each selected cell
 * becomes an offset from the comment cell. A reporting process then fetches the matching zoom
 * records. These are wrapped as master-detail values and passed to MaitreDetailHelper, and the
 * fetch's warnings are carried into the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyBuilder.BI.Persistance.Fabrique;

namespace MyBuilder.Engine.Client.Moteur
{
    public static class MoteurZoomBuilder
    {
        public static async Task<RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>>> GenererFiltreCelluleSelectionned(IMyRange commentaire, IMyRange selection, TableurBase tableur, ReportBuilder report, ManagerProjetBuilder manager, IReadOnlyDictionary<ReportExecutableBase, FiltreGroupe> wheres, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, RecuperateurValeurs recuperateur)
        {
            ProcessusReporting pr = new ProcessusReporting(manager, null, manager.GetPreferenceMaxAllowedMemory());

            RetourAvecErreur<System.Tuple<GroupePersistantDico, bool>> dico = FabriquePersistanceReport.Fabriquer().CreerGroupeDicoDepuisCommentaire(commentaire.Commentaire, true);

            if (!dico.IsOperationReussie)
                return new RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>>(dico.ToRetourAvecErreur());

            var propretiesAAfficher = new List<string>();
            // Fills the list of properties the zoom will return from the dictionary parsed out of
            // the comment.
            dico.Retour.Item1.FillIListAndRemove(propretiesAAfficher, MyKernel.Translation.ClassTraductionKernel.Texte000, MyKernel.Translation.ClassTraductionKernel.Texte001);

            var positionCelluleSelectionnee = new List<System.Tuple<int, int>>();

            int valueCommentaireColonne = commentaire.Colonne;
            int valueCommentaireLigne = commentaire.Ligne;

            // GetRanges yields nested lists, so flattening them includes every cell of every
            // selected area.
            foreach (IMyRange pos in selection.GetRanges().SelectMany(liste => liste))
            {
                int diffColonne = pos.Colonne - valueCommentaireColonne;
                int diffLigne = pos.Ligne - valueCommentaireLigne;

                // Offsets are stored as (column, row). For example, a comment at column 3, row 5
                // and a cell at column 4, row 7 give (1, 2).
                positionCelluleSelectionnee.Add(System.Tuple.Create(diffColonne, diffLigne));
            }

            IdentifiantConnexion idConnexion = null;

            // Only models flagged IsModeleFichierSansChargement pass the project's connection id.
            // For other models, or when GetProjet returns null, null is passed.
            if (report.Modele.IsModeleFichierSansChargement)
            {
                idConnexion = report.GetProjet()?.IdentifiantConnexion;
            }


            RetourAvecListErreurEtWarnings<IEnumerable<object[]>> ret = await pr.RecupererEnregistrementZoom(report, tableur, commentaire, utilisateur, gestionUtilisateurs, idConnexion, positionCelluleSelectionnee, propretiesAAfficher, recuperateur);

            // A null fetch result is returned as null rather than wrapped as an error, so callers
            // must handle null.
            if (ret == null)
                return null;

            if (!ret.IsOperationReussie)
                return new RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>>(ret);

            // Each fetched object array becomes one record, with each of its values wrapped
            // separately.
            IEnumerable<MaitreDetailEnregistremet> maitreDetailEnregistremets = ret.Retour.Select(retour => new MaitreDetailEnregistremet(retour.Select(valeur => new MaitreDetailValeur(valeur))));
            RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>> retour = new RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>>(MaitreDetailHelper.GenererFiltresMaitreDetail(report, wheres, maitreDetailEnregistremets));

            retour.Warnings.AddRange(ret.Warnings);

            return retour;
        }
    }
}
