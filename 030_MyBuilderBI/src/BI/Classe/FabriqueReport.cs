using System;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Persistance.Helper;
using MyException.FW.Classe;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Fabrique de report.
    /// </summary>
    public static class FabriqueReport
    {
        /// <summary>
        /// Renvoi un report à partir d'une commentaire d'onglet.
        /// </summary>
        /// <param name="commentaire">Commentaire.</param>
        /// <param name="manager">Manager.</param>
        /// <returns>Renvoi un report et un flag pour signifier soit le report est valide ou non.</returns>
        public static RetourAvecErreur<ReportBuilder> CreerFromCommentaire(String commentaire, IManagerReport manager, string idLangueProjetEnCours)
        {
            // The report is built before loading, so a failed load throws it away and returns null
            // with the errors.
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, idLangueProjetEnCours);
            var retour = PersistanceReportHelper.ChargerReport(report, commentaire);
            return new RetourAvecErreur<ReportBuilder>(retour.IsOperationReussie ? report : null, retour); 
        }

        /// <summary>
        /// Renvoie la structure tableau à partir du commentaire.
        /// </summary>
        /// <param name="commentaire">Commentaire</param>
        /// <returns>La strucutre tableau</returns>
        public static RetourAvecErreur<StructureTableau> CreerStructureTableauFromCommentaire(string commentaire)
        {
            StructureTableau structureTableau = new StructureTableau();
            var retour = PersistanceReportHelper.Charger(structureTableau, commentaire);

            return new RetourAvecErreur<StructureTableau>(retour.IsOperationReussie ? structureTableau : null, retour);
        }

        /// <summary>
        /// Créer le report et la structure tableau à partir d'un commentaire d'onglet.
        /// </summary>
        /// <param name="commentaire">Commentaire.</param>
        /// <param name="manager">Manager.</param>
        /// <returns>Renvoi le report et la strucutre tableau.</returns>
        public static RetourAvecErreur<Tuple<StructureTableau,ReportBuilder>> CreerReportEtStructureTableauFromCommentaire(String commentaire, IManagerReport manager, string idLangueProjetEnCours)
        {

            // The structure is parsed first, and the report is not built when it fails; when both
            // fail, only the structure error is returned.
            var structureTableauRetour = CreerStructureTableauFromCommentaire(commentaire);
            if (!structureTableauRetour.IsOperationReussie)
            {
                return structureTableauRetour.ToRetour<Tuple<StructureTableau, ReportBuilder>>();
            }

            var reportRetour = CreerFromCommentaire(commentaire, manager, idLangueProjetEnCours);
            if (!reportRetour.IsOperationReussie)
            {
                return reportRetour.ToRetour<Tuple<StructureTableau, ReportBuilder>>();
            }
            // Relies on an implicit conversion from the tuple to a successful result.
            return Tuple.Create(structureTableauRetour.Retour, reportRetour.Retour);
        }

        /// <summary>
        /// Renovie la structure graphique à partir du commentaire.
        /// </summary>
        /// <param name="commentaire">Commentaire</param>
        /// <returns>la structure graphique</returns>
        public static RetourAvecErreur<StructureGraphique> CreerStructureGraphiqueFromCommentaire(string commentaire)
        {
            StructureGraphique structureGraphique = new StructureGraphique();
            // The graph structure is filled by the same initialiser used for the table structure.
            var retour = PersistanceReportHelper.Charger(structureGraphique, commentaire);

            return new RetourAvecErreur<StructureGraphique>(retour.IsOperationReussie ? structureGraphique : null, retour);
        }
    }
}
