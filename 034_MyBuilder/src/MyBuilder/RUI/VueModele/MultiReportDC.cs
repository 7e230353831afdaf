/*
 * Builds and drives the view model for a multi-report, which is a final report fed by several
 * sub-reports joined through links. The constructor first passes the incoming report through
 * GetMultiReport, which wraps a standalone report in a new multi-report and may ask the user
 * questions. It then makes sure at least one sub-report exists and creates the final report view
 * model, the sub-report collection and the link collection. Choosing the final report (a null
 * selection) re-checks its fields and filters, then rebuilds the links by merging the existing
 * ones with those taken from the final report. Adding, duplicating, removing, renaming and moving
 * sub-reports and links all go through the builder's UndoRedoManager. The final report's
 * destination-field selector is shared as the selector for links and consolidation fields.
 */
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class MultiReportDC : VueModeleBase<ReportExecutableBase>, ITableLiaisonProvider, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ILiaisonVM>, IConteneurDraggable<ReportVM>, IConteneurDroppable<ReportVM>, IConteneurDroppable
    {
        #region Propriétés Base

        /// <summary>
        /// Property names derived by ReflexionHelper from lambdas in the static constructor,
        /// computed once and passed to OnPropertyChanged so notifications name the matching
        /// property.
        /// </summary>
        private static readonly string LambdaChampPropertyNomOuTypeReportFinal;
        private static readonly string LambdaChampPropertyIsConsolidation;
        private static readonly string LambdaChampPropertyIsReportFinalMultiReport;

        #endregion
        #region Private

        /// <summary>
        /// Owning builder; supplies the report manager, the report selector, preferences and the
        /// undo/redo manager used by every command here.
        /// </summary>
        private readonly BuilderBaseDC _BuilderBase;
        private readonly MyObservableLiaisonCollection _Liaisons;
        private readonly MyObservableReportCollection _SousReports;
        /// <summary>
        /// Le report final
        /// </summary>
        private readonly ReportVM _ReportFinal;
        /// <summary>
        /// Le sélecteur des liaisons et champ d consolidation
        /// </summary>
        private readonly SelecteurMultiple<ISelectable> _SelecteurReportEtLiaison;
        /// <summary>
        /// Set in the constructor to whether the final report has any fields, then read and written
        /// only through GetNeedsLiaisonRefresh and SetNeedsLiaisonRefresh.
        /// </summary>
        private bool _IsLiaisonARafraichir;

        #endregion
        #region Constructeur

        static MultiReportDC()
        {
            LambdaChampPropertyNomOuTypeReportFinal = ReflexionHelper<MultiReportDC>.GetNomMembreAvecAjout(x => x.NomOuTypeReportFinal);
            LambdaChampPropertyIsConsolidation = ReflexionHelper<MultiReportDC>.GetNomMembreAvecAjout(x => x.IsConsolidation);
            LambdaChampPropertyIsReportFinalMultiReport = ReflexionHelper<MultiReportDC>.GetNomMembreAvecAjout(x => x.IsReportFinalMultiReport);
        }

        /// <summary>
        /// Wraps a standalone report into a new multi-report before the base constructor binds it.
        /// A report already flagged as multi-report is bound as it stands; any other report is
        /// wrapped. This can show dialogs, so construction may block on the user.
        /// </summary>
        internal MultiReportDC(BuilderBaseDC builderBaseDC, ReportExecutableBase objet, bool isDemanderCreerReport, ReportVM report)
            : base(GetMultiReport(objet, builderBaseDC.ManagerReport, builderBaseDC, isDemanderCreerReport))
        {
            _BuilderBase = builderBaseDC;
            // By this point ObjetBinded is the wrapper returned by GetMultiReport, so the
            // collection wraps the multi-report's own SousReportList.
            _SousReports = new MyObservableReportCollection(ObjetBinded, _BuilderBase.SelecteurReport, _BuilderBase);

            // Ajout d'un report fils s'il n'y en a pas déjà
            if (!ObjetBinded.SousReportList.Any())
            {
                // GetMultiReport always adds the given report when it wraps, so an empty list is
                // only possible for a report that was already flagged multi-report; a blank child
                // with the project language is created so the multi-report always has one
                // sub-report.
                ReportExecutableBase reportFils = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(builderBaseDC.ManagerReport, ObjetBinded.IdentifiantLangueProjetEnCours);
                reportFils.IsSousReport = true;
                builderBaseDC.Preference.AppliquerPreference(reportFils);
                ObjetBinded.SousReportList.Add(reportFils);
                // The identifier is generated once the child is in the parent's list, the same
                // order GetMultiReport uses.
                GenerateurIdentifiant.GenererEtModifierId(ObjetBinded, reportFils, true, string.Empty);
            }

            // A supplied ReportVM is reused; otherwise one is created over ObjetBinded itself, so
            // the final report view model and this view model bind the same multi-report object.
            _ReportFinal = report ?? builderBaseDC.CreerReportVM(ObjetBinded, builderBaseDC, builderBaseDC.UndoRedoManager, builderBaseDC.ManagerReport, builderBaseDC.SelecteurReport, false);
            ReportFinalVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueReportFinal;
            // Links and consolidation fields use the final report's destination-field selector, so
            // selecting one deselects the other through the same selection.
            _SelecteurReportEtLiaison = ReportFinalVM.SelecteurChampDestination;
            // Must run after the selector is stored, because SelecteurMultiReport is passed to the
            // collection and to every link it creates.
            _Liaisons = new MyObservableLiaisonCollection(ObjetBinded.ProprieteMultiReport.Liaisons, this, SelecteurMultiReport);
            // The flag is true only when the final report already has at least one field.
            SetNeedsLiaisonRefresh(ReportFinalVM.GetChampsReport(true).Any());
        }


        #endregion
        #region Interface IConteneurDraggable

        /// <summary>
        /// Every command below registers its action here, so each change can be undone.
        /// </summary>
        public MyKernel.RUI.UndoRedo.UndoRedoManager UndoRedoManager => _BuilderBase.UndoRedoManager;

        /// <summary>
        /// Link and complement-field drags share the multi-report selector, while report drags use
        /// the builder's report selector.
        /// </summary>
        GalroVik.RUI.VueModele.Interface.ISelecteur<ILiaisonVM> IConteneurDraggable<ILiaisonVM>.Selecteur => SelecteurMultiReport;
        GalroVik.RUI.VueModele.Interface.ISelecteur<IChampBaseComplementVM> IConteneurDraggable<IChampBaseComplementVM>.Selecteur => SelecteurMultiReport;
        GalroVik.RUI.VueModele.Interface.ISelecteur<ReportVM> IConteneurDraggable<ReportVM>.Selecteur => _BuilderBase.SelecteurReport;

        #endregion
        #region Propriétés Publiques

        /// <summary>
        /// An empty or null name falls back to the label of the final report's selected type; any
        /// other name is returned as it is.
        /// </summary>
        public string NomOuTypeReportFinal => string.IsNullOrEmpty(ObjetBinded.Nom) ? TypeReportVMHelper.GetLibelle(_ReportFinal.SelectedTypeReportVM) : ObjetBinded.Nom;

        /// <summary>
        /// NomOuTypeReportFinal has no setter, so callers that change the name or the type must
        /// raise its notification through this method.
        /// </summary>
        internal void NotifyNomOuTypeReportFinalChanged()
        {
            OnPropertyChanged(LambdaChampPropertyNomOuTypeReportFinal);
        }

        internal bool GetNeedsLiaisonRefresh()
        {
            return _IsLiaisonARafraichir;
        }

        internal void SetNeedsLiaisonRefresh(bool value)
        {
            _IsLiaisonARafraichir = value;
        }

        /// <summary>
        /// Les Liaisons du report
        /// </summary>
        public MyObservableLiaisonCollection Liaisons => _Liaisons;

        /// <summary>
        /// Les sous reports
        /// </summary>
        public MyObservableReportCollection SousReports => _SousReports;

        /// <summary>
        /// Le report final
        /// </summary>
        public ReportVM ReportFinalVM => _ReportFinal;

        /// <summary>
        /// Le sélecteur des report et liaison
        /// </summary>
        public SelecteurMultiple<ISelectable> SelecteurMultiReport => _SelecteurReportEtLiaison;

        /// <summary>
        /// Indique s'il s'agit d'un muliReport se consolidation
        /// </summary>
        public bool IsConsolidation
        {
            // Reads and writes go straight to the bound report; the setter raises only the
            // IsConsolidation notification.
            get => ObjetBinded.IsConsolidation;
            set
            {
                ObjetBinded.IsConsolidation = value;
                OnPropertyChanged(LambdaChampPropertyIsConsolidation);
            }
        }
        /// <summary>
        /// True only for a non-consolidation multi-report whose builder currently shows the final
        /// report; ApplySelectedReport raises its notification after switching the report.
        /// </summary>
        public bool IsReportFinalMultiReport => !IsConsolidation && _BuilderBase.ReportVM.IsReportFinal;
        #endregion
        #region Méthodes Privées
        /// <summary>
        /// Ouvre les liaisons et les champs de consolidation
        /// </summary>
        private void MiseAJourLaision()
        {
            // toutes les liaisons ouvertes
            foreach (var item in Liaisons)
            {
                // Every link is expanded, then every node of the destination-field tree, walked by
                // EnumererArbreChamp; the caller has already checked SelectedComplementModeleVM
                // for null.
                item.IsOuvert = true;
            }
            // les champs de consolidation ouvert
            foreach (var item in ChampVMHelper.EnumererArbreChamp(ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations))
            {
                item.IsOuvert = true;
            }
        }



        /// <summary>
        /// Génère une liaison parent/enfant selon le champ passé en paramètre
        /// </summary>
        /// <param name="champs"></param>
        /// <returns></returns>
        private LiaisonVM GenererLaison(List<ChampComplementVM> champs)
        {
            // First throws when no entry carries the parent/child link identifier; the
            // null-conditional lets null entries be skipped by the search instead of throwing.
            ChampComplementVM champComplement = champs.First(x => x?.Identifiant == LiaisonDetail.CONSTANTE_ID_LIAISON_PARENT_FILS);
            // The link is bound to the final report and the multi-report's model and is named
            // after the parent/child field.
            LiaisonVM liaisonVM = new LiaisonVM(new Liaison(ReportFinalVM.ObjetBinded, ObjetBinded.Modele), this, SelecteurMultiReport)
            {
                //On affecte un nom à la liaison par défaut sur le nom du champ
                Nom = champComplement.Nom
            };

            // Pairs the i-th field with the i-th sub-report, so the list is read in SousReports
            // order; a null entry gives a detail with a null field.
            int cpt = 0;
            foreach (var champ in champs)
            {
                liaisonVM.LiaisonDetails.Add(new LiaisonDetailVM(liaisonVM, new LiaisonDetail(SousReports[cpt].ObjetBinded, champ?.ObjetBinded), this, SelecteurMultiReport));
                cpt++;
            }
            // InitChamp runs after all details are added so it sees the complete set.
            liaisonVM.ObjetBinded.InitChamp();
            return liaisonVM;
        }

        internal void RegenererLiaisons()
        {
            // Selection is cleared first because the links it may point to are about to be
            // replaced.
            SelecteurMultiReport.Deselectionner(true);
            List<LiaisonVM> resultatDemandePerso;
            // With no existing link there is nothing to merge and no question is asked: the final
            // report's links are used directly.
            if (Liaisons.Count == 0)
            {
                //Si il n'y a pas de liaison, on récupère juste les liaisons du report final
                resultatDemandePerso = GetLiaisonsReportFinal();
            }
            else
            {
                // Candidate list taken from the final report; rebuilt links are merged into it
                // below.
                List<LiaisonVM> liaisonChampSupprimer = GetLiaisonsReportFinal();

                List<LiaisonVM> liaisonAjouter = new List<LiaisonVM>();
                foreach (var liaison in Liaisons)
                {
                    foreach (var liaisonDetail in liaison.LiaisonDetails)
                    {
                        // Each detail refreshes its field list and the rename rule is re-checked
                        // before the link is copied.
                        liaisonDetail.RefreshChamps();
                    }
                    liaison.renameRule.Verifier();
                    // The rebuilt link is a new LiaisonVM over Cloneur.Cloner of the existing
                    // model, keeping the existing name.
                    LiaisonVM liaisonManquante = new LiaisonVM(Cloneur.Cloner(liaison.ObjetBinded), this, SelecteurMultiReport)
                    {
                        Nom = liaison.Nom
                    };

                    // Adds details for sub-reports the link lacks, drops details of vanished
                    // sub-reports and re-matches fields by name.
                    gis_ComplementerLiaisons(liaisonManquante);

                    // A link is kept only if more than one detail stays active: two active details
                    // keep it, one drops it.
                    if (liaisonManquante.LiaisonDetails.Count(x => x.IsActif) > 1)
                    {
                        liaisonAjouter.Add(liaisonManquante);
                    }
                }

                //On fusionne les nouvelles avec les anciennes, à l'emplacement des anciennes
                foreach (var item in liaisonAjouter)
                {
                    // A rebuilt link replaces a same-named candidate at that candidate's index,
                    // else it is appended. Example: candidates [A, B, C] with rebuilt B give [A,
                    // B', C]; rebuilt D gives [A, B, C, D].
                    LiaisonVM cacheLaison = liaisonChampSupprimer.GetByNomOrDefault(item.Nom);
                    if (cacheLaison != null)
                    {
                        int positionAncienneLaisonSupprimer = liaisonChampSupprimer.IndexOf(cacheLaison);
                        liaisonChampSupprimer.Remove(cacheLaison);
                        liaisonChampSupprimer.Insert(positionAncienneLaisonSupprimer, item);
                    }
                    else
                    {
                        liaisonChampSupprimer.Add(item);
                    }
                }

                // A merged link counts as missing when no existing link has its name, or when one
                // of its details names a report (other than the current-report constant) absent
                // from the existing link's details; the search stops at the first hit.
                bool isLiaisonManquante = false;
                //On regarde si nouvelle liaison il y a
                foreach (LiaisonVM laisonChampSupprimerItem in liaisonChampSupprimer)
                {
                    LiaisonVM liaisonOriginelle = Liaisons.GetByNomOrDefault(laisonChampSupprimerItem.Nom);

                    if (liaisonOriginelle == null)
                    {
                        isLiaisonManquante = true;
                        break;
                    }

                    List<LiaisonDetailVM> detailsSupprimer = laisonChampSupprimerItem.LiaisonDetails
                        .Where(x => x.ReportNotAdmin != null && x.NomReportOuIndeterminer != LiaisonDetail.CONSTANTE_REPORT_ACTUEL)
                        .ToList();
                    List<LiaisonDetailVM> detailsOriginels = liaisonOriginelle.LiaisonDetails
                        .Where(x => x.ReportNotAdmin != null && x.NomReportOuIndeterminer != LiaisonDetail.CONSTANTE_REPORT_ACTUEL)
                        .ToList();

                    if (detailsSupprimer.Any(x => !detailsOriginels.Any(y => y.NomReportOuIndeterminer == x.NomReportOuIndeterminer)))
                    {
                        isLiaisonManquante = true;
                        break;
                    }
                }

                // Any answer other than Yes keeps just the rebuilt existing links; Yes, or no
                // missing link, applies the full merged list.
                if (isLiaisonManquante && Prompt.ShowQuestion(Traduction.rs_DesLiaisonsSemblentManquantesVVLesAjouter) != EnumDialogResult.Yes)
                {
                    resultatDemandePerso = liaisonAjouter;
                }
                else
                {
                    resultatDemandePerso = liaisonChampSupprimer;
                }
            }

            // The chosen list is applied through one RegenerateLiaisonsAction, so the whole
            // regeneration is undone as one step.
            RegenerateLiaisonsAction travail = new RegenerateLiaisonsAction(this, Liaisons, resultatDemandePerso, ReportFinalVM.SelectedComplementModeleVM.ObjetBinded);
            _BuilderBase.UndoRedoManager.AjouterEtDo(travail);
        }

        private void gis_ComplementerLiaisons(LiaisonVM liaison)
        {
            // Step one: any sub-report whose bound report no sub-report detail references,
            // compared by object, gets a new empty detail.
            foreach (ReportVM rapportSousReport in SousReports)
            {
                //Si toutes les liaisons ne son pas encore créées, mais qu'il y a des rapports en plus, on les ajoute à la liaison
                if (liaison.LiaisonDetails.All(x => x.Report != rapportSousReport.ObjetBinded))
                {
                    LiaisonDetailVM rratrapageOubliRapportSousReportlib = new LiaisonDetailVM(liaison, new LiaisonDetail((rapportSousReport.ObjetBinded)), this, SelecteurMultiReport);
                    liaison.LiaisonDetails.Add(rratrapageOubliRapportSousReportlib);
                }
            }

            //Les liaisons étant un peu trop mal généré on les nettoies avant
            foreach (LiaisonDetailVM item in liaison.LiaisonDetails.Where(IsLiaisonDetailSansSousReport).ToList())
            {
                // Step two: details whose report name matches no sub-report name are removed; the
                // ToList snapshot keeps the removal from changing the sequence being walked.
                _ = liaison.LiaisonDetails.Remove(item);
            }

            //On rattrape les erreurs de liaison quand on en change le nom ou autre
            foreach (LiaisonDetailVM item in liaison.LiaisonDetails.Where(x => x.NomReportOuIndeterminer != LiaisonDetail.CONSTANTE_REPORT_ACTUEL))
            {
                // Step three: each detail not on the current report takes the active field whose
                // name equals the link's name; with no match and more than two sub-reports it
                // takes the first field of its list, otherwise its field is left as is.
                NommableChampVM champCorrespondant = item.Champs.Where(y => y.IsActif).GetByNomOrDefault(liaison.Nom, y => y.Nom);
                if (champCorrespondant != null)
                {
                    item.Champ = champCorrespondant;
                }
                else if (SousReports.Count > 2)
                {
                    // First throws if the detail's field list is empty.
                    item.Champ = item.Champs.First();
                }
            }
            foreach (LiaisonDetailVM item in liaison.LiaisonDetails.Where(x => x.Report == null).ToList())
            {
                // Last, details with no report at all are removed, again from a snapshot.
                _ = liaison.LiaisonDetails.Remove(item);
            }
        }

        /// <summary>
        /// True when no sub-report's name equals the detail's report name; with no sub-reports at
        /// all, All on the empty sequence makes every detail count as orphaned.
        /// </summary>
        private bool IsLiaisonDetailSansSousReport(LiaisonDetailVM liaisonDetail)
        {
            return SousReports.Select(x => x.Nom).All(nom => nom != liaisonDetail.NomReportOuIndeterminer);
        }

        /// <summary>
        /// Vérifie l'utilisation des champs du report final
        /// </summary>
        private void gis_VerifierLesUtilisationDesChamps()
        {
            List<ChampReportVM> champsASupprimer = new List<ChampReportVM>();
            List<Champ> champsLiaison = new List<Champ>();
            // Collects the bound Champ of every complement field in the destination tree; a used
            // field counts as a link field if it is flagged IsChampLiaison or appears in this
            // list.
            champsLiaison.AddRange(ChampVMHelper.EnumererArbreChamp(ReportFinalVM.SelectedComplementModeleVM.ChampsDestinations).OfType<ChampComplementVM>().Select(x => x.ObjetBinded));
            foreach (ChampReportVM item in ReportFinalVM.GetChampsUtilised())
            {
                List<Champ> champsUtilises = new List<Champ>();
                // Fills champsUtilises with the fields this final-report field uses, resolved
                // against the multi-report's model.
                item.ObjetBinded.RemplirChampUtilise(champsUtilises, ObjetBinded.Modele, false);
                // Only active used fields decide: none of them a link field means removal; link
                // and other fields mixed means deactivation; only link fields leaves the field
                // alone. Example: {column A} is removed, {link X, column A} is deactivated, {link
                // X} stays.
                if (champsUtilises.Count(x => x.IsActif) > 0)
                {
                    bool isSansChampLiaison = true;
                    bool contientAutreChamp = false;
                    foreach (Champ itemChamp in champsUtilises.Where(x => x.IsActif))
                    {
                        var isChampLiaisonClone = champsLiaison.Contains(itemChamp);
                        if (itemChamp.IsChampLiaison || isChampLiaisonClone)
                        {
                            isSansChampLiaison = false;
                        }
                        else
                        {
                            contientAutreChamp = true;
                        }
                    }

                    if (isSansChampLiaison)
                    {
                        champsASupprimer.Add(item);
                    }
                    else if (contientAutreChamp)
                    {
                        item.IsActif = false;
                    }
                }
                // Rules and warnings are re-checked for every used field, including those just
                // deactivated or marked for removal.
                RegleHelper.Verifier(item.Regles);
                RegleHelper.Verifier(item.Avertissements);
            }
            // Report-level rules are checked after the per-field pass.
            ReportFinalVM.GetReportKiRules().Verifier();
            ReportFinalVM.RegleReportContientChampObsolete.Verifier();
            foreach (ChampReportVM item in champsASupprimer)
            {
                // Removal waits until after the loop, so nothing is removed while
                // GetChampsUtilised is still being walked; each field leaves the list returned by
                // GetListeChamps.
                _ = item.GetListeChamps().Remove(item);
            }
        }

        private void gis_VerifierFiltres()
        {
            // Walks every report filter of the WHERE builder, then of the HAVING builder; rules go
            // through VerifierAsync while warnings are checked synchronously.
            foreach (FiltreReportVM itemFiltre in ReportFinalVM.FiltreWhereBuilder.FiltreGroupe.Enumerer().OfType<FiltreReportVM>())
            {
                RegleHelper.VerifierAsync(itemFiltre.Regles);
                RegleHelper.Verifier(itemFiltre.Avertissements);
            }

            foreach (FiltreReportVM itemFiltre in ReportFinalVM.FiltreHavingBuilder.FiltreGroupe.Enumerer().OfType<FiltreReportVM>())
            {
                RegleHelper.VerifierAsync(itemFiltre.Regles);
                RegleHelper.Verifier(itemFiltre.Avertissements);
            }
        }

        internal void ApplySelectedReport(ReportVM report)
        {
            // A null report means the final report; the re-check runs only when that report has a
            // selected complement model.
            if (report == null && (_ReportFinal.SelectedComplementModeleVM != null))
            {
                // All fields are first reset as not controlled, before any rule below runs.
                _ReportFinal.SelectedComplementModeleVM.SetTousLesChampsCommePasContole();
                foreach (ChampReportVM champ in ReportFinalVM.GetChampsUtilised().Where(x => x.IsActif))
                {
                    // Only a field whose displayed name still equals its bound name gets the
                    // formula label computed against the final report; renamed fields keep their
                    // name.
                    if (champ.Nom == champ.ObjetBinded.Nom)
                    {
                        champ.Nom = champ.ObjetBinded.LibellePourFormule(ReportFinalVM.ObjetBinded);
                    }
                    champ.GetRegleFormule().VerifierAsync();
                    champ.RegleUtiliseChampObsolete.VerifierAsync();
                }
                // Links are expanded first, then field usage is checked (which may remove or
                // deactivate fields), then filters are checked against the result.
                MiseAJourLaision();
                gis_VerifierLesUtilisationDesChamps();
                gis_VerifierFiltres();
            }

            if (report == null)
            {
                // From here the report is never null; a null request always ends on the final
                // report.
                report = _ReportFinal;
            }

            // The builder's current report must change before the notification below, because
            // IsReportFinalMultiReport reads _BuilderBase.ReportVM.
            _BuilderBase.ReportVM = report;
            report.IsSelected = true;

            OnPropertyChanged(LambdaChampPropertyIsReportFinalMultiReport);
            if (report.IsReportFinal)
            {
                // The starter rule is checked only for the final report.
                report.RegleStarter.Verifier();
            }

            // The licence display gets the report's source when it is a SourceProjetClientVM, and
            // null for any other source.
            _BuilderBase.ManagerConfigurationVM.LicenceContainer.AfficherLicence(report?.SelectedSourceBaseVM as SourceProjetClientVM, _BuilderBase.ManagerConfigurationVM.BandeauOscillant);
        }

        /// <summary>
        /// Selectionner le report
        /// </summary>
        public void SelectionnerReportEtRegenererLiaisons(ReportVM report)
        {
            // Uses the same condition as ApplySelectedReport, so links are rebuilt only after the
            // final report has been re-checked; choosing a sub-report never rebuilds links.
            ApplySelectedReport(report);
            if (report == null && (_ReportFinal.SelectedComplementModeleVM != null))
            {
                RegenererLiaisons();
            }
        }
        #endregion
        #region Sous report

        #region SelectionnerReportCommand

        /// <summary>
        /// Selectionner le report
        /// </summary>
        public ICommand SelectionnerReportCommand => _SelectionnerReportCommand ??= new DelegateCommand<ReportVM>(SelectionnerReportEtRegenererLiaisons);
        private ICommand _SelectionnerReportCommand;

        #endregion
        #region AjouterReportCommand

        public ICommand AjouterReportCommand => _AjouterReportCommand ?? (_AjouterReportCommand = new DelegateCommand(AjouterMultiReport));
        private ICommand _AjouterReportCommand;

        private void AjouterMultiReport()
        {
            // The proposed name is the translated sub-report label in upper case followed by 1,
            // passed to NomHelper.NouveauNom with the existing sub-reports.
            string nouveauNom = NomHelper.NouveauNom(SousReports, Traduction.rs_SousReport.ToUpper() + "1", true);
            ReportExecutableBase reportFils = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(_BuilderBase.ManagerReport, ObjetBinded.IdentifiantLangueProjetEnCours);
            reportFils.Nom = nouveauNom;
            reportFils.IsSousReport = true;
            // Reads the builder's MultiReport sub-reports; when one exists, the new report copies
            // the last one's source, published folder and model.
            ReportVM derniereReport = _BuilderBase.MultiReport.SousReports.LastOrDefault();
            if (derniereReport != null)
            {
                InitialiserSourceDossierModele(reportFils, derniereReport.ObjetBinded);
            }
            // The new report is added through AddReportUndoRedo so the addition can be undone.
            AddReportUndoRedo travail = new AddReportUndoRedo(this, _BuilderBase, reportFils);
            _BuilderBase.UndoRedoManager.AjouterEtDo(travail);
        }
        #endregion
        #region DupliquerReportCommand

        public ICommand DupliquerReportCommand => _DupliquerReportCommand ?? (_DupliquerReportCommand = new DelegateCommand<ReportVM>(OnDupliquerReportCommand, CanDupliquerReportCommand));
        private ICommand _DupliquerReportCommand;

        /// <summary>
        /// Only sub-reports can be duplicated; a null parameter or the final report disables the
        /// command.
        /// </summary>
        private bool CanDupliquerReportCommand(ReportVM obj) => obj is not null && obj.IsSousReport;
        private void OnDupliquerReportCommand(ReportVM reportVM)
        {
            ReportExecutableBase reportFils = Cloneur.Cloner(reportVM.ObjetBinded);
            // The copy gets a name from NomHelper.NouveauNom seeded with its own name, then
            // ReportRegistry.AjouterSourceClientSelonNom is called with the multi-report's model.
            reportFils.Nom = NomHelper.NouveauNom(SousReports, reportFils.Nom, true);
            ReportRegistry.AjouterSourceClientSelonNom(ObjetBinded.Modele, reportFils);

            AddReportUndoRedo travail = new AddReportUndoRedo(this, _BuilderBase, reportFils);
            _BuilderBase.UndoRedoManager.AjouterEtDo(travail);
        }
        #endregion
        #region SupprimerReportCommand

        public ICommand SupprimerReportCommand => _SupprimerReportCommand ?? (_SupprimerReportCommand = new DelegateCommand<ReportVM>(gis_SupprimerReportCommand, CanSupprimerReportCommand));
        private ICommand _SupprimerReportCommand;

        private void gis_SupprimerReportCommand(ReportVM e)
        {
            // Only the Yes answer deletes; any other answer cancels.
            if (Prompt.ShowQuestion(string.Format(Traduction.rs_VVSupprimerReport, e.Nom)) == EnumDialogResult.Yes)
            {
                ReportRemovalUndoRedo action = new ReportRemovalUndoRedo(this, e);
                _BuilderBase.UndoRedoManager.AjouterEtDo(action);
            }
        }

        /// <summary>
        /// Disabled while only one sub-report exists, so these commands can't remove the last one.
        /// </summary>
        private bool CanSupprimerReportCommand(ReportVM obj) => SousReports.Count > 1;
        #endregion
        #region SupprimerReportByGroupeCommand

        public ICommand SupprimerReportByGroupeCommand => _SupprimerReportByGroupeCommand ?? (_SupprimerReportByGroupeCommand = new DelegateCommand(gis_SupprimerReportByGroupeCommand, CanSupprimerReportByGroupeCommand));
        private ICommand _SupprimerReportByGroupeCommand;

        private void gis_SupprimerReportByGroupeCommand()
        {
            // Each selected group field is matched to a sub-report by identifier; the count check
            // and the question are repeated per item, and unmatched items are skipped.
            foreach (ChampGroupeComplementVM item in ReportFinalVM.SelecteurChampDestination.SelectedItems.OfType<ChampGroupeComplementVM>())
            {
                //Recherche le report
                ReportVM reportVM = SousReports.GetByIdentifiant(item.Identifiant);
                if (reportVM != null && SousReports.Count > 1)
                {
                    if (Prompt.ShowQuestion(string.Format(Traduction.rs_VVSupprimerReport, reportVM.Nom)) == EnumDialogResult.Yes)
                    {
                        ReportRemovalUndoRedo action = new ReportRemovalUndoRedo(this, reportVM);
                        _BuilderBase.UndoRedoManager.AjouterEtDo(action);
                    }
                }
            }
        }

        private bool CanSupprimerReportByGroupeCommand()
        {
            // Enabled only when every selected item is a group field; with an empty selection All
            // returns true, and executing then does nothing.
            return SousReports.Count > 1 && ReportFinalVM.SelecteurChampDestination.SelectedItems.All(x => x is ChampGroupeComplementVM);
        }
        #endregion
        #region RenommerReportByGroupeCommand

        public ICommand RenommerReportByGroupeCommand => _RenommerReportByGroupeCommand ?? (_RenommerReportByGroupeCommand = new DelegateCommand(gis_RenommerReportByGroupeCommand, CanRenommerReportByGroupeCommand));
        private ICommand _RenommerReportByGroupeCommand;

        private void gis_RenommerReportByGroupeCommand()
        {
            // CanRenommerReportByGroupeCommand guarantees exactly one selected item and that it is
            // a group field, which makes this cast and First hold.
            ReportVM report = SousReports.GetByIdentifiant(((ChampGroupeComplementVM)ReportFinalVM.SelecteurChampDestination.SelectedItems.First()).Identifiant);
            if (report == null)
            {
                return;
            }

            // A cancelled dialog changes nothing; a confirmed name is checked for uniqueness among
            // sub-reports before anything is applied.
            if (Prompt.ShowInputDialog(Traduction.rs_NouveauNomReport, string.Format(Traduction.rs_RenommageDuReportX, report.Nom), report.Nom, out string nouveauNom))
            {
                if (!report.IsNomUniqueSousReport(nouveauNom))
                {
                    Prompt.ShowInformation(Traduction.rs_CeNomDeReportEstDejaUtilised);
                    return;
                }

                // The old and new names go to RenameReportCommand so undo can restore the old one.
                RenameReportCommand travail = new RenameReportCommand(report, report.Nom, nouveauNom);
                UndoRedoManager.AjouterEtDo(travail);
            }
        }

        private bool CanRenommerReportByGroupeCommand()
        {
            return ReportFinalVM.SelecteurChampDestination.SelectedItems.Count == 1 && ReportFinalVM.SelecteurChampDestination.SelectedItems.First() is ChampGroupeComplementVM;
        }
        #endregion
        #region OuvrirSousReportByGroupeCommand

        public ICommand OuvrirSousReportByGroupeCommand => _OuvrirSousReportByGroupeCommand ?? (_OuvrirSousReportByGroupeCommand = new DelegateCommand(gis_OuvrirSousReportByGroupeCommand, CanOuvrirSousReportByGroupeCommand));
        private ICommand _OuvrirSousReportByGroupeCommand;

        private void gis_OuvrirSousReportByGroupeCommand()
        {
            // Same lookup as the rename command; the non-null report means no link regeneration
            // follows.
            ReportVM report = SousReports.GetByIdentifiant(((ChampGroupeComplementVM)ReportFinalVM.SelecteurChampDestination.SelectedItems.First()).Identifiant);
            if (report == null)
            {
                return;
            }

            SelectionnerReportEtRegenererLiaisons(report);
        }

        private bool CanOuvrirSousReportByGroupeCommand()
        {
            return ReportFinalVM.SelecteurChampDestination.SelectedItems.Count == 1 && ReportFinalVM.SelecteurChampDestination.SelectedItems.First() is ChampGroupeComplementVM;
        }
        #endregion
        #endregion
        #region Liaison
        #region AjouterLiaison

        public ICommand AjouterLiaisonCommand => _AjouterLiaisonCommand ?? (_AjouterLiaisonCommand = new DelegateCommand<bool>(gis_AjouterLiaisonCommand));
        private ICommand _AjouterLiaisonCommand;

        /// <summary>
        /// With demanderParametre true the new link is only handed to the link window; with false
        /// it is named and added at once.
        /// </summary>
        private void gis_AjouterLiaisonCommand(bool demanderParametre)
        {
            Liaison modele = new Liaison(ReportFinalVM.ObjetBinded, ObjetBinded.Modele);
            // Aligns the new link's details with the final report's sub-report list before the
            // view model wraps it.
            gis_ValiderListeLiaison(modele);
            LiaisonVM modeleVM = new LiaisonVM(modele, this, SelecteurMultiReport);

            if (demanderParametre)
            {
                FenetreLiaisonDC fenetreLiaison = new FenetreLiaisonDC(this, true, _BuilderBase.UndoRedoManager, modeleVM);
                GalroVik.RUI.Vue.WindowManager.ShowWindow(new LinkWindow(fenetreLiaison), fenetreLiaison, true);
            }
            else
            {
                modele.InitChamp();
                Champ champ = modele.GetChamp();
                // The field gets an identifier within the multi-report's model, built from a
                // lexicon prefix and the field's name.
                GenerateurIdentifiant.GenererEtModifierId<IChampBase>((IGenerateurIdentifiant<IChampBase>)ObjetBinded.Modele, champ, true, Lexique.Lexique_MultiReport_0017_ChampPersonnaliser + champ.Nom, true);

                // Named after the link count: with 3 links the name is the field label followed by
                // 4; the rename rule then checks it.
                modeleVM.Nom = Traduction.rs_Champ + (Liaisons.Count + 1);
                modeleVM.IsOuvert = true;
                modeleVM.renameRule.Verifier();

                // The link is added through AjouterElement with index -1, so the addition can be
                // undone.
                AjouterElement<LiaisonVM> a = new AjouterElement<LiaisonVM>(Liaisons, modeleVM, Traduction.rs_AjoutDUneLiaisonDeConsolidation, -1);
                _BuilderBase.UndoRedoManager.AjouterEtDo(a);
            }
        }

        private void gis_ValiderListeLiaison(Liaison modele)
        {
            //On vérifie si l'objet n'est pas supprimé
            List<ReportExecutableBase> listReportActif = ReportFinalVM.ObjetBinded.SousReportList;
            // Details whose report is no longer among the sub-reports are removed first.
            _ = modele.LiaisonDetails.RemoveAll(x => !listReportActif.Contains(x.Report));
            // Then each uncovered sub-report gets a detail, leaving one detail per sub-report:
            // survivors first, new ones after.
            foreach (ReportExecutableBase itemReport in listReportActif.Except(modele.LiaisonDetails.Select(x => x.Report)))
            {
                modele.LiaisonDetails.Add(new LiaisonDetail(itemReport));
            }
        }
        #endregion
        #region OuvrirLiaisonCommand

        public ICommand OuvrirLiaisonCommand => _OuvrirLiaisonCommand ?? (_OuvrirLiaisonCommand = new DelegateCommand(gis_OuvrirLiaisonCommand, CanOuvrirLiaisonCommand));
        private ICommand _OuvrirLiaisonCommand;

        private void gis_OuvrirLiaisonCommand()
        {
            // CanOuvrirLiaisonCommand guarantees the first selected item is a link or a link
            // detail; a detail is resolved to its parent link.
            ISelectable itemSelectionner = SelecteurMultiReport.SelectedItems.First();

            //Peut-être est-ce le détail de la liaison, donc préférable d'aller taper dans la liaison
            if (!(itemSelectionner is LiaisonVM liaisonVM))
            {
                liaisonVM = ((LiaisonDetailVM)itemSelectionner).GetParentLiaison();
            }

            FenetreLiaisonDC fenetreLiaison = new FenetreLiaisonDC(this, false, _BuilderBase.UndoRedoManager, liaisonVM);
            GalroVik.RUI.Vue.WindowManager.ShowWindow(new LinkWindow(fenetreLiaison), fenetreLiaison, true);
        }


        private bool CanOuvrirLiaisonCommand()
        {
            ISelectable itemSelectionner = SelecteurMultiReport.SelectedItems.FirstOrDefault();
            // Requires at least one link and a first selected item that is a link or a link
            // detail.
            return Liaisons.Any() && itemSelectionner is not null && (itemSelectionner is LiaisonVM || itemSelectionner is LiaisonDetailVM);
        }
        #endregion
        #region RenommerLiaisonCommand

        public ICommand RenommerLiaisonCommand => _RenommerLiaisonCommand ?? (_RenommerLiaisonCommand = new DelegateCommand<ObservableCollection<ISelectable>>(gis_RenommerLiaisonCommand, CanRenommerLiaisonCommand));
        private ICommand _RenommerLiaisonCommand;


        private void gis_RenommerLiaisonCommand(ObservableCollection<ISelectable> selectedItems)
        {
            LiaisonVM liaisonVM = (LiaisonVM)selectedItems.First();
            // Renaming only switches the link into in-place editing; no undo action is recorded
            // here.
            liaisonVM.IsInEdition = true;
        }

        private bool CanRenommerLiaisonCommand(ObservableCollection<ISelectable> selectedItems)
        {
            return selectedItems is not null && selectedItems.Count == 1 && selectedItems.First() is LiaisonVM;
        }
        #endregion
        #region SupprimerLiaisonCommand

        public ICommand SupprimerLiaisonCommand => _SupprimerLiaisonCommand ?? (_SupprimerLiaisonCommand = new DelegateCommand(gis_SupprimerLiaisonCommand, CanSupprimerLiaisonCommand));
        private ICommand _SupprimerLiaisonCommand;

        private void gis_SupprimerLiaisonCommand()
        {
            ObservableCollection<ISelectable> selectedItems = SelecteurMultiReport.SelectedItems;

            LiaisonVM liaison = selectedItems.First() as LiaisonVM;

            if (liaison is null)
            {
                // A selected detail stands for its parent link, as in the open command.
                if (selectedItems.First() is LiaisonDetailVM liaisonDetails)
                {
                    liaison = liaisonDetails.GetParentLiaison();
                }
            }

            // Selection is cleared before the question, whatever the answer.
            SelecteurMultiReport.Deselectionner(true);
            if (liaison is not null)
            {
                // The wording depends on whether the link is in Liaisons (a link) or not (a
                // consolidation field).
                string message = Liaisons.Contains(liaison) ? Traduction.rs_VVSupprimerLiaison : Traduction.rs_VVSupprimerChampConsolidation;
                List<NommableChampVM> champASupprimer = liaison.LiaisonDetails.Select(x => x.Champ).Where(x => x is not null).ToList();
                // The warning prefix is added when the distinct names of active fields don't match
                // the number of non-null fields: active [A, A] give 1 against 2, and so does [A
                // active, B inactive].
                if (champASupprimer.Where(x => x.IsActif).Select(x => x.Nom).Distinct().Count() != champASupprimer.Count)
                {
                    message = Traduction.rs_SuppressionLiaisonAvecChampsIdentiques + Lexique.Lexique_MultiReport_0015_mais + message;
                }

                if (Prompt.ShowQuestion(message) == EnumDialogResult.Yes)
                {
                    // RemoveLinkUndo gets the final report, the collection and the link, so the
                    // removal can be undone.
                    RemoveLinkUndo travail = new RemoveLinkUndo(ReportFinalVM, Liaisons, liaison);
                    _BuilderBase.UndoRedoManager.AjouterEtDo(travail);
                }
            }
        }


        private bool CanSupprimerLiaisonCommand()
        {
            ObservableCollection<ISelectable> selectedItems = SelecteurMultiReport.SelectedItems;
            return selectedItems is not null && selectedItems.Count == 1 && (selectedItems.First() is LiaisonVM || selectedItems.First() is LiaisonDetailVM);
        }
        #endregion
        #region RegenererLiaisonCommand

        /// <summary>
        /// No CanExecute is given, so regeneration is always available.
        /// </summary>
        public ICommand RegenererLiaisonCommand => _RegenererLiaisonCommand ?? (_RegenererLiaisonCommand = new DelegateCommand(RegenererLiaisons));
        private ICommand _RegenererLiaisonCommand;
        #endregion
        #endregion

        #region ControlePourDrop

        #region Méthodes d'interface

        public bool IsAllowDrag(object objet)
        {
            // A report can be dragged only when it is a sub-report.
            if (objet is ReportVM report)
            {
                return IsAllowDrag(report);
            }

            if (objet is IList list)
            {
                if (list.Count <= 0)
                {
                    return false;
                }
                // A list is judged by the type of its first element; OfType then ignores elements
                // of other types, and each kept element only has to be non-null.
                if (list[0] is ILiaisonVM)
                {
                    return list.OfType<ILiaisonVM>().All(CanReOrdorn);
                }
                else if (list[0] is IChampBaseComplementVM)
                {
                    return list.OfType<IChampBaseComplementVM>().All(CanReOrdorn);
                }
            }

            // Empty lists and any other object are refused.
            return false;
        }

        private bool CanReOrdorn(ILiaisonVM arg)
        {
            return arg != null;
        }

        bool CanReOrdorn(IChampBaseComplementVM arg)
        {
            return arg != null;
        }


        public bool IsReceveurGroupe(object objet)
        {
            // Never acts as a group receiver.
            return false;
        }
        #region IsAllowDrop

        bool IsAllowDrag(ReportVM arg)
        {
            return arg != null && arg.IsSousReport;
        }

        /// <summary>
        /// Nothing needs finishing once a drag ends.
        /// </summary>
        public void FinaliserDrag()
        {
        }

        public DragDropEffects IsAllowDrop(object objet)
        {
            // Only reports can be dropped here; anything else gets None.
            if (objet is ReportVM report)
            {
                return IsAllowDrop(report);
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Methode appelé dans la vue par le isAllow et le drop
        /// </summary>
        public DragDropEffects IsAllowDrop(ReportVM objetADropper)
        {
            // Every report drop is accepted as a move, whichever report it is.
            return DragDropEffects.Move;
        }


        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            // Drops of other objects are ignored.
            if (objet is ReportVM report)
            {
                Dropper(report, index, draggable);
            }
        }
        public void Dropper(ReportVM objet, int index, IConteneurDraggable draggable)
        {
            // The drop index goes to MoveSubReportUndoRedo so the move can be undone; the source
            // container is not used.
            UndoRedoManager.AjouterEtDo(new MoveSubReportUndoRedo(this, objet, index));
        }
        #endregion
        #endregion

        #region Autre méthode

        /// <summary>
        /// Propage le champ aux sous reports
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="isSelected"></param>
        internal void PropagerChamp(Champ champ, bool isSelected)
        {
            // Each sub-report receives the field and the selection flag through its
            // AssignerChampsAuxLiaisons.
            SousReports.ForEach(sousReport => sousReport.AssignerChampsAuxLiaisons(champ, isSelected));
        }


        /// <summary>
        /// Permet de savoir si le report est dans le report final
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        internal bool ReferencesReport(ReportExecutableBase report)
        {
            // Compares bound objects by reference: the final report's own object, or any
            // sub-report's object.
            return report == ReportFinalVM.ObjetBinded || SousReports.Any(x => x.ObjetBinded == report);
        }
        #endregion

        #region Interface IConteneurLiaison
        /// <summary>
        /// Permet de récupérer le report par rapport au champ
        /// </summary>
        /// <param name="objet"></param>
        /// <returns></returns>
        public ReportExecutableBase GetTable(LiaisonDetail objet)
        {
            // Resolves the sub-report by the detail report's name, not by object reference.
            return SousReports.GetByNom(objet.Report.Nom).ObjetBinded;
        }

        /// <summary>
        /// Retourne les champs disponibles pour le détail de liaison
        /// </summary>
        public IEnumerable<NommableChampVM> MiseAJourChamps(LiaisonDetail liaison)
        {
            // Offers the sub-report's active fields, each labelled with its formula label against
            // the multi-report's model.
            List<NommableChampVM> champDisponible = new List<NommableChampVM>(GetTable(liaison).GetChamps().Where(x => x.IsActif).Select(CreerNommableChamp));

            // With more than two sub-reports an artificial entry with a null field is put first: 3
            // sub-reports with 5 active fields give 6 entries.
            if (SousReports.Count > 2)
            {
                //Ajoute le champ artificiel si plus de 2 sous reports
                champDisponible.Insert(0, new NommableChampVM(null, q => Lexique.Lexique_MultiReport_0013_ChampArtificielPourRattraper, null));
            }
            return champDisponible;
        }

        private NommableChampVM CreerNommableChamp(ChampReport champ)
        {
            return new NommableChampVM(champ, GetLibelleChamp, null);
        }

        private string GetLibelleChamp(Champ champ)
        {
            return champ.LibellePourFormule(ObjetBinded.Modele);
        }

        private static ReportExecutableBase Convertir(LiaisonDetailVM c)
        {
            return c.Report;
        }
        #endregion




        #region GetMultiReport

        /// <summary>
        /// Crée le multi report englobant le sous report
        /// </summary>
        /// <param name="report"></param>
        /// <param name="manager"></param>
        /// <param name="builder"></param>
        /// <param name="isDemanderCreerReport"></param>
        /// <returns></returns>
        public static ReportExecutableBase GetMultiReport(ReportExecutableBase report, MyBuilder.BI.BI.Interface.IManagerReport manager, BuilderBaseDC builder, bool isDemanderCreerReport)
        {
            // A report already flagged as multi-report is returned as it stands and no wrapper
            // is created.
            if (report.IsMultiReport)
            {
                return report;
            }

            //Création du multi report
            ReportExecutableBase multiReport = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(manager, report.IdentifiantLangueProjetEnCours);
            // The new wrapper gets the builder's preferences, and the given report becomes its
            // first sub-report.
            builder.Preference.AppliquerPreference(multiReport);
            multiReport.SousReportList.Add(report);
            GenerateurIdentifiant.GenererEtModifierId(multiReport, report, true, string.Empty);
            // An unnamed report gets its title, or the sub-report label with 1, as the proposal; a
            // cancelled dialog keeps the proposal.
            if (string.IsNullOrWhiteSpace(report.Nom))
            {
                string cache = (report.HasTitre() ? report.ProprieteGenerale.TitreReport.TexteOrigine : Traduction.rs_SousReport.ToUpper() + "1");
                string nouveauNom = NomHelper.NouveauNom(multiReport.SousReportList, cache, true);
                report.Nom = Prompt.ShowInputDialog(Traduction.rs_NomDuReportEnCours, report.IsConsolidation ? Traduction.rs_ConsolidationDeReport : Traduction.rs_CroisementDeReport, nouveauNom, out string k) ? k : nouveauNom;
            }

            // Flags are set after naming; the wrapper's source is a SourceMultiReport over itself,
            // and it copies the report's type.
            multiReport.IsMultiReport = true;
            report.IsSousReport = true;

            //Affectation de la source
            multiReport.AffecterSource(new SourceMultiReport(multiReport));
            multiReport.TypeReport = report.TypeReport;


            // A second sub-report is offered only when isDemanderCreerReport is true and the
            // answer is Yes.
            if (isDemanderCreerReport && Prompt.ShowQuestion(Traduction.rs_VoulezVousCreerUnAutreReport) == EnumDialogResult.Yes)
            {
                string nomProportion = NomHelper.NouveauNom(multiReport.SousReportList, Traduction.rs_SousReport.ToUpper() + "1", true);
                string nom;
                // Repeats until the name is not used by any sub-report; a cancelled dialog falls
                // back to the proposal.
                do
                {
                    if (!Prompt.ShowInputDialog(Traduction.rs_NomDuNouveauReport, report.IsConsolidation ? Traduction.rs_ConsolidationDeReport : Traduction.rs_CroisementDeReport, nomProportion, out nom))
                    {
                        nom = nomProportion;
                    }

                    if (multiReport.SousReportList.Any(x => x.Nom == nom))
                    {
                        Prompt.ShowInformation(Traduction.rs_CeNomDeReportEstDejaUtilised);
                    }
                }
                while (multiReport.SousReportList.Any(x => x.Nom == nom));

                ReportExecutableBase sousReportFils = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(builder.ManagerReport, report.IdentifiantLangueProjetEnCours);
                sousReportFils.Nom = nom;
                sousReportFils.IsSousReport = true;
                // The new sub-report copies the consolidation flag, gets an identifier and
                // preferences, and takes source, folder and model from the first report before
                // being appended.
                sousReportFils.IsConsolidation = report.IsConsolidation;
                GenerateurIdentifiant.GenererEtModifierId(multiReport, sousReportFils, true, string.Empty);
                builder.Preference.AppliquerPreference(sousReportFils);
                InitialiserSourceDossierModele(sousReportFils, report);
                multiReport.SousReportList.Add(sousReportFils);
            }

            return multiReport;
        }

        public static void InitialiserSourceDossierModele(ReportExecutableBase newReport, ReportExecutableBase reportReference)
        {
            // Copies the source, published folder and model from the reference report onto the new
            // one.
            newReport.AffecterSource(reportReference.Source);
            newReport.DossierPublied = reportReference.DossierPublied;
            // Copie du modèle
            newReport.Modele = reportReference.Modele;
        }
        #endregion
        #endregion
    }
}
