/*
 * Scans the spreadsheet workbooks attached to diffused files. It reads the report definitions
 * stored in their marked comments and records, for each file, an InformationClasseur that sums up
 * models, fields, obsolete element count, extension errors and attribute-formula use.
 * ScannerClasseur is the entry point: it picks a local or impersonated path, ScanFichier opens the
 * workbook, and ScanTableur walks the comments and stores the result in a dictionary keyed by
 * file. The scan mode given at construction changes which fields are kept, whether attribute
 * formulas are listed, and whether the report manager is called before scanning. Results are read
 * back through GetInformationsClasseur and HasPendingChanges, so a file must be scanned before
 * those return anything for it.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Persistance.Classe;
using MyBuilder.Engine.Persistance.Fabrique;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyIdentity.BI.BI.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Contexte;
using MyKernel.BI.Execution.Formule;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Helper;
using MyMessenger.BI.BI.Interface;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Log;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MyTranslation.FW;

namespace MyMessenger.Engine.Processus
{
    public sealed class ScanneurClasseur
    {
        #region Fields
        /// <summary>
        /// Maps a file's Source to a local path; it is only used for files uploaded into the
        /// project.
        /// </summary>
        private readonly Func<string, string> sourcePathResolver;
        private readonly ManagerReportExpedition reportManager;
        /// <summary>
        /// Fixed for the scanner's life; it selects field filtering, attribute-formula collection
        /// and the pre-scan call in ScanFichier and ScanTableur.
        /// </summary>
        private readonly EnumEtatScanneur scanState;
        /// <summary>
        /// Holds one entry per scanned file and is filled with Dictionary.Add, so storing a result
        /// for a file equal to one already stored throws ArgumentException.
        /// </summary>
        private readonly Dictionary<FichierDiffused, InformationClasseur> informationsByFichier;
        private readonly EspionGC gcMonitor;
        #endregion

        #region Constructeurs
        public ScanneurClasseur(Func<string, string> getPathFichierSource, ManagerReportExpedition managerReport, EnumEtatScanneur etatScanneur)
        {
            // The monitor is created with a flag saying whether the MyMessenger diagnostic journal
            // is active.
            gcMonitor = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.JournalMyMessenger));
            sourcePathResolver = getPathFichierSource;
            reportManager = managerReport;
            scanState = etatScanneur;
            informationsByFichier = new Dictionary<FichierDiffused, InformationClasseur>();
        }
        #endregion

        #region Méthodes Privées Statiques
        /// <summary>
        /// Returns true as soon as any formula the report evaluates interprets successfully and
        /// contains at least one attribute formula. The formulas are checked in this order: active
        /// WHERE filters, active HAVING filters, report fields, the title, then sub-reports
        /// recursively. Formulas that fail to interpret are ignored rather than reported.
        /// </summary>
        private static bool ReportUsesFormulaAttribut(ReportExecutableBase report)
        {
            // Built once per call and shared by every interpretation for this report; a recursive
            // call for a sub-report builds its own.
            ContainerGenerateurIdentifiantChamp generateur = new ContainerGenerateurIdentifiantChamp(report, report.Modele);

            // Filtres WHERE
            FiltreGroupe filtresWhere = new FiltreGroupe();
            report.RemplirFiltreWherePourExecution(filtresWhere, true, null, null);

            foreach (Filtre filtre in ActivableHelper.GetActifs(filtresWhere.Enumerer().OfType<Filtre>()))
            {
                IRetourAvecErreur<FormuleBase> interpretation = Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, false, generateur, report, null, null, null, null);

                if (interpretation.IsOperationReussie && interpretation.Retour.EnumererFormulesAttribut().Any())
                {
                    return true;
                }
            }

            // Filtres HAVING
            FiltreGroupe filtresHaving = new FiltreGroupe();
            report.RemplirFiltreHavingPourExecution(filtresHaving, true);

            foreach (Filtre filtre in ActivableHelper.GetActifs(filtresHaving.Enumerer().OfType<Filtre>()))
            {
                // HAVING formulas are interpreted with the filter's aggregation, unlike WHERE
                // formulas, which pass null.
                IRetourAvecErreur<FormuleBase> interpretation = Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, false, generateur, report, null, null, null, filtre.Agregation);

                if (interpretation.IsOperationReussie && interpretation.Retour.EnumererFormulesAttribut().Any())
                {
                    return true;
                }
            }

            // Liste des ChampReports utilisés et ceux dont la Format est utilisée.
            foreach (ChampReport champ in report.GetChampsReport(true, true, true))
            {
                IRetourAvecErreur<FormuleBase> interpretation = Interpreteur.Interpreter(champ.TexteFormule, false, generateur, report, null, null, null, null);

                if (interpretation.IsOperationReussie && interpretation.Retour.EnumererFormulesAttribut().Any())
                {
                    return true;
                }
            }

            // Titre du report, si il y en a un.
            if (report.HasTitre())
            {
                IRetourAvecErreur<FormuleBase> interpretation = Interpreteur.Interpreter(report.ProprieteGenerale.TitreReport, false, generateur, report, null, null, null, null);

                if (interpretation.IsOperationReussie && interpretation.Retour.EnumererFormulesAttribut().Any())
                {
                    return true;
                }
            }

            // Sub-reports are checked only after every part of the parent has come up empty.
            if (report.IsMultiReport)
            {
                foreach (ReportExecutableBase sousReport in report.SousReportList)
                {
                    if (ReportUsesFormulaAttribut(sousReport))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Méthodes Privées
        /// <summary>
        /// Fails early with a translated message when the path does not exist; otherwise it opens
        /// the workbook, which is disposed when this method returns, and hands it to ScanTableur.
        /// </summary>
        private RetourAvecErreur ScanFichier(FichierDiffused fichier, string identifiantLangueProjet, string path, CancellationToken? cancellationToken)
        {
            if (!FileHelper.IsFichierExiste(path))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, path));
            }

            // Opened in the secondary spreadsheet application with manual freeze mode, passing the
            // optional cancellation token through.
            using (RetourAvecErreurDisposable<TableurBase> retourClasseur = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire, path, false, true, EnumFiger.DeclencheManuellement, false, cancellationToken))
            {
                if (!retourClasseur.TryGetRetour(out TableurBase classeur))
                {
                    return retourClasseur.ToRetourAvecErreur();
                }

                // The report manager runs on the workbook in server mode, or in any mode when the
                // file's data is not SansMiseAJour; a failure there stops the scan and nothing is
                // recorded for the file.
                if (scanState == EnumEtatScanneur.ScanneurServeur || fichier.DonneeDuFichier != EnumDonneeFichier.SansMiseAJour)
                {
                    IRetourAvecErreur sectionDynamique = reportManager.vg(classeur);

                    if (!sectionDynamique.IsOperationReussie)
                    {
                        return sectionDynamique.ToRetourAvecErreur();
                    }
                }

                return ScanTableur(fichier, classeur, identifiantLangueProjet);
            }
        }

        /// <summary>
        /// Walks every comment of the workbook and loads the reports stored in marked ones. Across
        /// them it accumulates the obsolete element count, model/field pairs, extension errors and
        /// attribute-formula facts. Only after all comments are processed is one
        /// InformationClasseur added for the file, so any load or licence failure that returns
        /// early leaves the file without an entry.
        /// </summary>
        private RetourAvecErreur ScanTableur(FichierDiffused fichier, TableurBase classeur, string identifiantLangueProjet)
        {
            int nombreElementsObsoletes = 0;

            var commentaires = classeur.EnumererCommentaires(true);
            // Each model is paired with the field list of the report it came from, so the models
            // of one report share a single list.
            List<Tuple<Modele, IReadOnlyList<Champ>>> modelesEtChamps = new List<Tuple<Modele, IReadOnlyList<Champ>>>();
            bool hasFormuleAttribut = false;
            List<RetourAvecErreur<ExtensionDTO>> erreursExtension = new List<RetourAvecErreur<ExtensionDTO>>();
            var formulesAttribut = new HashSet<FormuleAttribut>();
            var persistanceReport = MyBuilder.BI.Persistance.Fabrique.FabriquePersistanceReport.Fabriquer();

            foreach (var commentaire in commentaires)
            {
                string texteCommentaire = commentaire.Item2;

                // Comments without the report marker are skipped.
                if (PersistanceReport.IsCommentaireTelbeZa(texteCommentaire))
                {
                    var groupeDico = persistanceReport.CreerGroupeDicoDepuisCommentaire(texteCommentaire, false);

                    // Combined with the inner test, a report is loaded only when the comment
                    // parses successfully, Item2 is false, and the boolean property read from the
                    // parsed dictionary is true.
                    if (!groupeDico.IsOperationReussie || !groupeDico.Retour.Item2)
                    {
                        if (groupeDico.IsOperationReussie && groupeDico.Retour.Item1.GetPropriete<bool>(TextResources.rc(-1519982259), TextResources.rc(-1519982239), true))
                        {
                            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(reportManager, identifiantLangueProjet, string.Empty);
                            IRetourAvecErreur chargement = persistanceReport.ChargerReport(report, groupeDico.Retour.Item1, groupeDico.Retour.Item2);

                            if (!chargement.IsOperationReussie)
                            {
                                return chargement.ToRetourAvecErreur();
                            }

                            if (chargement.IsOperationReussie)
                            {
                                var modeles = new List<Modele>();
                                // Obsolete elements are summed over the report and each of its
                                // sub-reports; for example, 2 in the report and 1 in a sub-report
                                // add 3.
                                foreach (ReportExecutableBase sousReport in report.GetReportEtSousReports().ToList())
                                {
                                    nombreElementsObsoletes += sousReport.NombreElementsObsoletes();
                                }

                                // Distinct keeps a model shared by several sub-reports only once;
                                // sources that are not a Modele are dropped.
                                foreach (Modele modele in report.GetReportEtSousReports().Select(z => z.Source).Distinct().OfType<Modele>())
                                {
                                    modeles.Add(modele);
                                }

                                var champs = new List<Champ>();

                                // Messenger mode keeps every field; export mode drops fields
                                // applied only on the server; server mode drops fields applied
                                // only on the messenger.
                                if (scanState == EnumEtatScanneur.ScanneurMessenger)
                                {
                                    report.GetChampsReport(true, true, true).ForEach(z => champs.Add(z));
                                }
                                else if (scanState == EnumEtatScanneur.ScanneurExport)
                                {
                                    report.GetChampsReport(true, true, true).ForEach(z => { if (z.ApplicationFormuleExport != EnumApplicationFormuleExport.SeulementSurServeur) champs.Add(z); });
                                }
                                else
                                {
                                    report.GetChampsReport(true, true, true).ForEach(z => { if (z.ApplicationFormuleExport != EnumApplicationFormuleExport.SeulementSurMessenger) champs.Add(z); });
                                }

                                var extensions = new List<ExtensionDTO>();

                                //On charge les informations depuis la licence seulement si on est dans le cas d'extension.
                                if (modeles.Any(z => z.InfoExtension.IsExtension))
                                {
                                    using (var persistanceLicence = FabriquePersistanceLicence.Fabriquer())
                                    {
                                        foreach (ReportExecutableBase sousReport in report.GetReportEtSousReports())
                                        {
                                            // Extensions are looked up by each sub-report's source
                                            // name, and only those whose editor is valid are kept;
                                            // a failed lookup aborts the whole scan.
                                            var retourExtensions = persistanceLicence.GetExtensions(sousReport.Source.Nom);
                                            if (!retourExtensions.IsOperationReussie)
                                            {
                                                return retourExtensions.ToRetourAvecErreur();
                                            }

                                            foreach (ExtensionDTO item in retourExtensions.Retour.Where(z => z.EditeurValide))
                                            {
                                                extensions.Add(item);
                                            }
                                        }
                                    }
                                }

                                foreach (Modele modele in modeles)
                                {
                                    modelesEtChamps.Add(new Tuple<Modele, IReadOnlyList<Champ>>(modele, champs));
                                    // A failing check is kept for the final error list; a passing
                                    // one copies the inside-editor properties onto the model.
                                    var retourExtension = modele.HasExtensionValide(extensions);
                                    if (!retourExtension.IsOperationReussie)
                                    {
                                        erreursExtension.Add(retourExtension);
                                    }
                                    else
                                    {
                                        modele.InfoExtension.SetProprietesInside(retourExtension.Retour.IsInside, retourExtension.Retour.CleEditeurInside, retourExtension.Retour.NomEditeurInside);
                                    }
                                }

                                // OR-accumulated, so one report that uses attribute formulas marks
                                // the whole workbook.
                                hasFormuleAttribut |= ReportUsesFormulaAttribut(report);

                                if (scanState == EnumEtatScanneur.ScanneurExport)
                                {
                                    // Attribute formulas are collected only in export mode, so the
                                    // identifier list stays empty in the other modes.
                                    formulesAttribut.AddRangeIfNotContains(AttributHelper.GetFormuleAttributsUtilised(report));
                                }
                            }
                        }
                    }
                }
            }

            // In messenger mode the attribute-formula flag survives only for files whose data is
            // Destinataire.
            if (scanState == EnumEtatScanneur.ScanneurMessenger)
            {
                if (fichier.DonneeDuFichier != EnumDonneeFichier.Destinataire)
                {
                    hasFormuleAttribut = false;
                }
            }

            List<string> textesFormules = formulesAttribut.Select(z => z.Identifiant).ToList();
            // Only extension errors whose result is not marked inside are kept in the stored
            // information.
            informationsByFichier.Add(fichier, new InformationClasseur(hasFormuleAttribut, modelesEtChamps, nombreElementsObsoletes, erreursExtension.Where(z => !z.Retour.IsInside).Select(z => z.ToRetourAvecErreur()).ToList(), textesFormules));
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Returns 1 when the report has a chart or gauge whose chart type code is one of the
        /// listed values, and 0 otherwise; CountObsoleteElements adds this up per report.
        /// </summary>
        private static int CountChartReports(ReportExecutableBase report)
        {
            if (report.HasGraphiqueOuJauge())
            {
                switch ((int)report.ProprieteGraphique.TypeGraphe)
                {
                    case 1:
                    case 4:
                    case 29:
                    case 32:
                    case 55:
                    case 56:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                        return 1;
                }
            }

            return 0;
        }
        #endregion

        #region Méthodes Publics
        /// <summary>
        /// Entry point for one file. In messenger mode a file with SansMiseAJour data gets an empty
        /// InformationClasseur without the workbook being opened; otherwise the workbook is scanned
        /// and its information stored. Call it once per file, since storing a second result for an
        /// equal file throws from Dictionary.Add.
        /// </summary>
        public IRetourAvecErreur ScannerClasseur(FichierDiffused fichier, string identifiantLangueProjet, IdentifiantConnexion identifiantConnexion, CancellationToken? cancellationToken = null)
        {
            if (scanState == EnumEtatScanneur.ScanneurMessenger && fichier.DonneeDuFichier == EnumDonneeFichier.SansMiseAJour)
            {
                informationsByFichier.Add(fichier, new InformationClasseur(false));
                return RetourAvecErreur.OperationReussie;
            }

            string pathLocal = string.Empty;
            // The lambda captures the variable pathLocal, not its current value, so the path
            // assigned below is the one ScanFichier receives.
            Func<RetourAvecErreur> func = () => ScanFichier(fichier, identifiantLangueProjet, pathLocal, cancellationToken);

            // Files not uploaded into the project are read from their Source path under the
            // connection's identity; uploaded ones are resolved to a local path and read without
            // impersonation.
            if (!fichier.IsUploadDansProjet())
            {
                pathLocal = fichier.Source;

                // Dans le cas où le fichier est sur le réseau, on impersonne
                func = func.Impersonner(identifiantConnexion);
            }
            else
            {
                pathLocal = sourcePathResolver(fichier.Source);
            }

            return func();
        }
        #endregion

        #region Méthodes Internes Statiques
        /// <summary>
        /// Opens the workbook at path, rebuilds a report from every marked comment, and returns the
        /// sum of CountChartReports over them with one error per comment that could not be rebuilt.
        /// If the workbook cannot be opened, only that error is returned. Example: three marked
        /// comments where one fails, and one of the two built reports has a listed chart type, give
        /// 1 with one error.
        /// </summary>
        internal static RetourAvecListErreur<int> CountObsoleteElements(string path, IManagerReport managerReport)
        {
            int intro = 0;
            List<RetourAvecErreur> errors = new List<RetourAvecErreur>();

            //Métrique.
            using (RetourAvecErreurDisposable<TableurBase> classeurServeur = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire,path, false, true, EnumFiger.DeclencheManuellement, false))
            {
                if (!classeurServeur.TryGetRetour(out TableurBase classeur))
                {
                    return new RetourAvecListErreur<int>(classeurServeur.ToRetourAvecErreur());
                }

                // Chargement des informations de l'ITelbeZa
                var listReport = new List<ReportExecutableBase>();

                //On scanne les Commentaires
                foreach (var itemCommentaire in classeur.EnumererCommentaires(false, PersistanceReport.IsCommentaireTelbeZa))
                {
                    RetourAvecErreur<ReportBuilder> retourCreateReport = FabriqueReport.CreerFromCommentaire(itemCommentaire.Item2, managerReport, string.Empty);

                    // A comment that fails to produce a report is recorded and skipped, so the
                    // remaining comments are still counted.
                    if (!retourCreateReport.TryGetRetour(out ReportBuilder report))
                    {
                        errors.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_ReportClasseur0NonCharge, classeur.NomClasseur) + "dans le classeur " + retourCreateReport.MessageErreur + " pour le filtre suivant :"));
                        continue;
                    }

                    listReport.Add(report);
                }

                //Métrique
                foreach (ReportExecutableBase item in listReport)
                {
                    intro += CountChartReports(item);
                }
            }

            return new RetourAvecListErreur<int>(intro, errors);
        }
        #endregion

        #region Méthodes Internes
        /// <summary>
        /// Returns false for a file with no stored information or when ignorer is true; otherwise
        /// it returns the stored information's own answer.
        /// </summary>
        internal bool HasPendingChanges(FichierDiffused fichier, bool ignorer)
        {
            if (!informationsByFichier.TryGetValue(fichier, out InformationClasseur informationClasseur))
            {
                return false;
            }

            return informationClasseur.vd() && !ignorer;
        }
        #endregion

        #region GetInformationsClasseur
        /// <summary>
        /// Returns null when the file was never scanned or its scan failed before storing a result.
        /// </summary>
        public InformationClasseur GetInformationsClasseur(FichierDiffused fichier)
        {
            if (informationsByFichier.TryGetValue(fichier, out InformationClasseur informationClasseur))
            {
                return informationClasseur;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields the stored information of every scanned file in the dictionary's
        /// enumeration order; changing the dictionary while enumerating throws.
        /// </summary>
        public IEnumerable<InformationClasseur> GetInformationsClasseur()
        {
            foreach (var item in informationsByFichier)
            {
                yield return item.Value;
            }
        }
        #endregion
    }
}
