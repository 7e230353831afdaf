#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Fabrique;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.MyManager.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Helper
{
    public static partial class ReportHelper
    {
        #region Fields

        /// <summary>
        /// Serialises the project loading and model lookup in RecupererSourceDuReport, so two
        /// callers never load the same project at once or read it half loaded.
        /// </summary>
        private static readonly object _locker = new();

        #endregion
        #region Methods

#if AUTRE_VERSION_REPORT
        /// <summary>
        /// Yields the dictionary of a report group, then, for a multi-report, the groups of each
        /// sub-report in turn, recursing into nested multi-reports. It stops without yielding
        /// anything once the published folder cannot be built.
        /// </summary>
        internal static IEnumerable<GroupePersistantDico> EnumereReportGroup(GroupePersistantDico groupePersitant, bool isExecurper)
        {
            // The loop runs once at most; it exists only so that break and yield break can end the
            // iterator early.
            while (true)
            {
                var provider = groupePersitant.GetPropriete(ReportBase.TAG_PROVIDER_REPORT, ReportBase.TAG_ID_PROVIDER_REPORT, EnumCategorieReport.ReportBuilder);

                var manager = CreerManagerProjet(provider, isExecurper, groupePersitant);

                RetourAvecErreur<Tuple<ModeleReportClient, ModeleSource, IDossierPublied, DossierPublied, SourceBase>> createDossierPublied =
                    ReportHelper.CreateDossierPublied(groupePersitant, manager, ReportExecutableBase.IsGroupeMultiReport(groupePersitant), false, null, isExecurper);

                if (!createDossierPublied.IsOperationReussie)
                {
                    // A failure yields nothing for this group and does not stop the caller from
                    // enumerating other groups.
                    break;
                }

                yield return createDossierPublied.Retour.Item1.Dico;

                if (createDossierPublied.Retour.Item1 is ModeleMultiReportClient multiReport)
                {
                    // Sub-reports are built with a fresh dictionary made from their path and with
                    // the same manager. Any whose folder cannot be built are skipped silently
                    // rather than ending the enumeration.
                    foreach (RetourAvecErreur<DossierPublied> retour in multiReport.ModelesMultiReport.Select(modele => ReportHelper.CreateDossierPublied(CreerDicoPourModeleMultiReport(modele.Path), manager, false, false, modele)))
                    {
                        if (retour.IsOperationReussie)
                        {
                            foreach (GroupePersistantDico reportGroup in EnumereReportGroup(retour.Retour.Dico, isExecurper))
                            {
                                yield return reportGroup;
                            }
                        }
                    }
                }

                yield break; 
            }
        }
#endif

        /// <summary>
        /// Resolves the model, the closest published folder and the report source for a saved
        /// report group. Any of the three may be null in a successful result, for example when the
        /// remote project is unavailable or the source is neither project-based nor local.
        /// </summary>
        internal static RetourAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>> RecupererSourceDuReport(GroupePersistantDico groupePersitant, IManagerReport manager, bool isChargerDepuisGray, ReportExecutableBase executable, bool isConnexionModele)
        {
            IModeleSource iModele = null;
            IDossierPublied dossierLePlusProche = null;
            SourceReportBase sourceReport = null;

            bool isMultiReport = ReportExecutableBase.IsGroupeMultiReport(groupePersitant);          

            var provider = groupePersitant.GetPropriete(ReportBase.TAG_PROVIDER_REPORT, ReportBase.TAG_ID_PROVIDER_REPORT, EnumCategorieReport.ReportBuilder.Key());

            // Any provider other than the report builder counts as export or Gray, which changes
            // how the source is loaded below.
            bool isExportOuGray = provider != EnumCategorieReport.ReportBuilder.Key();
            var dossierPublie = groupePersitant.GetPropriete(ReportBase.TAG_NOM_DOSSIER, ReportBase.TAG_ID_NOM_DOSSIER, string.Empty);
            var cleModele = groupePersitant.GetPropriete(ReportBase.TAG_NOM_IDENTIFIANT_MODELE, ReportBase.TAG_ID_NOM_IDENTIFIANT_MODELE, string.Empty);


            // With a remote manager that has no source, only the model is looked up by key and
            // returned, with no folder and no source.
            if (!isMultiReport && manager is ManagerProjetRemote managerRemote)
            {
                if (!managerRemote.IsProjetRemoteDisponible())
                {
                    iModele = managerRemote.GetModele(cleModele);
                    return RetourAvecErreurHelper.Create(Tuple.Create(iModele, dossierLePlusProche, sourceReport));
                }
            }


            // Multi-reports, and export or Gray reports loaded from Gray, skip source loading
            // entirely and get a multi-report model and source instead.
            if (!isMultiReport && !(isExportOuGray && isChargerDepuisGray))
            {
                // Récupéation du modèle
#if AUTRE_VERSION_REPORT
                if (!groupePersitant.Contains(ReportBase.TAG_NOM_NOM_MODELE_QUICK, ReportBase.TAG_ID_NOM_MODELE_QUICK)
                     && groupePersitant.Contains(ReportBase.TAG_TYPE_REPORT_ASSOCIE))
                {
                    // A group with an associated report type but no quick model name is accepted
                    // only when that type is quick.
                    if (groupePersitant.GetPropriete<EnumTypeReport>(ReportBase.TAG_TYPE_REPORT_ASSOCIE) != EnumTypeReport.EnumQuick)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(null, Traduction.rs_AucunProjetDefini);
                    }
                }
#endif

                // chargement de la source 
                var newSource = RecupererSourceDuReport(groupePersitant, manager, isChargerDepuisGray).First();

                if (!newSource.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(null, newSource.MessageErreur);
                }

                sourceReport = ReportExecutableBase.CreerSourceReport(newSource.Retour);

                // récupération du dossier et du modèle dedans
                // Projet liée
                if (sourceReport is SourceReportProjetBase sourceProjetBase && !string.IsNullOrEmpty(cleModele))
                {
                    // The lock covers the whole sequence of loading, folder choice and model
                    // lookup, so the project state it reads stays consistent.
                    lock (_locker)
                    {
                        // Charger le projet au cas où il n'est pas déjà chargé
                        if (sourceProjetBase.GetProjet() == null)
                        {
                            var loadProjet = sourceProjetBase.CreerProjet();
                            if (!loadProjet.IsOperationReussie)
                            {
                                return RetourAvecErreurHelper.CreateAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(null, Traduction.rs_ChargementProjetErreur + sourceProjetBase.Nom + "': " + loadProjet.MessageErreur, loadProjet.DetailErreur);
                            }
                        }

                        // Choix du dossier le plus probable
                        var lastDossierUtilise = sourceProjetBase.GetDossier().GetByNomOrDefault(dossierPublie, d => d.Nom);

                        if (lastDossierUtilise != null)
                        {
                            dossierLePlusProche = lastDossierUtilise;
                        }

                        // The model is searched first by identifier in the project, then by name
                        // in the saved folder, then by key in the project, and last by the saved
                        // model name in the folder. The first match wins, so this order decides
                        // which model is chosen when several could match.
                        iModele = sourceProjetBase.GetProjet().GetModeleByIdentifiant(cleModele);

                        if (iModele == null && lastDossierUtilise != null)
                        {
                            iModele = lastDossierUtilise.Modeles.GetByNomOrDefault(cleModele);
                        }

                        if (iModele == null)
                        {
                            iModele = sourceProjetBase.GetProjet().GetModele(cleModele);
                        }

                        // Récupération du modèle avec le nom
                        var cleModeleWithName = groupePersitant.GetPropriete(ReportBase.TAG_NOM_MODELE, ReportBase.TAG_ID_NOM_IDENTIFIANT_MODELE, string.Empty);

                        if (!string.IsNullOrEmpty(cleModeleWithName) && iModele == null && lastDossierUtilise != null)
                        {
                            iModele = lastDossierUtilise.Modeles.GetByNomOrDefault(cleModeleWithName);
                        }

                        if (iModele == null)
                        {
                            // The error names the saved model name when there is one, otherwise
                            // the key, so the message shows what the user saved.
                            var nomModele = string.IsNullOrEmpty(cleModeleWithName) ? cleModele : cleModeleWithName;
                            return RetourAvecErreurHelper.CreateAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(null, string.Format(Traduction.rs_ModeleExistePasProjet, nomModele, dossierPublie, sourceProjetBase.Nom), null);
                        }

                        if (lastDossierUtilise == null)
                        {
                            // Without a saved folder, the first published folder that contains the
                            // model is used; it stays null if no folder holds it.
                            dossierLePlusProche = sourceProjetBase.GetProjet().DossierPublies.FirstOrDefault(d => d.Modeles.Contains(iModele));
                        }

                        // The model's complement and connection are loaded only on request; a
                        // failure there fails the whole result.
                        if (isConnexionModele)
                        {
                            // chargement du complément et de la connexion
                            var chargerModele = sourceProjetBase.ChargerModeleEtConnexion((Modele)iModele);
                            if (!chargerModele.IsOperationReussie)
                            {
                                return new RetourAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(chargerModele);
                            }
                        }
                    }
                }
#if SOURCE_LOCALE_AUTRE_STRUCTURE
                else
                {
                    // Local 
                    if (sourceReport is SourceReportLocale sourceLocale)
                    {
                        if (isConnexionModele)
                        {
                            var chargerModele = manager.ChargerComplementModele(sourceLocale.Source.ComplementModele, sourceLocale.Source);
                            if (!chargerModele.IsOperationReussie)
                            {
                                return RetourAvecErreurHelper.ToRetour<Tuple<IModeleSource, IDossierPublied, SourceReportBase>>(chargerModele);
                            }
                        }
                        // A local source always takes its model from the file, whatever model key
                        // was saved in the report.
                        iModele = sourceLocale.Source.ModeleFichier;
                    }
                }
#endif
            }
            else
            {
                iModele = new ModeleMultiReport(executable);
                sourceReport = new SourceMultiReport(executable, iModele);
            }

            return RetourAvecErreurHelper.Create(Tuple.Create(iModele, dossierLePlusProche, sourceReport));
        }

        /// <summary>
        /// Reads the report settings stored as a comment in the open spreadsheet. An empty string
        /// means no comment range was found, and any exception is logged and returned as an error
        /// instead of being thrown.
        /// </summary>
        public static async Task<RetourAvecErreur<string>> RecupererCommentaire(CancellationTokenSource cancellationToken)
        {
            try
            {
                using (var connexion = FabriqueTableur.SeConnecter(TableurApplication.Tableur, default(EnumFiger), true, false))
                {
                    if (!connexion.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.ToRetour<string>(connexion);
                    }

                    var tableur = connexion.Retour;
                    var reader = new CommentaireReader();
                    // The read runs on the thread pool and can be cancelled through the same token
                    // source both before and during the read.
                    var range = await Task.Run(() => reader.LireRangeCommentaire(tableur, cancellationToken), cancellationToken.Token);

                    if (range == null)
                    {
                        return RetourAvecErreurHelper.Create(string.Empty);
                    }

                    return RetourAvecErreurHelper.Create(range.Commentaire);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex, null);
                return new RetourAvecErreur<string>(ex, true, null);
            }
        }

        /// <summary>
        /// If the comment cannot be parsed, this returns a single-item list holding the parse
        /// error, so callers always get at least one result.
        /// </summary>
        public static IEnumerable<RetourAvecErreur<SourceBase>> RecupererProjetDuReportEnCours(string commentaire, IManagerSource manager)
        {
            var groupeDepuisCommentaire = FabriquePersistanceReport.Fabriquer().CreerGroupeDicoDepuisCommentaire(commentaire, false);
            if (!groupeDepuisCommentaire.IsOperationReussie)
            {
                return new List<RetourAvecErreur<SourceBase>> { new RetourAvecErreur<SourceBase>(groupeDepuisCommentaire) };
            }

            GroupePersistantDico groupePersitant = groupeDepuisCommentaire.Retour.Item1;
            bool isChargerDepuisGray = groupeDepuisCommentaire.Retour.Item2;
            return RecupererSourceDuReport(groupePersitant, manager, isChargerDepuisGray);
        }

        private static RetourAvecErreur<SourceBase> RecupererSource(IManagerSource manager, GroupePersistantDico groupePersitant)
        {
            string nomProjet = groupePersitant.GetPropriete(ReportBase.TAG_NOM_NOM_MODELE_QUICK, ReportBase.TAG_ID_NOM_MODELE_QUICK, string.Empty);
            string nomServeur = groupePersitant.GetPropriete(ReportBase.TAG_NOM_SERVEUR, string.Empty);
            // A report saved without a published folder name is treated as a local source, and the
            // manager is then not restricted to system sources.
            bool isSourceLocale = string.IsNullOrEmpty(groupePersitant.GetPropriete(ReportBase.TAG_NOM_DOSSIER, ReportBase.TAG_ID_NOM_DOSSIER, string.Empty));

            SourceBase source = manager.GetSource(nomProjet, nomServeur, !isSourceLocale);
            if (source == null)
            {
                if (isSourceLocale)
                {
                    // A missing local source gets its own message, separate from the one for a
                    // project missing on the server.
                    return RetourAvecErreurHelper.CreateAvecErreur<SourceBase>(null, string.Format(Traduction.rs_LesSourcesLocalesPasUtilisableDiffusion, nomProjet), null);
                }
                return RetourAvecErreurHelper.CreateAvecErreur<SourceBase>(null, string.Format(Traduction.rs_Projet0IntrouvableDansSource, nomProjet), null);
            }

            return RetourAvecErreurHelper.Create(source);
        }

        #endregion
    }
}
