/*
 * Loads an executable report from persisted data and first binds each of its report groups to a
 * data source of the current project. The comment entry point parses text into a dictionary group,
 * resolves its sources, then hands the group to ChargerReport, which builds the report and lets
 * the persistence layer fill it. Source resolution edits the groups in place, writing back the
 * chosen source name and server address, so the later load reads the resolved values. The user is
 * asked through a dialog only when there is not exactly one compatible source, and a freemium
 * publisher is stopped on client project or cube sources.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Engine.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Proprietes;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Tuple1 = System.Tuple<MyPersistance.FW.Persistance.Classe.GroupePersistantDico, bool>;
using Tuple2 = System.Tuple<string, bool>;

namespace MyBuilder.RUI.VueModele.Helper
{
    public static class ChargementReportHelper
    {
        /// <summary>
        /// A new empty cache is passed to the resolution, so a source picked for one name is reused
        /// only by later groups in this same call, never across calls.
        /// </summary>
        internal static RetourAvecErreur<ReportExecutableBase> ChargerReportDepuisCommentaire(string commentaire, ManagerProjetBuilderBase managerProjet, ReportContext2 dialogOwner)
        {            
            IPersistanceReport persistance = FabriquePersistanceReport.Fabriquer();
            RetourAvecErreur<Tuple1> retourChargerGroupe = persistance.CreerGroupeDicoDepuisCommentaire(commentaire, false);
            if (!retourChargerGroupe.IsOperationReussie)
            {
                // A parse failure is passed on by wrapping the original error result.
                return new RetourAvecErreur<ReportExecutableBase>(retourChargerGroupe);
            }
            if (!ResoudreSourcesGroupe(managerProjet, retourChargerGroupe.Retour.Item1, dialogOwner, new Dictionary<string, SourceBase>(), MyError.rs_FichierProjetSourceInconnue))
            {
                // When resolution stops, either because the dialog was not confirmed or because of
                // a freemium block, no load is attempted and the result carries a null report.
                return new RetourAvecErreur<ReportExecutableBase>(null, false, string.Empty, string.Empty, false, null);
            }
            return ChargerReport(managerProjet, retourChargerGroupe.Retour.Item1, persistance);
        }

        public static RetourAvecErreur<ReportExecutableBase> ChargerReport(IManagerReport manager, GroupePersistantDico groupeNouveau, IPersistanceReport persistance)
        {
            // A group without the CHAMP_GROUP_REPORT entry is treated as the newer format. The
            // same test in ResoudreSourcesGroupe chooses which key receives the source name, so
            // the two tests must stay in step.
            bool isNouveauMode = !groupeNouveau.Contains(PersistanceConstante.CHAMP_GROUP_REPORT);
            ReportExecutableBase report = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(manager, string.Empty, groupeNouveau.Cle);
            IRetourAvecErreur retour = persistance.ChargerReport(report, groupeNouveau, isNouveauMode);
            // The report is returned even when loading failed, so callers must check the wrapped
            // status.
            return new RetourAvecErreur<ReportExecutableBase>(report, retour);
        }

        /// <summary>
        /// Returns false to abort the whole load, or true once every report group has a source. It
        /// mutates groupeDonneesDico and its sub-groups, and when dictionaryHashSource is not null
        /// it records each source chosen in the dialog.
        /// </summary>
        internal static bool ResoudreSourcesGroupe(ManagerProjetBuilderBase manager, GroupePersistantDico groupeDonneesDico, ReportContext2 DialogOwner, IDictionary<string, SourceBase> dictionaryHashSource, string messageSourceIntrouvable)
        {
            bool isMulti = ReportExecutableBase.IsGroupeMultiReport(groupeDonneesDico);
            bool isSourceGroupePrincipalFixee = false;
            bool isChemin = false;
            List<GroupePersistantDico> listGroupeReport = new List<GroupePersistantDico>();
            bool isNouveauMode = !groupeDonneesDico.Contains(PersistanceConstante.CHAMP_GROUP_REPORT);
            // Gestion du multi report
            if (isMulti)
            {
                int i = 0;
                // Sub-report groups are read at consecutive indices from 0, and the scan stops at
                // the first missing one: with groups at 0, 1 and 3, only 0 and 1 are resolved.
                while (groupeDonneesDico.GetDonnee(PersistanceSourceConstante.CHAMP_GROUP_REPORT_MULTI + i.ToString(),
                    PersistanceConstante.CHAMP_GROUP_REPORT + i.ToString()) is GroupePersistantDico groupeSubReport)
                {
                    listGroupeReport.Add(groupeSubReport);
                    i++;
                }
            }
            else
            {
                listGroupeReport.Add(groupeDonneesDico);
            }

            foreach (GroupePersistantDico groupeReport in listGroupeReport)
            {
                string sourceName = groupeReport.GetPropriete(PersistanceSourceConstante.CHAMP_PROPERTY_SOURCENAME, PersistanceSourceConstante.CHAMP_GROUP_REPORT_SOURCE, string.Empty);
                string urlSrceDistante = groupeReport.GetPropriete(PersistanceSourceConstante.CHAMP_PROPERTY_SRCE_DISTANTE_URL, string.Empty);
                // A non-empty path property marks a remote source. This flag selects which kind of
                // sources the manager offers and which error message is built below.
                isChemin = !string.IsNullOrEmpty(groupeReport.GetPropriete(PersistanceSourceConstante.CHAMP_PROPERTY_CHEMIN, PersistanceSourceConstante.CHAMP_GROUP_REPORT_CHEMIN, string.Empty));
                IList<SourceBase> sourceListValide = manager.GetSourcesChoisissables(isChemin, !isChemin);
                List<SourceBase> sourceList = sourceListValide.Where(p => p.IsCompatibleAvec(sourceName)).ToList();
                if (sourceList.Count > 0)
                {
                    // When a server URL is stored, client project sources are preferred; if none
                    // are among the candidates, the broader compatible list is kept.
                    if (isChemin && !string.IsNullOrEmpty(urlSrceDistante))
                    {
                        List<SourceProjetClient> sourceClientList = sourceList.OfType<SourceProjetClient>().ToList();
                        if (sourceClientList.Count > 0)
                        {
                            sourceList = sourceClientList.Where(p => p.IsCompatibleAvec(sourceName)).Cast<SourceBase>().ToList();
                        }
                    }
                }
                SourceBase source;
                // Exactly one candidate is used without asking. Zero or several candidates fall
                // through to the cache lookup or the dialog.
                if (sourceList.Count == 1)
                {
                    source = sourceList[0];
                    // Dans ce cas soit on fixe le chemin à la source, ou alors personne ne la sélectionne
                    if (isNouveauMode)
                    {
                        if (source is SourceProjetClient sourceClient)
                        {
                            string urlServer = sourceClient.Configuration.Serveur;
                            if (!groupeReport.RemplacerValeur(urlServer, PersistanceSourceConstante.CHAMP_PROPERTY_SRCE_DISTANTE_URL))
                            {
                                groupeReport.InsererValeur(urlServer, PersistanceSourceConstante.CHAMP_PROPERTY_SRCE_DISTANTE_URL);
                            }
                        }
                    }
                }
                else
                {
                    // A name already resolved earlier in this call reuses that choice, so several
                    // sub-reports missing the same source prompt the user only once.
                    if (dictionaryHashSource != null && dictionaryHashSource.TryGetValue(sourceName, out var sourceTempVal))
                    {
                        source = sourceTempVal;
                    }
                    else
                    {
                        string messageErreur;
                        if (isChemin)
                        {
                            string nomSource = sourceName;
                            if (!string.IsNullOrEmpty(urlSrceDistante))
                            {
                                nomSource += " - " + urlSrceDistante;
                            }
                            string nomModele = groupeReport.GetPropriete(PersistanceSourceConstante.CHAMP_PROPERTY_MODELE_NAME, string.Empty);
                            if (string.IsNullOrEmpty(nomModele))
                            {
                                messageErreur = string.Format(Traduction.rs_LaSourceDistante0ExistePas, nomSource);
                            }
                            else
                            {
                                messageErreur = string.Format(Traduction.rs_LaSourceDistanteXDuModeleYExistePas, nomSource, nomModele);
                            }
                        }
                        else
                        {
                            messageErreur = string.Format(Traduction.rs_LaSourceFichier0ExistePas, sourceName);
                        }
                        // The dialog lists every valid source of the requested kind, not only the
                        // compatible ones. Its message names the missing source and, for remote
                        // sources, its URL and model.
                        SourcesDialogVM vm = new SourcesDialogVM(sourceListValide, messageErreur, DialogOwner, isChemin, messageSourceIntrouvable);
                        // The dialog runs through the application dispatcher; if it is not
                        // confirmed, the cursor is reset and the whole resolution stops.
                        if (!MyAppDispatcherHelper.Invoquer(() => vm.ShowView(), DispatcherPriority.Normal))
                        {
                            WindowHelper.SetCursorNull();
                            return false;
                        }
                        // A confirmed dialog is relied on to have a selected item.
                        source = vm.SelecteurSource.SelectedItem!.Valeur;
                        if (dictionaryHashSource != null)
                        {
                            dictionaryHashSource.Add(sourceName, source);
                        }
                    }
                    // Newer-format groups receive the name under the current key and older ones
                    // under the legacy key. Each write first tries to replace an existing value
                    // and inserts one if replacement fails.
                    if (isNouveauMode)
                    {
                        if (!groupeReport.RemplacerValeur(source.Nom, PersistanceSourceConstante.CHAMP_PROPERTY_SOURCENAME))
                        {
                            groupeReport.InsererValeur(source.Nom, PersistanceSourceConstante.CHAMP_PROPERTY_SOURCENAME);
                        }
                        // For a multi-report, only the first source resolved through this branch
                        // is also written on the parent group; sources taken from a single match
                        // never set it.
                        if (isMulti && !isSourceGroupePrincipalFixee)
                        {
                            isSourceGroupePrincipalFixee = true;
                            if (!groupeDonneesDico.RemplacerValeur(source.Nom, PersistanceSourceConstante.CHAMP_PROPERTY_SOURCENAME))
                            {
                                groupeDonneesDico.InsererValeur(source.Nom, PersistanceSourceConstante.CHAMP_PROPERTY_SOURCENAME);
                            }
                        }
                    }
                    else
                    {
                        if (!groupeReport.RemplacerValeur(source.Nom, PersistanceSourceConstante.CHAMP_ANCIEN_PROPERTY_SOURCENAME))
                        {
                            groupeReport.InsererValeur(source.Nom, PersistanceSourceConstante.CHAMP_ANCIEN_PROPERTY_SOURCENAME);
                        }
                    }

                    // Dans tous les cas, pour ne pas poser la question (sauf si on veut modifier)
                    if (source is SourceProjetClient sourceClient)
                    {
                        string urlServer = sourceClient.Configuration.Serveur;
                        if (!groupeReport.RemplacerValeur(urlServer, PersistanceSourceConstante.CHAMP_PROPERTY_SRCE_DISTANTE_URL))
                        {
                            groupeReport.InsererValeur(urlServer, PersistanceSourceConstante.CHAMP_PROPERTY_SRCE_DISTANTE_URL);
                        }
                    }
                }

                // Gestion du freemium
                if (Editeur.IsEditeurFreemium && source is SourceProjetClient)
                {
                    FreemiumHelper.PrevenirFreemium("Req_FreemiumLoadSource");
                    return false;
                }
                if (Editeur.IsEditeurFreemium && source is SourceLocale localSource && localSource.Configuration.TypeStructure == EnumStructure.Cube)
                {
                    FreemiumHelper.PrevenirFreemium("Req_FreemiumLoadSourceCube");
                    return false;
                }
            }
            return true;
        }
    }
}
