/*
 * Wraps a ReportExecutableBase in an editable view model, and its constructor sets up everything
 * that view model needs. It first rebuilds the WHERE filter formula. It then creates the selectors
 * for destination fields, report fields and the two filter zones, and the sub view models for the
 * pivot table, listing and cell. Next come the ribbon property panels, the report-type list, the
 * rules and warnings, and the title formula editor. Most of these children get the same
 * UndoRedoManager, so edits made through any of them go into one undo history. Finally it picks
 * the initial visualisation state: from the multi-report and sub-report flags when there is no
 * source, or by selecting the default source and model and re-checking every rule when there is
 * one.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyBuilder.RUI.VueModele.Ribbon;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
#endregion

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, ISelectionAnnulable
    {
        #region Fields

        /// <summary>
        /// Selector for the filter zone whose changes go to OnFiltreHavingSelectionChanged; it is
        /// given to filtreGestionPrincipal, which is built with the flag false.
        /// </summary>
        private readonly MyKernel.RUI.VueModele.SelecteurUnique<IFiltreBaseVM> selecteurFiltrePrincipal;
        /// <summary>
        /// Selector for the filter zone whose changes go to OnFiltreWhereSelectionChanged; it is
        /// given to filtreGestionSecondaire, which is built with the flag true.
        /// </summary>
        private readonly MyKernel.RUI.VueModele.SelecteurUnique<IFiltreBaseVM> selecteurFiltreSecondaire;
        private IModeleSource ModeleSource;
        private bool IsUndoSuspended;
        private bool isInitialisationEnCours;
        private readonly PreferenceBuilder preferenceBuilder;
        private readonly UndoRedoManager gestionnaireAnnulation;
        private readonly ManagerProjetBuilderBase managerProjetBuilder;
        private readonly RegleNomZone regleNomZoneValidation;
        private RegleLambda regleLambdaDemarrage;
        private bool isChangementEnCours;
        private readonly ProprieteTableauCroiseVM ribbonProprieteTableau;
        private readonly ProprieteListingVM ribbonProprieteListing;
        private readonly ProprieteGeneraleVM ribbonProprieteGenerale;
        private readonly ProprieteGraphiqueVM ribbonProprieteGraphique;
        private readonly ProprieteJaugeVM ribbonProprieteJauge;
        private readonly UniqueNamesRule controleurReportNl;
        /// <summary>
        /// Starts at VueSources; the constructor assigns it directly only when the report has no
        /// source, otherwise it is left to SelectDefaultSourceAndModele and later changes.
        /// </summary>
        private EnumEtatVisualisationBuilder etatVisualisationCourant = EnumEtatVisualisationBuilder.VueSources;
        private static readonly string cleTitreFormule;
        private static readonly string cleNomReport;
        private ISourceVM<SourceBase> sourceVmCourante;
        private static readonly string cleSourceLibelle;
        private static readonly string cleSourceCode;
        private static readonly string cleSourceDescription;
        private bool isSourceModifiee;
        private static readonly string cleDossierLibelle;
        private static readonly string cleDossierCode;
        private DossierPubliedVM dossierPublieVm;
        private static readonly string cleModeleLibelle;
        private bool isModelePublie;
        private static readonly string cleModeleCode;
        private static readonly string cleModeleDescription;
        private ModelePubliedVM modelePublieVM;
        private static readonly string cleRegleNom;
        private readonly ReportAvertissementsGestionnaire gestionnairePreferences;
        private readonly ReportFieldsRule controleurPi;
        private readonly RegleBase regleBasePrincipale;
        private static readonly string cleRegleInformation;
        private readonly RegleInformation regleInformationMultiReport;
        private readonly RegleBase regleBaseSecondaire;
        private readonly ReportFormulaRule controleurKw;
        private readonly RegleReportChampsNecessaires regleChampsNecessaires;
        private readonly ReportChampsRule controleurKi;
        private readonly MyBuilder.RUI.VueModele.Regles.RegleReportContientChampObsolete regleChampObsolete;
        private static readonly string cleChampNecessaire;
        private static readonly string cleChampObsolete;
        private readonly TableauCroiseVM tableauCroiseVm;

        private MyObservableChampReportCollection collectionChampsTableau;
        private static readonly string cleTableauTitre;
        private NommableTraduisibleSimpleVM nommableTableau;

        private MyObservableChampReportCollection collectionChampsListing;
        private static readonly string cleListingTitre;
        private NommableTraduisibleSimpleVM nommableListing;
        private List<ChampReport> listeChampsListing;

        private MyObservableChampReportCollection collectionChampsGraphique;
        private static readonly string cleGraphiqueTitre;
        private NommableTraduisibleSimpleVM nommableGraphique;
        private List<ChampReport> listeChampsGraphique;

        private MyObservableChampReportCollection collectionChampsJauge;
        private static readonly string cleJaugeTitre;
        private NommableTraduisibleSimpleVM nommableJauge;
        private List<ChampReport> listeChampsJauge;

        private MyObservableChampReportCollection collectionChampsCellule;
        private static readonly string cleCelluleTitre;
        private NommableTraduisibleSimpleVM nommableCellule;
        private List<ChampReport> listeChampsCellule;

        private MyObservableChampReportCollection collectionChampsCroise;
        private static readonly string cleCroiseTitre;
        private NommableTraduisibleSimpleVM nommableCroise;
        private static readonly string cleCroiseSousTitre;
        private NommableTraduisibleSimpleVM nommableCroiseSousTitre;
        private List<ChampReport> listeChampsCroiseSousTitre;

        private MyObservableChampReportCollection collectionChampsCroiseSousTitre;
        private static readonly string cleCroiseLigne;
        private NommableTraduisibleSimpleVM nommableCroiseLigne;
        private List<ChampReport> listeChampsCroiseLigne;

        private MyObservableChampReportCollection collectionChampsCroiseLigne;
        private static readonly string cleCroiseColonne;
        private NommableTraduisibleSimpleVM nommableCroiseColonne;
        private List<ChampReport> listeChampsCroiseColonne;

        private MyObservableChampReportCollection collectionChampsCroiseColonne;
        private static readonly string cleCroiseValeur;
        private NommableTraduisibleSimpleVM nommableCroiseValeur;

        private MyObservableChampReportCollection collectionChampsCroiseValeur;
        private static readonly string cleMesureUn;
        private static readonly string cleMesureDeux;
        private static readonly string cleMesureTrois;
        private static readonly string cleMesureQuatre;
        private static readonly string cleMesureCinq;
        private static readonly string cleMesureSix;
        private static readonly string cleMesureSept;
        private static readonly string cleMesureHuit;

        private readonly ListingVM listingVm;
        private MyObservableChampReportCollection collectionChampsListingDetail;
        private static readonly string cleListingDetail;
        private NommableTraduisibleSimpleVM nommableListingDetail;

        private static readonly string cleCelluleDetail;
        private readonly CelluleVM celluleVm;

        private MyObservableChampReportCollection collectionChampsCelluleDetail;
        private static readonly string cleCelluleValeur;
        private NommableTraduisibleSimpleVM nommableCelluleValeur;

        private MyObservableChampReportCollection collectionChampsCelluleValeur;
        private static readonly string cleCelluleFormat;
        private static readonly string cleCelluleAlignement;
        private static readonly string cleCelluleBordure;
        private static readonly string cleCelluleFond;
        private NommableTraduisibleSimpleVM nommableCelluleFond;

        private MyObservableChampReportCollection collectionChampsCelluleFond;
        private static readonly string cleFiltreTitre;
        private static readonly string cleFiltreSousTitre;
        private static readonly string cleFiltreValeur;
        private static readonly string cleFiltreOperateur;
        private NommableTraduisibleSimpleVM nommableFiltre;

        private MyObservableChampReportCollection collectionChampsFiltre;
        private static readonly string cleFiltreGroupe;
        private NommableTraduisibleSimpleVM nommableFiltreGroupe;

        private readonly ProprieteListeDeroulanteVM proprieteListeDeroulante;
        private static readonly string cleListeDeroulanteTitre;
        private MyObservableChampReportCollection collectionChampsListeDeroulante;
        private static readonly string cleListeDeroulanteValeur;
        private NommableTraduisibleSimpleVM nommableListeDeroulante;
        private static readonly string cleListeDeroulanteTri;
        private static readonly string cleListeDeroulanteFiltre;
        private MyObservableChampReportCollection collectionChampsListeDeroulanteTri;
        private static readonly string cleListeDeroulanteSeparateur;

        private readonly FiltreGestionBuilderDC filtreGestionPrincipal;
        private readonly FiltreGestionBuilderDC filtreGestionSecondaire;
        private bool isSelectionInitiale;

        private readonly ObservableCollection<SuperTypeReportVM> typesReportListe;
        private readonly MyKernel.RUI.VueModele.SelecteurUnique<TypeReportVM> selecteurTypeReport;
        private static readonly string cleTypeReportTitre;
        private static readonly string cleTypeReportDescription;
        /// <summary>
        /// Defaults to true, so the title is shown until something turns it off.
        /// </summary>
        private bool isAffichageTitre = true;
        private static readonly string cleTypeReportIcone;
        private bool isTypeReportModifie;
        private static readonly string cleSuperTypeTitre;
        private bool isSelectionChanging;
        private bool isFiltreDeselectionSuspended;
        /// <summary>
        /// Multi-selection over destination fields; its SelectionChanged is handled by
        /// OnChampSourceSelectionChanged, subscribed in the constructor.
        /// </summary>
        private readonly MyKernel.RUI.VueModele.SelecteurMultiple<ISelectable> selecteurMultipleDestination;
        private readonly MyKernel.RUI.VueModele.SelecteurUnique<ChampReportVM> selecteurUniqueChampReport;
        private static readonly string cleChampReportTitre;
        private FormuleLightDC formuleTitre;
        private static readonly string cleFormuleNom;
        private static readonly string cleFormuleValeur;
        private static readonly string cleFormuleAide;
        private static readonly string AfficherValeurToutPropertyName;
        private static readonly string AfficherValeurVidePropertyName;
        private static readonly string cleFormuleFonction;
        private static readonly string champsCalculedPropertyName;

        private ICommand commandeAjoutChamp;
        private ICommand ajouterChampModeleCommand;
        private ICommand commandeDeplacementChamp;
        private ICommand commandeDuplicationChamp;
        private ICommand commandeAjoutFiltre;
        private ICommand commandeSuppressionFiltre;
        private ICommand commandeAjoutTri;
        private ICommand commandeSuppressionTri;
        private static readonly string cleCommandeTitre;
        private static readonly string cleCommandeLibelle;
        private static readonly string cleCommandeAide;
        private static readonly string cleCommandeIcone;
        private ComplementModeleVM complementModele;
        private static readonly string cleComplementTitre;
        private static readonly string cleComplementLibelle;
        private static readonly string cleComplementAide;
        private static readonly string cleComplementValeur;
        private static readonly string cleComplementOperateur;
        private static readonly string canHasGraphiquePropertyName;
        private static readonly string canHasGaugePropertyName;
        private readonly BuilderBaseDC builderBaseDcField;
        private static readonly string cleBuilderLibelle;
        private ICommand commandeOuvertureSource;
        private ICommand commandeFermetureSource;
        private ICommand commandeOuvertureModele;
        private ICommand commandeFermetureModele;
        private ICommand commandeExportReport;
        private ICommand commandeImportReport;
        private DelegateCommand commandeDelegueReport;
        private ICommand commandeEnregistrement;
        private ICommand commandeAnnulation;
        private ICommand commandeRetablissement;
        private ICommand commandeApercu;
        private ICommand commandeImpression;
        private ICommand commandeExecution;
        private ICommand commandeArretExecution;
        private ICommand commandeRafraichissement;
        private ICommand commandeCopie;
        private ICommand commandeColler;
        private ICommand commandeCouper;
        private ICommand commandeSupprimer;
        private ICommand commandeRenommer;
        private ICommand calculSurChampAgregedCmd;
        private ICommand commandeDeplacerHaut;
        private ICommand commandeDeplacerBas;
        private ICommand commandeAjouterColonne;
        private ICommand commandeAjouterLigne;
        private ICommand ajouterDansMesChampCalculedCmd;
        private ICommand commandeAjouterFormule;
        private ICommand afficherOptionsCmd;
        private ICommand afficherOptionsMiseEnPageCmd;
        private ICommand commandeAjouterSousReport;
        private ICommand commandeAjouterJauge;
        private ICommand commandeAjouterGraphique;
        private ICommand commandeAjouterCellule;
        private IAsyncCommand actualiserSourceLocaleCommand;
        private string baseNom;
        private bool isEditionNomActive;
        private static readonly string IsInEditionPropertyName;
        private string renommageNom;
        private static readonly string NomEnCoursRenommagePropertyName;

        #endregion

        #region Constructors

        /// <summary>
        /// isNewReport only controls whether builder preferences are applied to the object; every
        /// other step runs the same for new and loaded reports.
        /// </summary>
        public ReportVM(ReportExecutableBase objet, BuilderBaseDC builderDC, UndoRedoManager undoRedoManager, ManagerProjetBuilderBase manager, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, bool isNewReport)
        :
            base(objet, selecteur)
        {
            isInitialisationEnCours = false;
            builderBaseDcField = builderDC;
            // Two casts: manager must be a ManagerProjetClient and its Preference a
            // PreferenceBuilder, or construction stops here with an InvalidCastException.
            preferenceBuilder = (PreferenceBuilder)((ManagerProjetClient)manager).Preference;
            gestionnaireAnnulation = undoRedoManager;
            managerProjetBuilder = manager;

            // The filter formula is regenerated only when a WHERE filter exists; with FiltreWhere
            // null the whole block is skipped.
            if (ObjetBinded.FiltreWhere != null)
            {
                var isTraductionSqlPossible = false;
                // Without a model the SQL-translation flag stays false, so the formula is
                // generated as if SQL translation were not possible.
                if (ObjetBinded.Modele != null)
                {
                    // Both the SQL check and the generation below use EnumTypeExecution.Rue, so
                    // the two agree on the execution mode.
                    isTraductionSqlPossible = ObjetBinded.Modele.IsTraductionSQLPossible(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Rue);
                }

                // Runs before any selector or child view model exists, so every component built
                // later reads the regenerated filter formula.
                MyKernel.BI.Execution.Helper.ExecutionHelper.GenererFormuleFiltreGroupe(ObjetBinded.FiltreWhere,
                    new MyKernel.BI.BI.Classe.ContainerGenerateurIdentifiantChamp(ObjetBinded, ObjetBinded.Modele),
                    ObjetBinded,
                    null,
                    true,
                    isTraductionSqlPossible, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Rue);
            }

            // Subscribed right after creation, so any selection change made later in the
            // constructor already reaches OnChampSourceSelectionChanged.
            selecteurMultipleDestination = new MyKernel.RUI.VueModele.SelecteurMultiple<ISelectable>("SelecteurChampDestination");
            SelecteurChampDestination.SelectionChanged += OnChampSourceSelectionChanged;

            selecteurUniqueChampReport = new MyKernel.RUI.VueModele.SelecteurUnique<ChampReportVM>("SelecteurChampReport");
            SelecteurChampReport.SelectionChanged += OnChampReportSelectionChanged;

            // The two filter selectors are created with an empty name, unlike the field and type
            // selectors, which get explicit names.
            selecteurFiltrePrincipal = new MyKernel.RUI.VueModele.SelecteurUnique<IFiltreBaseVM>(string.Empty);
            selecteurFiltrePrincipal.SelectionChanged += OnFiltreHavingSelectionChanged;

            selecteurFiltreSecondaire = new MyKernel.RUI.VueModele.SelecteurUnique<IFiltreBaseVM>(string.Empty);
            selecteurFiltreSecondaire.SelectionChanged += OnFiltreWhereSelectionChanged;

            // Each filter manager gets its own selector, so a selection in one zone fires only
            // that zone's handler; the boolean is the only other difference between the two.
            filtreGestionPrincipal = new FiltreGestionBuilderDC(this, GetManagerProjetBuilder(), undoRedoManager, false, selecteurFiltrePrincipal);
            filtreGestionSecondaire = new FiltreGestionBuilderDC(this, GetManagerProjetBuilder(), undoRedoManager, true, selecteurFiltreSecondaire);

            // The pivot table, listing and cell view models get this instance and the shared undo
            // manager, so their edits join the report's undo history.
            tableauCroiseVm = new TableauCroiseVM(this, undoRedoManager);
            listingVm = new ListingVM(this, undoRedoManager);
            celluleVm = new CelluleVM(this, undoRedoManager);

            // In condition-center mode no drop-down property view model is created and the field
            // stays null, so any code reading it must allow for null.
            if (!IsConditionCenter)
            {
                proprieteListeDeroulante = new ProprieteListeDeroulanteVM(ObjetBinded, this);
            }

            // First build of the field lists, from whatever the object holds now; it is rebuilt
            // again once a source and model have been selected.
            InitialiserListesChamps();

            // Each ribbon panel is bound to the matching property block of the object; only the
            // general and chart panels also get the undo manager.
            ribbonProprieteGenerale = new ProprieteGeneraleVM(ObjetBinded.ProprieteGenerale, this, undoRedoManager);
            ribbonProprieteTableau = new ProprieteTableauCroiseVM(ObjetBinded.ProprieteTableauCroise, this);
            ribbonProprieteListing = new ProprieteListingVM(ObjetBinded.ProprieteListing, this);
            ribbonProprieteGraphique = new ProprieteGraphiqueVM(ObjetBinded.ProprieteGraphique, this, undoRedoManager);
            ribbonProprieteJauge = new ProprieteJaugeVM(ObjetBinded.ProprieteJauge, this);

            // The type selector's handler is attached before the list is filled and before
            // UpdateSelectedTypeReport runs.
            selecteurTypeReport = new MyKernel.RUI.VueModele.SelecteurUnique<TypeReportVM>("SelecteurTypeReport");
            GetSelecteurTypeReport().SelectionChanged += OnTypeReportSelectionChanged;
            typesReportListe = new ObservableCollection<SuperTypeReportVM>();
            // The super-type list comes from the current pivot flag
            // (ProprieteGenerale.GetIsTcd()), so the choices offered depend on the report's state
            // at construction time.
            TypesReport.AddRange(GetSuperTypesReport(ProprieteGenerale.GetIsTcd()).Select(CreerSuperTypeReport));
            UpdateSelectedTypeReport();

            // A gauge data context is created only when the gauge is active; it is built from the
            // cell view model's gauge tranches and uses the shared undo manager.
            if (ProprieteJauge.IsActiverJauge)
            {
                CelluleVM.JaugeDC = new JaugeDC(CelluleVM.ObjetBinded.ProprieteJauge.Tranches, UndoRedoManager);
            }

            // Any change to the builder's spreadsheet elements calls RefreshTableurElements for
            // this report.
            BuilderDC.ElementsTableur.ElementsChanged += RefreshTableurElements;
            gestionnairePreferences = new ReportAvertissementsGestionnaire(this, GetPreferenceBuilder());

            #region Règles

            // Warnings and rules are kept in separate collections: the folder rule and the
            // obsolete-title rule go to Avertissements, and the controller-backed rules go to
            // Regles.
            Avertissements.Add(GetReportDossierRules());
            Avertissements.Add(new MyBuilder.RUI.VueModele.Regles.RegleTitreReportUtiliseChampObsolete(ObjetBinded));
            // Each controller is created before its Get…Rules accessor is called, because the
            // accessor's rule is built from that controller.
            controleurPi = new ReportFieldsRule(this);
            Regles.Add(GetReportPiRules());
            controleurKw = new ReportFormulaRule(this);
            Regles.Add(GetReportKwRules());

            // The required-fields rule is checked once before it is added, so it already holds a
            // result when it enters Regles.
            regleChampsNecessaires = CreerRegleReportChampsNecessaires();
            RegleChampsNecessaires.Verifier();
            Regles.Add(RegleChampsNecessaires);

            controleurKi = new ReportChampsRule(this);
            // Checked once here and checked again in the source branch below, after the field
            // lists have been rebuilt.
            GetReportKiRules().Verifier();
            Regles.Add(GetReportKiRules());

            regleChampObsolete = new MyBuilder.RUI.VueModele.Regles.RegleReportContientChampObsolete(this); //Verifier fait ici finalement.
            // This rule is checked at once, but this constructor adds it to neither Regles nor
            // Avertissements.
            RegleReportContientChampObsolete.Verifier();

            // The lambda re-reads the view model each time the rule is evaluated, so the result
            // follows the report's current state rather than its state at construction.
            regleBasePrincipale = new RegleVM<ReportVM>(this, vm => vm.RegleResultatValideeOuChampsExiste());

            // Checks dynamic-model validity with the given translated message and false as the
            // second argument.
            regleBaseSecondaire = new RegleVM<ReportVM>(this, vm => vm.RegleDynamiqueModeleValide(MyTranslation.FW.Traduction.rs_DynamicFormulaCompatibleSource, false));

            controleurReportNl = new UniqueNamesRule(this);

            // ExisteMeasureCalculee and TitreZone are passed as lambdas, so each validation reads
            // their current values; the rule also receives the spreadsheet elements and the
            // EnumerateLignes delegate.
            RegleNomZone casZoneSaisieNomVerificateur2 = new MyBuilder.RUI.VueModele.Regles.RegleNomZone(() => ExisteMeasureCalculee, () => TitreZone, BuilderDC.ElementsTableur, false, EnumerateLignes, true);
            regleNomZoneValidation = casZoneSaisieNomVerificateur2;

            // Both branches build the same starter-limitation rule and check it at once.
            // Multi-reports put it in Regles, while single reports only list it in Avertissements.
            if (ObjetBinded.IsMultiReport)
            {
                RegleStarter = new RegleLambda(() => IsLimitationCroisementModeleStarterAchieved(), EnumRegleIcone.Checked);
                RegleStarter.Verifier();
                Regles.Add(RegleStarter);
            } 
            else
            {
                RegleStarter = new RegleLambda(() => IsLimitationCroisementModeleStarterAchieved(), EnumRegleIcone.Checked);
                RegleStarter.Verifier();
                Avertissements.Add(RegleStarter);
            }

            #endregion

            #region titreFormule

            // Title editor over TitreReport that allows only calculated formulas. GetRuptureChamps
            // supplies the fields, and edits are committed through ChangeTitleWithUndo, so title
            // changes can be undone.
            TitreFormule = new FormuleLightDC(ObjetBinded.ProprieteGenerale.TitreReport,
EnumFormulesAllowed.RestreindreAuxFormulesCalculees, new MyKernel.BI.BI.Classe.ContainerGenerateurIdentifiantChamp(ObjetBinded),
ObjetBinded.GetProjet(),
GetRuptureChamps,
ChangeTitleWithUndo,
true,
null)
            {
                Filigrane = MyTranslation.FW.Traduction.rs_TitreReport
            };

            #endregion


            // Preferences are applied only to a new report, so opening an existing report never
            // overwrites its saved settings. The null-conditional call skips this step when no
            // preference builder is available.
            if (isNewReport)
            {
                GetPreferenceBuilder()?.AppliquerPreference(ObjetBinded, true, false);
            }

            // With no source yet, the starting view depends on report kind: a multi-report opens
            // on VueReportFinal, a plain report on VueAccueil, and a sub-report on VueChamp.
            if (ObjetBinded.Source == null)
            {
                if (ObjetBinded.IsMultiReport)
                {
                    EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueReportFinal;
                }
                else if (!ObjetBinded.IsSousReport)
                {
                    EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueAccueil;
                }
                else
                {
                    EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueChamp;
                }
            }
            else
            {
                // Source and model must be selected before the field lists are rebuilt and the
                // rules re-checked, because those steps read the selected model's fields.
                SelectDefaultSourceAndModele();

                InitialiserListesChamps();

                // The null-conditional call skips the report rules when GetReportRules returns
                // null.
                GetReportRules()?.Verifier();

                // Each used field's formula rule is re-checked; the rule for the used formula may
                // be absent, hence the null-conditional call.
                foreach (var c in GetChampsUtilised())
                {
                    c.GetRegleFormule().Verifier();
                    c.GetRegleFormuleUtilisee()?.Verifier();
                }

                // Ki rules and RegleVM are checked last, after every per-field rule has been
                // refreshed.
                GetReportKiRules().Verifier();
                RegleVM.Verifier();
            }

            // Raised once after all selectors, children and rules exist, so handlers can safely
            // use every component built above.
            OnSelectionChanged();
            // The message is passed as a lambda, so the translated text is read when the rule is
            // displayed, not when it is created.
            regleInformationMultiReport = new MyKernel.RUI.VueModele.Regle.RegleInformation(() => MyTranslation.FW.Traduction.rs_hasTotauxModelesInMulti);
            // The as-cast passes null to AfficherLicence when the selected source is not a
            // SourceProjetClientVM.
            BuilderDC.ManagerConfigurationVM.LicenceContainer.AfficherLicence(SelectedSourceBaseVM as SourceProjetClientVM, BuilderDC.ManagerConfigurationVM.BandeauOscillant);
            // Set to false only after construction, so formula regeneration for model fields stays
            // on during every rule check made above.
            GetReportKwRules().isRegenerationFormulesChampsModele = false;
            // The keep-report popup is enabled as the last constructor step.
            IsGarderReportPopupDisabled = false;
        }

        #endregion

    }
}
