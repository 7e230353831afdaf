using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// Batch changes of server, source, folder and model for every report stored in the workbook's
    /// cell comments.
    /// </summary>
    public static class ModificationParLotHelper
    {
        /// <summary>
        /// Returns one item per single report and one item per sub-report of a multi-report;
        /// comments that fail to parse, or whose flag is set, give no item.
        /// </summary>
        public static IEnumerable<ItemModificationParLot> InitialiserReports(TableurBase tableur)
        {
            List<ItemModificationParLot> itemModificationParLots = new List<ItemModificationParLot>();
            List<FeuilleCellule> feuillesTelbeZa = tableur.GetReportClasseurEntier();
            IEnumerable<IMyRange> cellulesTelbeZas = feuillesTelbeZa.SelectMany(f => f.Cellules);
            var managerReport = MyBuilder.BI.Persistance.Fabrique.FabriquePersistanceReport.Fabriquer();
            foreach (var feuilleCellule in cellulesTelbeZas)
            {
                RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retour =
                    managerReport.CreerGroupeDicoDepuisCommentaire(feuilleCellule.Commentaire, false);
                if (retour.IsOperationReussie && !retour.Retour.Item2)
                {
                    GroupePersistantDico groupePersistantReportPrincipal = retour.Retour.Item1;
                    bool isMultiReport = ReportExecutableBase.IsGroupeMultiReport(groupePersistantReportPrincipal);
                    if (!isMultiReport)
                    {
                        itemModificationParLots.Add(
                            ItemModificationParLot.CreerDepuisGroupeReport(false, groupePersistantReportPrincipal,
                                feuilleCellule));
                        continue;
                    }

                    int indice = 0;
                    GroupePersistantDico groupePersistantReport;
                    // Sub-reports are stored under "Report0", "Report1", ... and the scan stops at
                    // the first missing index, so any entry after a gap is ignored.
                    while ((groupePersistantReport =
                               groupePersistantReportPrincipal.GetDonnee<GroupePersistantDico>("Report" + indice)) !=
                           null)
                    {
                        itemModificationParLots.Add(
                            ItemModificationParLot.CreerDepuisGroupeReport(true, groupePersistantReport,
                                feuilleCellule));
                        indice++;
                    }
                }
            }

            return itemModificationParLots;
        }

        /// <summary>
        /// Tries the full load-and-rewrite path first, then falls back to editing the stored group
        /// directly when loading is off or any step fails.
        /// </summary>
        public static void Execute(IEnumerable<ItemModificationParLot> reportsATraited, ManagerProjetBuilder managerReport, string nomServeur, string nomSource,
            string dossier, string idModele, string nomModele, bool chargerReports = true)
        {
            // Candidate sources are those on the named server plus the local sources of the
            // current server instance; the name lookup then picks among both.
            List<SourceBase> listeSourceConcerne = managerReport.GetSources().ToList().Where((s) => s.Connexion.Nom == nomServeur)
                .Concat(managerReport.ServeurInstanceEnCours.SourceLocales).ToList();
            SourceBase source = listeSourceConcerne.GetByNom(nomSource);
            
            var managerConfiguration = MyBuilder.BI.Persistance.Fabrique.FabriquePersistanceReport.Fabriquer();
            foreach (ItemModificationParLot feuilleReport in reportsATraited)
            {
                string commentaireFinal = null;
                string commentaire = feuilleReport.Cellule.Commentaire;
       
                // Starts as a success, so when chargerReports is false the failure test below
                // depends only on the flag.
                RetourAvecErreur<Tuple<StructureTableau, ReportBuilder>> retourManager =
                    RetourAvecErreurHelper.ToRetour<Tuple<StructureTableau, ReportBuilder>>(
                        RetourAvecErreur.OperationReussie);
                RetourAvecErreur retourV = null;
                if (chargerReports)
                {
                    retourManager = FabriqueReport.CreerReportEtStructureTableauFromCommentaire(commentaire, managerReport, string.Empty);
                    if (retourManager.IsOperationReussie)
                    {
                        retourV = AppliquerModification(managerReport, retourManager.Retour.Item2, feuilleReport, source, dossier, idModele);

                        if (retourV.IsOperationReussie)
                        {
                            commentaireFinal = PersistanceReportHelper.CommentaireReport(retourManager.Retour.Item1, retourManager.Retour.Item2);
                        }
                    }

                }

                // The fallback also runs after a load that worked but whose change failed,
                // overwriting nothing unless it yields a comment.
                if (!chargerReports || !retourManager.IsOperationReussie || (retourV != null && !retourV.IsOperationReussie))
                {
                    GroupePersistantDico groupeReportAModifier = AppliquerModification(managerConfiguration, feuilleReport, nomServeur,
                        source, dossier, idModele, nomModele);
                    if (groupeReportAModifier != null)
                        commentaireFinal = managerConfiguration.GenererCommentaire(groupeReportAModifier);
                }

                // An empty or null result leaves the cell comment unchanged.
                if (!string.IsNullOrEmpty(commentaireFinal))
                    feuilleReport.Cellule.Commentaire = commentaireFinal;
            }
        }

        /// <summary>
        /// Edits the parsed comment group in place and returns the whole group so the full comment
        /// can be regenerated, even when only one sub-report changed.
        /// </summary>
        private static GroupePersistantDico AppliquerModification(IPersistanceReport managerConfiguration, ItemModificationParLot feuilleReport,
            string nomServeur, SourceBase source, string dossier, string idModele, string nomModele)
        {
            GroupePersistantDico groupeReport = null;
            RetourAvecErreur<Tuple<GroupePersistantDico, bool>>
                retourGroupe = managerConfiguration.CreerGroupeDicoDepuisCommentaire(feuilleReport.Cellule.Commentaire, false);
            if (retourGroupe.IsOperationReussie && !retourGroupe.Retour.Item2)
            {
                groupeReport = retourGroupe.Retour.Item1;
                if (!feuilleReport.IsSousReport)
                {
                    ModifierGroupeReport(groupeReport, nomServeur, source, dossier, idModele, nomModele);
                }
                else
                {
                    int indice = 0;
                    GroupePersistantDico groupeReportAModifier = null;
                    GroupePersistantDico groupeSousReport;
                    // The post-increment moves the index even on the match, and the loop ends at
                    // the first sub-report whose "Name" (or older "Nom") matches, ignoring case.
                    while (groupeReportAModifier == null &&
                           (groupeSousReport = groupeReport.GetDonnee<GroupePersistantDico>("Report" + indice++)) != null)
                    {
                        if (string.Equals(groupeSousReport.GetPropriete("Name", "Nom"), feuilleReport.Nom,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            groupeReportAModifier = groupeSousReport;
                        }
                    }

                    // When no sub-report name matches, null is passed on here.
                    ModifierGroupeReport(groupeReportAModifier, nomServeur, source, dossier, idModele, nomModele);
                }
            }

            return groupeReport;
        }

        private static RetourAvecErreur AppliquerModification(ManagerProjetBuilder managerReport, ReportExecutableBase report, ItemModificationParLot cellule,
            SourceBase source, string dossier, string idModele)
        {
            if (!report.IsMultiReport)
                return AppliquerModification(report, managerReport, source, dossier, idModele);
           
            // Sub-reports are matched on their name with an exact, case-sensitive comparison,
            // unlike the stored-group path; no match counts as success with nothing changed.
            ReportExecutableBase reportSousReport = report.SousReportList.FirstOrDefault(s => string.Equals(s.Nom, cellule.Nom));
            if (reportSousReport != null)
                return AppliquerModification(reportSousReport, managerReport, source, dossier, idModele);

            return RetourAvecErreur.OperationReussie;
        }

        private static RetourAvecErreur AppliquerModification(ReportExecutableBase report, ManagerProjetBuilder managerReport,
            SourceBase source, string idDossier, string idModele)
        {
            // The model is captured before any change so that field and filter formulas can be
            // rewritten against the previous model at the end.
            IModeleSource modeleSource = report.Modele;
            // Only project sources are applied to the loaded report.
            if (source != null && source.IsSourceProjet())
                report.AffecterSource(source);
            if (!string.IsNullOrEmpty(idDossier))
            {
                SourceReportProjetBase sourceReportProjetBase = report.Source as SourceReportProjetBase;
                if (sourceReportProjetBase != null)
                {
                    DossierPublied dossierPublied =
                        sourceReportProjetBase.GetDossier().FirstOrDefault(d => d.Nom.Equals(idDossier));
                    if (dossierPublied != null)
                    {
                        report.DossierPublied = dossierPublied;
                    }
                }
            }

            if (!string.IsNullOrEmpty(idModele))
            {
                // The model is looked up in the report's current folder, which may already be the
                // one just assigned above.
                DossierPublied dossierPublied = report.DossierPublied as DossierPublied;
                if (dossierPublied != null)
                {
                    Modele modele = dossierPublied.Modeles.GetByIdentifiant(idModele);
                    if (modele != null)
                    {
                        report.Modele = modele;
                        SourceReportProjetBase sourceReportProjetBase = report.Source as SourceReportProjetBase;
                        if (sourceReportProjetBase != null &&
                            !string.IsNullOrEmpty(report.Modele.Identifiant))
                        {
                            IRetourAvecErreur retourV =
                                sourceReportProjetBase.ChargerModeleEtConnexion((Modele) report.Modele);
                            if (!retourV.IsOperationReussie)
                                return retourV.ToRetourAvecErreur();
                        }
#if SOURCE_LOCALE_AUTRE_STRUCTURE
                        else
                        {
                            SourceReportLocale sourceReportLocale = report.Source as SourceReportLocale;
                            if (sourceReportLocale != null)
                            {
                                IRetourAvecErreur retourV =
                                    managerReport.ChargerComplementModele(sourceReportLocale.Source.ComplementModele, sourceReportLocale.Source);
                                if (!retourV.IsOperationReussie)
                                    return retourV.ToRetourAvecErreur();
                            }
                        }
#endif
                    }
                }
            }
            
            // Runs even when nothing was changed above.
            report.ModifierFormuleChampsFiltres(modeleSource);

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Each key is replaced if present and inserted otherwise; empty folder or model ids leave
        /// those keys untouched.
        /// </summary>
        private static void ModifierGroupeReport(GroupePersistantDico groupeReport, string nomServeur, SourceBase source,
            string dossier, string idModele, string nomModele)
        {
            
            SourceBase sourceModif = source;
            if (sourceModif != null)
            {
                if (sourceModif.IsSourceProjet())
                {
                    if (!groupeReport.RemplacerValeur(nomServeur, "NomServeur"))
                        groupeReport.InsererValeur(nomServeur, "NomServeur");
                }
                else
                {
                    // A non-project source carries no server name, so any stored one is removed.
                    groupeReport.Remove("NomServeur");
                }

                if (!groupeReport.RemplacerValeur(sourceModif.Nom, "Source"))
                    groupeReport.InsererValeur(sourceModif.Nom, "Source");
            }

            if (!string.IsNullOrEmpty(dossier))
            {
                if (!groupeReport.RemplacerValeur(dossier, "Dossier"))
                    groupeReport.InsererValeur(dossier, "Dossier");
            }

            if (!string.IsNullOrEmpty(idModele))
            {
                if (!groupeReport.RemplacerValeur(idModele, "IdModele"))
                    groupeReport.InsererValeur(idModele, "IdModele");
                
                // The model name is written only together with a non-empty model id, so the two
                // stay paired.
                if (!groupeReport.RemplacerValeur(nomModele, "NomModele"))
                    groupeReport.InsererValeur(nomModele, "NomModele");
            }
        }
    }
}
