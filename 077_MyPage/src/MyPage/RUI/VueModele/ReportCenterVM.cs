using Dialogs;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Helper;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Regles;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MyPage.RUI.VueModele
{
    public sealed partial class ReportCenterVM : ReportVM
    {
        /// <summary>
        /// Chart settings view model, built once in the constructor over the report's
        /// ProprieteGraphiqueCenter. It is readonly and kept for the life of this view model across
        /// kind changes, so SetTypeReportEtProprietes must forward each new kind to it through
        /// OnTypeReportChanged.
        /// </summary>
        private readonly ProprieteGraphiqueCenterVM _proprieteGraphiqueCenterVM;
        private readonly ProprieteListingCenterVM _proprieteListingCenterVM;
        private readonly TendanceKPIVM _tendanceKPIVM;
        /// <summary>
        /// Map rule, checked once in the constructor before it is added to Regles and again each
        /// time MettreAJourProprietesCarteCenter runs.
        /// </summary>
        private readonly RegleReportCarte _regleCarte;
        private readonly ProprieteCarteVM _proprieteCarteVM;
        private readonly ProprietesConditionVM _proprietesConditionVM;
        /// <summary>
        /// Dashboard filter manager, built from the page's dashboard conditions. It must exist
        /// before the constructor's model refresh and before any call to IsSelectionModeleValide,
        /// since both go through FiltreDashboard.
        /// </summary>
        private readonly FiltreGestionDashboardDC _filtreGestionDashboardDC;
        /// <summary>
        /// Title formula editor, built at the end of the constructor. Its edits come back through
        /// SetTitreReportChangeHistorique, and undo and redo write into it through
        /// SetEffectifTextFormule.
        /// </summary>
        private readonly FormuleLightDC _titreFormuleCenter;
        /// <summary>
        /// Backing field for FormatTitreReportVM; it is first assigned through the property at the
        /// end of the constructor, so that assignment also raises its notification.
        /// </summary>
        private FormatTitreVM _formatTitre;
        /// <summary>
        /// Plain view flag with a notifying setter; changes to it are not recorded as undoable
        /// actions.
        /// </summary>
        private bool _isFiltreDashboardSelected;

        /// <summary>
        /// Command fields, each created on the first read of its property and then reused for every
        /// later read.
        /// </summary>
        private ICommand _nouveauIndicateurSecondaireCommand;
        private ICommand _nouveauIndicateurTertiaireCommand;
        private ICommand _nouveauIndicateurChoropleteCommand;
        private ICommand _nouveauIndicateurMarqueurCommand;
        private ICommand _nouveauIndicateurInfoBullCommand;
        private ICommand _modifierCouleursGraphines;

        /// <summary>
        /// Property names resolved once per type from lambda expressions over the members they
        /// stand for, so a rename through the compiler keeps the names passed to OnPropertyChanged
        /// in step with the real properties.
        /// </summary>
        private static readonly string IsExecuterDetailVideProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsExecuterDetailVideUndoRedo);
        private static readonly string ReportKPIDCProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.ReportKPIDC);
        private static readonly string IsTypeKpiCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeKPICenter);
        private static readonly string IsIndicateurPrincipalKPIProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsIndicateurPrincipalKPI);
        private static readonly string IsTypeGraphiqueCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueCenter);
        private static readonly string IsAfficherPersonnalisationGraphiqueCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsAfficherPersonnalisationGraphiqueCenter);
        private static readonly string IsGraphiqueOuSecteurAnneauOuPointCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsGraphiqueOuSecteurAnneauOuPointCenter);
        private static readonly string IsGraphiqueOuPointCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsGraphiqueOuPointCenter);
        private static readonly string IsTypeGraphiqueRadarCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueRadarCenter);
        private static readonly string IsTypeGraphiquePyramideCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiquePyramideCenter);
        private static readonly string IsTypeGraphiqueCompartimenteCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueCompartimenteCenter);
        private static readonly string IsTypeGraphiqueCamembertCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueCamembertCenter);
        private static readonly string IsTypeGraphiqueAvecAxesCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueAvecAxesCenter);
        private static readonly string IsTypeGraphiqueEmpileCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueEmpileCenter);
        private static readonly string IsTypeGraphiqueAvecAxeOrdonneProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueAvecAxeOrdonne);
        private static readonly string IsTypeGraphiqueHorizontalCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeGraphiqueHorizontalCenter);
        private static readonly string IsModificationGraphiqueCombinedCourbeAxeSecondairePossibleProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsModificationGraphiqueCombinedCourbeAxeSecondairePossible);
        private static readonly string IsAvecPourcentageProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsAvecPourcentage);
        private static readonly string IsTypeSecteurAnneauProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeSecteurAnneau);
        private static readonly string IsTypeCarteProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeCarte);
        private static readonly string IsTypeBullePointProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeBullePoint);
        private static readonly string IsTypeBulleProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsTypeBulle);
        private static readonly string IsConditionCenterProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsConditionCenter);
        private static readonly string IsFiltreDashboardSelectedProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.IsFiltreDashboardSelected);
        private static readonly string FormatTitreReportVMProperty = ReflexionHelper<ReportCenterVM>.GetNomMembreAvecAjout(r => r.FormatTitreReportVM);

        /// <summary>
        /// Order matters here: several lines read through a property or accessor the field that an
        /// earlier line assigns, and ProprieteCarteVM and ProprietesConditionVM receive this view
        /// model while the map rule, the title formula and FormatTitreReportVM are still unset.
        /// </summary>
        internal ReportCenterVM(ReportCenter reportCenter, BuilderPageDC builderPageDC, UndoRedoManager undoRedoManager, ManagerProjetBuilderBase managerProjetBuilder, ISelecteur selecteur, bool isFromTcd)
            : base(reportCenter, builderPageDC, undoRedoManager, managerProjetBuilder, selecteur, isFromTcd)
        {
            // Built first because the refresh just below and every later IsSelectionModeleValide
            // call use FiltreDashboard.
            _filtreGestionDashboardDC = new FiltreGestionDashboardDC(this.GetReportCenter(), builderPageDC.GetConstructionDashboard().Conditions, undoRedoManager);
            // The base constructor may already have a published model selected; only then are the
            // dashboard filters refreshed against it and this report.
            if (base.SelectedModelePubliedVM != null)
            {
                FiltreDashboard.RefreshFilters(base.SelectedModelePubliedVM.ObjetBinded, this.ObjetBinded);
            }

            // The current kind is passed as an enum value, so later kind changes reach this view
            // model only through OnTypeReportChanged at the end of SetTypeReportEtProprietes.
            _proprieteGraphiqueCenterVM = new ProprieteGraphiqueCenterVM(this.GetReportCenter().ProprieteGraphiqueCenter, builderPageDC.GetConstructionDashboard().Theme, undoRedoManager, this.SelectedTypeReportVM, base.RegleChampsNecessaires);
            // ProprieteGraphiqueCenter returns the field assigned just above; moved earlier, this
            // line would read null.
            Regles.Add(ProprieteGraphiqueCenter.RegleValeurCible);

            _proprieteListingCenterVM = new ProprieteListingCenterVM(this.GetReportCenter().ProprieteListingCenter, undoRedoManager);

            // The KPI rule must be assigned before GetRegleSupplementaire is read on the next
            // line, since that accessor only returns the field.
            _regleSupplementaire = new ReportKpiRule(this);
            Regles.Add(GetRegleSupplementaire());
            _tendanceKPIVM = new TendanceKPIVM(base.RegleChampsNecessaires, reportCenter.TendanceKPI, builderPageDC.GetConstructionDashboard().Theme, undoRedoManager);

            _proprieteCarteVM = new ProprieteCarteVM(this, undoRedoManager);
            _proprietesConditionVM = new ProprietesConditionVM(this, undoRedoManager, GetBuilderPageDC().ElementsTableur);

            // The condition view model's own rules join this report's list; the property returns
            // the field assigned on the line above.
            Regles.AddRange(ProprietesConditionVM.Regles);
            // ReportCenterBinded is passed as a method group, so the rule gets a delegate and
            // reads the bound report each time it runs.
            _regleCarte = new RegleReportCarte(ReportCenterBinded, GetBuilderPageDC().GetConstructionDashboard());
            // Verified once before being added, so the rule's state reflects the report as loaded.
            _regleCarte.Verifier();
            Regles.Add(_regleCarte);

            // Checks the location data quality of the line fields already placed; the subscription
            // just below covers fields added afterwards.
            VerifierQualiteDonneesLocalisation();

            // Only added items are checked by the handler; fields removed from the line list
            // trigger nothing.
            ListeChampsLignes.CollectionChanged += OnChampCollectionChanged;

            // The formula editor reports each title edit through this callback, which turns it
            // into an undoable change.
            Action<string, string> titreFormuleValueChanged = SetTitreReportChangeHistorique;
            // ToList takes a copy of the condition names as they are now; conditions added to the
            // dashboard later are not in this list.
            List<string> nomConditions = builderPageDC.GetConstructionDashboard().Conditions.Select(r => r.Nom).ToList();
            // GetListeChampsRupture is passed as a method group, so the formula editor reads the
            // current break fields on each call rather than a list taken now.
            var titreFormuleCenterDC = new FormuleLightDC(this.ObjetBinded.ProprieteGenerale.TitreReport, EnumFormulesAllowed.RestreindreAuxFormulesCalculees,
                                                           new ContainerGenerateurIdentifiantChamp(this.ObjetBinded), this.ObjetBinded.GetProjet(),
                                                           GetListeChampsRupture, titreFormuleValueChanged, true, null, nomConditions);

            // Placeholder text shown in the title editor while the title is empty.
            titreFormuleCenterDC.Filigrane = Traduction.rs_TitreRapport;
            this._titreFormuleCenter = titreFormuleCenterDC;

            // Set through the property so its change notification is raised; it uses the page's
            // own undo manager rather than the constructor argument.
            this.FormatTitreReportVM = new FormatTitreVM(this.GetReportCenter().FormatTitre, GetBuilderPageDC().GetConstructionDashboard().Theme, GetBuilderPageDC().UndoRedoManager, null);
        }


        /// <summary>
        /// Direct cast of the base builder; an InvalidCastException follows if BuilderDC is not a
        /// BuilderPageDC.
        /// </summary>
        internal BuilderPageDC GetBuilderPageDC()
        {
            return (BuilderPageDC)this.BuilderDC;
        }
        /// <summary>
        /// Direct cast of the bound object; an InvalidCastException follows if it is not a
        /// ReportCenter.
        /// </summary>
        private ReportCenter GetReportCenter()
        {
            return (ReportCenter)this.ObjetBinded;
        }

        /// <summary>
        /// No cached value: the kind is derived from the bound report on every read, so it follows
        /// whatever the report holds after a change action or an undo.
        /// </summary>
        public override EnumTypeReportVM SelectedTypeReportVM
        {
            get { return SuperTypeReportValues.GetTypeReportVM(GetReportCenter()); }
        }

        #region PropertiesCenter
        public ProprieteGraphiqueCenterVM ProprieteGraphiqueCenter
        {
            get
            {
                return _proprieteGraphiqueCenterVM;
            }
        }

        public ProprieteListingCenterVM ProprieteListingCenter
        {
            get
            {
                return _proprieteListingCenterVM;
            }
        }

        /// <summary>
        /// After the base update, every kind-dependent flag below is announced again so bound views
        /// re-read it. A new flag that depends on the kind needs its name added here, or the view
        /// keeps showing the old value.
        /// </summary>
        protected override void SetTypeReportEtProprietes(EnumTypeReportVM typeReport)
        {
            base.SetTypeReportEtProprietes(typeReport);

            OnPropertyChanged(IsModificationGraphiqueCombinedCourbeAxeSecondairePossibleProperty);
            OnPropertyChanged(IsTypeGraphiqueCenterProperty);

            OnPropertyChanged(IsTypeSecteurAnneauProperty);
            
            OnPropertyChanged(IsAfficherPersonnalisationGraphiqueCenterProperty);
            OnPropertyChanged(IsGraphiqueOuSecteurAnneauOuPointCenterProperty);
            OnPropertyChanged(IsGraphiqueOuPointCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueRadarCenterProperty);
            OnPropertyChanged(IsTypeGraphiquePyramideCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueCompartimenteCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueCamembertCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueAvecAxesCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueAvecAxeOrdonneProperty);
            OnPropertyChanged(IsTypeGraphiqueEmpileCenterProperty);
            OnPropertyChanged(IsTypeGraphiqueHorizontalCenterProperty);
            OnPropertyChanged(IsConditionCenterProperty);
            OnPropertyChanged(IsTypeKpiCenterProperty);
            OnPropertyChanged(IsTypeCarteProperty);
            OnPropertyChanged(IsTypeBullePointProperty);
            OnPropertyChanged(IsTypeBulleProperty);
            OnPropertyChanged(IsAvecPourcentageProperty);

            // The chart settings learn the new kind last, after the flags have been announced.
            ProprieteGraphiqueCenter.OnTypeReportChanged(typeReport);
        }
        /// <summary>
        /// Writes the kind back into the report through the two-argument SuperTypeReportValues
        /// overload, the reverse of the SelectedTypeReportVM getter.
        /// </summary>
        protected override void SetProprietesReport(EnumTypeReportVM typeReport)
        {
            SuperTypeReportValues.GetTypeReportVM(typeReport, GetReportCenter());
        }

        /// <summary>
        /// Supplies the required-fields rule for this report; the base keeps it as
        /// RegleChampsNecessaires, which the chart settings and the KPI trend receive in the
        /// constructor.
        /// </summary>
        protected override RegleReportChampsNecessaires CreerRegleReportChampsNecessaires()
        {
            return new ReportRequiredFieldsRule(this);
        }

        /// <summary>
        /// True when the where or having filter is active; otherwise true only when the bound
        /// object is a ReportCenter with at least one report condition. For example, no active
        /// filter and two conditions gives true, no active filter and no condition gives false.
        /// </summary>
        private bool HasProprieteFiltreActif()
        {
            if (this.ObjetBinded.FiltreWhere.HasFiltreActif() == false && this.ObjetBinded.FiltreHaving.HasFiltreActif() == false)
            {
                return this.ObjetBinded is ReportCenter reportCenter && reportCenter.ConditionsDuReport.Any();
            }
            return true;
        }

        /// <summary>
        /// Routes by target family: KPI, charts including bubble, point and waterfall, pie and
        /// ring, map, and the three condition kinds each have their own method; every other target,
        /// such as listing, cell or table kinds, goes to the base.
        /// </summary>
        public override void ChangerTypeReport(EnumTypeReportVM typeReportVM)
        {
            switch (typeReportVM)
            {
                case EnumTypeReportVM.KPI:
                    ChangerVersKPI();
                    break;
                case EnumTypeReportVM.Histogramme:
                case EnumTypeReportVM.HistogrammeEmpile:
                case EnumTypeReportVM.HistogrammeEmpile100:
                case EnumTypeReportVM.Barre:
                case EnumTypeReportVM.BarreEmpile:
                case EnumTypeReportVM.BarreEmpile100:
                case EnumTypeReportVM.Courbe:
                case EnumTypeReportVM.CourbeEmpile:
                case EnumTypeReportVM.CourbeEmpile100:
                case EnumTypeReportVM.Aire:
                case EnumTypeReportVM.AireEmpile:
                case EnumTypeReportVM.AireEmpile100:
                case EnumTypeReportVM.GraphiqueCombine:
                case EnumTypeReportVM.GraphiqueCombineEmpile:
                case EnumTypeReportVM.GraphiqueCombineEmpile100:
                case EnumTypeReportVM.Radar:
                case EnumTypeReportVM.Pyramide:
                case EnumTypeReportVM.Waterfall:
                case EnumTypeReportVM.Bulle:
                case EnumTypeReportVM.Point:
                    ChangerVersGraphique(typeReportVM);
                    break;
                case EnumTypeReportVM.Camembert:
                case EnumTypeReportVM.Anneau:
                case EnumTypeReportVM.Compartimente:
                    ChangerVersTypeGraphiqueSecteurAnneau(typeReportVM);
                    break;
                case EnumTypeReportVM.Carte:
                    ChangerVersTypeCarte(typeReportVM);
                    break;
                case EnumTypeReportVM.ListeDeroulante:
                case EnumTypeReportVM.Liste:
                case EnumTypeReportVM.SaisieLibre:
                    ChangerVersCondition(typeReportVM);
                    break;
                default:
                    base.ChangerTypeReport(typeReportVM);
                    break;
            }
        }

        /// <summary>
        /// The first matching test wins, so pyramid and radar get their own labels before the
        /// general chart test, and the bubble/point test is reached only when none of the others
        /// matched.
        /// </summary>
        protected override string GetLibelleHeaderLigne()
        {
            if (this.IsTypeGraphiquePyramideCenter)
            {
                return Traduction.rs_PlageDeValeurs;
            }
            if (this.IsTypeSecteurAnneau || this.IsTypeGraphiqueRadarCenter)
            {
                return Traduction.rs_Categorie;
            }
            if (this.IsTypeGraphiqueCenter)
            {
                return Traduction.rs_Abscisse;
            }
            if(this.IsTypeBullePoint)
            {
                return Traduction.rs_Information;
            }
            return base.GetLibelleHeaderLigne();
        }

        /// <summary>
        /// Pie and ring kinds have no case here and fall through to the base label, unlike in the
        /// line header.
        /// </summary>
        protected override string GetLibelleHeaderColonne()
        {
            if (this.IsTypeGraphiquePyramideCenter)
            {
                return Traduction.rs_CritereDeRepartition;
            }
            if (this.IsTypeGraphiqueCenter)
            {
                return Traduction.rs_Serie;
            }
            if (this.IsTypeBullePoint)
            {
                return Traduction.rs_Couleur;
            }
            return base.GetLibelleHeaderColonne();
        }

        /// <summary>
        /// The hasTcd argument is ignored; the offered families depend on whether the page is a
        /// condition report, whether this is a sub-report, and whether the bound report is
        /// multi-report or consolidated.
        /// </summary>
        public override IEnumerable<EnumSuperTypeReportVM> GetSuperTypesReport(bool hasTcd)
        {
            return SuperTypeReportValues.GetTypeReportVM(this.GetBuilderPageDC().IsReportCondition, this.IsSousReport, this.ObjetBinded.IsMultiReport || this.ObjetBinded.IsConsolidation);
        }

        /// <summary>
        /// The display mask of the field is adapted before the base inserts it, so the field
        /// arrives in its list already adjusted.
        /// </summary>
        protected override UndoRedoBase AjouterChamp(ChampReport champ, EnumFonction fonction, MyObservableChampReportCollection liste,bool isInEdition, int index = -1)
        {
            VelmeRex.BI.Classe.ReportCenter.AdapterMasqueAffichage(champ);
            return base.AjouterChamp(champ, fonction, liste, isInEdition, index);
        }

        /// <summary>
        /// The target list is matched by reference against each indicator list; a list that matches
        /// none, such as lines or columns, leaves the field's position and map representation as
        /// they were.
        /// </summary>
        protected override void ParametrerChampAAjouter(ChampReportVM champAAjouter, MyObservableChampReportCollection listeChamps)
        {
            // Direct cast; a field view model whose bound object is not a ChampReportCenter throws
            // here.
            var champCenter = (ChampReportCenter)champAAjouter.ObjetBinded;

            if (listeChamps == this.ListeChampsIndicateursGraphiques)
            {
                champCenter.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurPrincipal;
            }

            if (listeChamps == this.ListeChampsIndicateursGraphiquesSecondaires)
            {
                champCenter.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurSecondaire;
            }

            if (listeChamps == this.ListeChampsIndicateursGraphiquesTertiaires)
            {
                champCenter.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurTertiaire;
            }

            // The info-bubble list serves both charts and maps: for bubble/point kinds the field
            // gets a chart position, otherwise a map representation.
            if (listeChamps == this.ListeChampsIndicateursInfobulle)
            {
                if (this.IsTypeBullePoint)
                {
                    champCenter.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurInfobulle;
                }
                else
                {
                    champCenter.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.InfoBulle;
                }
            }

            if (listeChamps == this.ListeChampsIndicateursChoroplethe)
            {
                champCenter.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.Choroplethe;
            }

            if (listeChamps == this.ListeChampsIndicateursMarqueur)
            {
                champCenter.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.Marqueur;
            }
        }

        /// <summary>
        /// The dashboard filters are refreshed against the candidate model before the base decides
        /// whether it is valid, so the refresh happens even when the model is then rejected.
        /// </summary>
        public override bool IsSelectionModeleValide(ModelePubliedVM modele)
        {
            if(FiltreDashboard!=null && modele!=null)
            {
                FiltreDashboard.RefreshFilters(modele.ObjetBinded,this.ObjetBinded);
            }
            return base.IsSelectionModeleValide(modele);
        }

        #endregion

        #region KPI
        /// <summary>
        /// Announces the two members that depend on the page's KPI state rather than on this
        /// report's own kind; SetTypeReportEtProprietes does not raise them.
        /// </summary>
        internal void RafraichirIndicateursKpi()
        {
            OnPropertyChanged(ReportKPIDCProperty);
            OnPropertyChanged(IsIndicateurPrincipalKPIProperty);
        }

        /// <summary>
        /// Reads and writes the report's IsDetailVide directly and notifies under the public
        /// property's name, so views bound to IsExecuterDetailVideUndoRedo also refresh when undo
        /// or redo runs this setter.
        /// </summary>
        private bool _isExecuterDetailVide
        {
            get { return GetReportCenter().IsDetailVide; }
            set
            {
                GetReportCenter().IsDetailVide = value;
                OnPropertyChanged(IsExecuterDetailVideProperty);
            }
        }

        /// <summary>
        /// The setter never writes the value itself: it records the old value read now and the new
        /// value in a ChangerPropriete action, labelled with two translated texts joined by " / ",
        /// and hands it to the undo manager.
        /// </summary>
        public bool IsExecuterDetailVideUndoRedo
        {
            get { return _isExecuterDetailVide; }
            set
            {
                var changerPropriete =
                    new ChangerPropriete<ReportCenterVM, bool>(this,
                                                              (reportCenterVM, newValue) => reportCenterVM._isExecuterDetailVide = newValue,
                                                              _isExecuterDetailVide,
                                                              value,
                                                              Traduction.rs_TitreMaitreDetail + " / " + Traduction.rs_ExecuterReportVide, false);

                UndoRedoManager.AjouterEtDo(changerPropriete);
            }
        }

        /// <summary>
        /// Read from the page each time, so every report on the same page sees the same KPI state.
        /// </summary>
        public ReportKPIDC ReportKPIDC
        {
            get { return this.GetBuilderPageDC().ReportKPIDC; }
        }

        public TendanceKPIVM TendanceKPIVM
        {
            get
            {
                return _tendanceKPIVM;
            }
        }
        internal ReportKpiRule GetRegleSupplementaire()
        {
            return _regleSupplementaire;
        }

        /// <summary>
        /// The current kind picks which lists count as filled: listing fields, table lines, columns
        /// and indicators, chart lines, columns and the three indicator lists, map lines and the
        /// three map lists, pie/ring lines and indicators, or waterfall lines, columns and
        /// indicators. Any other current kind, or empty lists with no active filter, goes to the
        /// action without asking.
        /// </summary>
        private void ChangerVersKPI()
        {
            // Stays false when nothing is placed, so the page's action is asked not to force
            // clearing.
            bool doForceAvecVidage = false;

            if (SelectedTypeReportVM == EnumTypeReportVM.Listing)
            {
                if (ListeChampsListing.Any() || HasProprieteFiltreActif())
                {
                    // The message names the KPI target with the main-indicator prefix and the
                    // current kind, both lowercased.
                    var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    // Every dialog in the kind-switch methods follows the same three-way rule. Yes
                    // cancels: the selector is put back on the current kind and no undo action is
                    // recorded. No goes ahead and clears the placed fields. Any other result goes
                    // ahead with forced clearing left false.
                    if (difference == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport(); return;
                    }
                    else
                    {
                        doForceAvecVidage = difference == EnumDialogResult.No;
                    }
                }
            }
            else
            {
                if (SuperTypeReportValues.IsTableau(SelectedTypeReportVM))
                {
                    if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                    {
                        var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                        if (difference == EnumDialogResult.Yes)
                        {
                            UpdateSelectedTypeReport(); return;
                        }
                        else
                        {
                            doForceAvecVidage = difference == EnumDialogResult.No;
                        }
                    }
                }
                else
                {
                    // Unlike the other kind-switch methods, this branch tests the chart/point
                    // flag, which also requires the stored TypeReport to be Graphique.
                    if (IsGraphiqueOuPointCenter)
                    {
                        if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any() || HasProprieteFiltreActif())
                        {
                            var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampXGraphique, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);

                            if (difference == EnumDialogResult.Yes)
                            {
                                UpdateSelectedTypeReport(); return;
                            }
                            else
                            {
                                doForceAvecVidage = difference == EnumDialogResult.No;
                            }
                        }
                    }
                    else
                    {
                        if (IsTypeCarte)
                        {
                            if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any() || HasProprieteFiltreActif())
                            {
                                var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampXCarte, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);

                                if (difference == EnumDialogResult.Yes)
                                {
                                    UpdateSelectedTypeReport(); return;
                                }
                                else
                                {
                                    doForceAvecVidage = difference == EnumDialogResult.No;
                                }
                            }
                        }
                        else
                        {
                            if (IsTypeSecteurAnneau)
                            {
                                if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                {
                                    var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);


                                    if (difference == EnumDialogResult.Yes)
                                    {
                                        UpdateSelectedTypeReport(); return;
                                    }
                                    else
                                    {
                                        doForceAvecVidage = difference == EnumDialogResult.No;
                                    }
                                }
                            }
                            else
                            {
                                if (SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
                                {
                                    if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any()|| HasProprieteFiltreActif())
                                    {
                                        var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, EnumTypeReportVM.KPI.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                        if (difference == EnumDialogResult.Yes)
                                        {
                                            UpdateSelectedTypeReport(); return;
                                        }
                                        else
                                        {
                                            doForceAvecVidage = difference == EnumDialogResult.No;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // The change is built by the page from the current kind, the KPI target and the
            // clearing choice, and goes through the undo manager rather than being applied
            // directly.
            var actionChangerType = GetBuilderPageDC().GetActionChangerReportType(this, this.SelectedTypeReportVM, EnumTypeReportVM.KPI, doForceAvecVidage);
            base.UndoRedoManager.AjouterEtDo(actionChangerType);
        }
        #endregion

        #region GraphiqueCenter

        /// <summary>
        /// Both the stored TypeReport and the derived kind must say KPI; either alone gives false.
        /// </summary>
        public override bool IsTypeKPICenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.KPI && this.SelectedTypeReportVM == EnumTypeReportVM.KPI; }
        }

        /// <summary>
        /// True only for a KPI report that the page's KPI state lists among its sub-reports.
        /// </summary>
        public override bool IsSousReportKPI
        {
            get { return this.SelectedTypeReportVM == EnumTypeReportVM.KPI && this.ReportKPIDC.SousReports.Contains(this); }
        }

        public bool IsIndicateurPrincipalKPI
        {
            // Compares this view model with the page's main KPI report using ==;
            // RafraichirIndicateursKpi announces a change of this value.
            get { return this.SelectedTypeReportVM == EnumTypeReportVM.KPI && this.ReportKPIDC.GetReportPrincipal() == this; }
        }

        public bool IsReportSecondaireKPI
        {
            get { return this.SelectedTypeReportVM == EnumTypeReportVM.KPI && this.ReportKPIDC.ReportSecondaire == this; }
        }

        /// <summary>
        /// The chart flags pair a stored TypeReport of Graphique with a family test on the derived
        /// kind.
        /// </summary>
        public override bool IsTypeGraphiqueCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsGraphique(SelectedTypeReportVM); }
        }
        public override bool IsTypeGraphiqueSimpleCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsGraphiqueSimple(SelectedTypeReportVM); }
        }

        public override bool IsTypeGraphiqueCombinedCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsGraphiqueCombined(SelectedTypeReportVM); }
        }

        /// <summary>
        /// The chart customisation panel shows for charts, pie and ring, bubble and point, or
        /// waterfall.
        /// </summary>
        public override bool IsAfficherPersonnalisationGraphiqueCenter
        {
            get { return IsGraphiqueOuSecteurAnneauOuPointCenter || this.IsWaterfall; }
        }

        public override bool IsGraphiqueOuSecteurAnneauOuPointCenter
        {
            get { return this.IsTypeGraphiqueCenter || this.IsTypeSecteurAnneau || this.IsTypeBullePoint; }
        }

        public override bool IsGraphiqueOuPointCenter
        {
            get { return this.IsTypeGraphiqueCenter || this.IsTypeBullePoint; }
        }
        public bool IsTypeGraphiqueRadarCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && this.SelectedTypeReportVM == EnumTypeReportVM.Radar; }
        }

        public bool IsTypeGraphiquePyramideCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && this.SelectedTypeReportVM == EnumTypeReportVM.Pyramide; }
        }

        public bool IsTypeGraphiqueCompartimenteCenter
        {
            // Both the compartment and the pie flags require a stored TypeReport of Camembert and
            // differ only by the derived kind.
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Camembert && this.SelectedTypeReportVM == EnumTypeReportVM.Compartimente; }
        }

        public bool IsTypeGraphiqueCamembertCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Camembert && this.SelectedTypeReportVM == EnumTypeReportVM.Camembert; }
        }

        public bool IsTypeGraphiqueAvecAxesCenter
        {
            // Accepts a stored TypeReport of Graphique or Carte, unlike the other chart flags,
            // which accept Graphique alone.
            get { return this.ObjetBinded.TypeReport.IsIn(EnumTypeReport.Graphique, EnumTypeReport.Carte) && SuperTypeReportValues.IsGraphiqueAvecAxes(SelectedTypeReportVM); }
        }

        public bool IsTypeGraphiqueEmpileCenter
        {
            // Tests the derived kind only, with no check on the stored TypeReport.
            get { return SuperTypeReportValues.IsGraphiqueEmpile(SelectedTypeReportVM); }
        }

        /// <summary>
        /// The 100 % stacked kinds, whose values show as shares.
        /// </summary>
        public bool IsAvecPourcentage
        {
            get { return SuperTypeReportValues.aiu(SelectedTypeReportVM); }
        }

        public bool IsTypeGraphiqueAvecAxeOrdonne
        {
            // Stacked kinds never get an ordinate axis; otherwise kinds with axes or radar do. For
            // example a stacked histogram gives false, and a radar that is not stacked gives true.
            get { return !IsTypeGraphiqueEmpileCenter && (IsTypeGraphiqueAvecAxesCenter || IsTypeGraphiqueRadarCenter); }
        }

        public bool IsTypeGraphiqueHorizontalCenter
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsGraphiqueHorizontal(SelectedTypeReportVM); }
        }

        public bool IsModificationGraphiqueCombinedCourbeAxeSecondairePossible
        {
            // True for every kind except GraphiqueCombinedAire.
            get { return SelectedTypeReportVM != EnumTypeReportVM.GraphiqueCombinedAire; }
        }


        /// <summary>
        /// Same dialog handling as the KPI switch, with one difference: from a chart or
        /// bubble/point kind that has placed fields or active filters, clearing is forced without
        /// asking. Any other current kind with no matching branch goes to the action without
        /// clearing.
        /// </summary>
        private void ChangerVersGraphique(EnumTypeReportVM changerVersTypeReport)
        {
            bool doForceAvecVidage = false;
            // IsIn with a single value amounts to an equality test on the current kind.
            if (EnumTypeReportVM.Listing.IsIn(SelectedTypeReportVM))
            {
                if (ListeChampsListing.Any() || HasProprieteFiltreActif())
                {
                    var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampGraphiqueListing, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (difference == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport(); return;
                    }
                    else
                    {
                        doForceAvecVidage = difference == EnumDialogResult.No;
                    }
                }
            }
            else
            {
                if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
                {
                    if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                    {
                        var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampGraphiqueCellule, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                        if (difference == EnumDialogResult.Yes)
                        {
                            UpdateSelectedTypeReport(); return;
                        }
                        else
                        {
                            doForceAvecVidage = difference == EnumDialogResult.No;
                        }
                    }
                }
                else
                {
                    if (SuperTypeReportValues.IsTableau(SelectedTypeReportVM))
                    {
                        if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                        {
                            var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampGraphiqueTableau, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                            if (difference == EnumDialogResult.Yes)
                            {
                                UpdateSelectedTypeReport(); return;
                            }
                            else
                            {
                                doForceAvecVidage = difference == EnumDialogResult.No;
                            }
                        }
                    }
                    else
                    {
                        if (SuperTypeReportValues.IsGraphique(SelectedTypeReportVM) || SuperTypeReportValues.IsBullePoint(SelectedTypeReportVM))
                        {
                            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any() || HasProprieteFiltreActif())
                            {
                                // Chart to chart: no dialog, clearing is always forced when
                                // anything is placed.
                                doForceAvecVidage = true;
                            }
                        }
                        else
                        {
                            if (SuperTypeReportValues.IsCarte(SelectedTypeReportVM))
                            {
                                if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any() || HasProprieteFiltreActif())
                                {
                                    var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampGraphiqueXCarte, changerVersTypeReport.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                    if (difference == EnumDialogResult.Yes)
                                    {
                                        UpdateSelectedTypeReport(); return;
                                    }
                                    else
                                    {
                                        doForceAvecVidage = difference == EnumDialogResult.No;
                                    }
                                }
                            }
                            else
                            {
                                if (SuperTypeReportValues.IsSecteurAnneau(SelectedTypeReportVM))
                                {
                                    if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                    {
                                        var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampGraphiqueX, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                        if (difference == EnumDialogResult.Yes)
                                        {
                                            UpdateSelectedTypeReport(); return;
                                        }
                                        else
                                        {
                                            doForceAvecVidage = difference == EnumDialogResult.No;
                                        }
                                    }
                                }
                                else
                                {
                                    if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
                                    {
                                        if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                                        {
                                            var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampGraphiqueX, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                            if (difference == EnumDialogResult.Yes)
                                            {
                                                UpdateSelectedTypeReport(); return;
                                            }
                                            else
                                            {
                                                doForceAvecVidage = difference == EnumDialogResult.No;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
                                        {
                                            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                            {
                                                var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampGraphiqueWaterfall, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                                if (difference == EnumDialogResult.Yes)
                                                {
                                                    UpdateSelectedTypeReport(); return;
                                                }
                                                else
                                                {
                                                    doForceAvecVidage = difference == EnumDialogResult.No;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The target kind passed by ChangerTypeReport becomes the action's destination.
            var actionChangerType = GetBuilderPageDC().GetActionChangerReportType(this, this.SelectedTypeReportVM, changerVersTypeReport, doForceAvecVidage);
            base.UndoRedoManager.AjouterEtDo(actionChangerType);
        }

        /// <summary>
        /// Adds the indicator fields whose chart position equals the one asked for; outside chart
        /// and bubble/point kinds the list is left untouched.
        /// </summary>
        protected override void RemplirChampsIndicateursGraphiques(List<ChampReport> listeARemplir, EnumPositionIndicateurGraphique positionIndicateur)
        {
            if (this.IsGraphiqueOuPointCenter)
            {
                listeARemplir.AddRange(this.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>()
                              .Where(champ => champ.PositionIndicateurGraphiqueCenter == positionIndicateur));
            }
        }

        public ICommand NouveauIndicateurSecondaireCommand
        {
            get
            {
                return _nouveauIndicateurSecondaireCommand ??= new DelegateCommand(NouvelIndicateurSecondaire);
            }
        }

        private void NouvelIndicateurSecondaire()
        {
            // The new field's position is set before it is handed to NouveauChampReport, since
            // GetListeChamps reads that position to choose its list; index 0 is passed as the
            // insertion position.
            var nouveauChamp = FabriqueChampReport.Fabriquer<ChampReportCenter>(this.ObjetBinded, EnumQualification.Indicateur);
            nouveauChamp.Fonction = EnumFonction.Indicateur;
            nouveauChamp.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurSecondaire;
            NouveauChampReport(nouveauChamp, 0);
        }

        public ICommand NouveauIndicateurTertiaireCommand
        {
            get
            {
                return _nouveauIndicateurTertiaireCommand ??= new DelegateCommand(NouvelIndicateurTertiaire);
            }
        }

        private void NouvelIndicateurTertiaire()
        {
            var nouveauChamp = FabriqueChampReport.Fabriquer<ChampReportCenter>(this.ObjetBinded, EnumQualification.Indicateur);
            nouveauChamp.Fonction = EnumFonction.Indicateur;
            nouveauChamp.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurTertiaire;
            NouveauChampReport(nouveauChamp, 0);
        }

        public override bool IsTypeSecteurAnneau
        {
            // Pie and ring need a stored TypeReport of Camembert, the same stored type used by the
            // compartment kind.
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Camembert && SuperTypeReportValues.IsSecteurAnneau(this.SelectedTypeReportVM); }
        }

        
        /// <summary>
        /// Positionne le type de report en graphique secteur anneau
        /// </summary>
        /// <param name="changerVersTypeReport">Le type de report graphique à fabriquer</param>
        private void ChangerVersTypeGraphiqueSecteurAnneau(EnumTypeReportVM changerVersTypeReport)
        {
            // Same dialog handling as the KPI switch; only a move from one pie/ring kind to
            // another forces clearing without asking.
            bool doForceAvecVidage = false;
            if (EnumTypeReportVM.Listing.IsIn(SelectedTypeReportVM))
            {
                if (ListeChampsListing.Any() || HasProprieteFiltreActif())
                {
                    var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (difference == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport(); return;
                    }
                    else
                    {
                        doForceAvecVidage = difference == EnumDialogResult.No;
                    }
                }
            }
            else
            {
                if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
                {
                    if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                    {
                        var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampXCellule, changerVersTypeReport.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                        if (difference == EnumDialogResult.Yes)
                        {
                            UpdateSelectedTypeReport(); return;
                        }
                        else
                        {
                            doForceAvecVidage = difference == EnumDialogResult.No;
                        }
                    }
                }
                else
                {
                    if (SuperTypeReportValues.IsTableau(SelectedTypeReportVM))
                    {
                        if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                        {
                            var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                            if (difference == EnumDialogResult.Yes)
                            {
                                UpdateSelectedTypeReport(); return;
                            }
                            else
                            {
                                doForceAvecVidage = difference == EnumDialogResult.No;
                            }
                        }
                    }
                    else
                    {
                        if (SuperTypeReportValues.IsGraphique(SelectedTypeReportVM) || SuperTypeReportValues.IsBullePoint(SelectedTypeReportVM))
                        {
                            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any() || HasProprieteFiltreActif())
                            {
                                var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampXGraphique, changerVersTypeReport.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                if (difference == EnumDialogResult.Yes)
                                {
                                    UpdateSelectedTypeReport(); return;
                                }
                                else
                                {
                                    doForceAvecVidage = difference == EnumDialogResult.No;
                                }
                            }
                        }
                        else
                        {
                            if (SuperTypeReportValues.IsCarte(SelectedTypeReportVM))
                            {
                                if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any() || HasProprieteFiltreActif())
                                {
                                    var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampXCarte, changerVersTypeReport.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                    if (difference == EnumDialogResult.Yes)
                                    {
                                        UpdateSelectedTypeReport(); return;
                                    }
                                    else
                                    {
                                        doForceAvecVidage = difference == EnumDialogResult.No;
                                    }
                                }
                            }
                            else
                            {
                                if (SuperTypeReportValues.IsSecteurAnneau(SelectedTypeReportVM))
                                {
                                    if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                    {
                                        // Pie/ring to pie/ring: no dialog, clearing is forced
                                        // whenever lines, indicators or an active filter are
                                        // present.
                                        doForceAvecVidage = true;
                                    }
                                }
                                else
                                {
                                    if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
                                    {
                                        if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                                        {
                                            var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower() + string.Format(Traduction.rs_PrefixeIndicateur, Traduction.rs_IndicateurPrincipal)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                            if (difference == EnumDialogResult.Yes)
                                            {
                                                UpdateSelectedTypeReport(); return;
                                            }
                                            else
                                            {
                                                doForceAvecVidage = difference == EnumDialogResult.No;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
                                        {
                                            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                            {
                                                var difference = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, changerVersTypeReport.GetLibelle().ToLower(), SelectedTypeReportVM.GetLibelle().ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                                if (difference == EnumDialogResult.Yes)
                                                {
                                                    UpdateSelectedTypeReport(); return;
                                                }
                                                else
                                                {
                                                    doForceAvecVidage = difference == EnumDialogResult.No;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every path that was not cancelled by a Yes ends here with the current kind, the
            // target and the clearing choice.
            var actionChangerType = GetBuilderPageDC().GetActionChangerReportType(this, this.SelectedTypeReportVM, changerVersTypeReport, doForceAvecVidage);
            base.UndoRedoManager.AjouterEtDo(actionChangerType);
        }

        #endregion

        #region CarteCenter
        public ProprieteCarteVM ProprieteCarte
        {
            get
            {
                return _proprieteCarteVM;
            }
        }

        public override bool IsTypeCarte
        {
            // Needs both a stored TypeReport of Carte and a map kind from the derived kind.
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Carte && SuperTypeReportValues.IsCarte(SelectedTypeReportVM); }
        }

        /// <summary>
        /// Positionne le type de report en carte
        /// </summary>
        /// <param name="changerVersTypeReport">Le type de report carte à fabriquer</param>
        private void ChangerVersTypeCarte(EnumTypeReportVM changerVersTypeReport)
        {
            // Same dialog handling as the KPI switch. There is no branch for a current map kind,
            // so moving from one map kind to another asks nothing and does not force clearing;
            // pie/ring reuses the chart-to-map message.
            bool doForceAvecVidage = false;
            if (EnumTypeReportVM.Listing.IsIn(SelectedTypeReportVM))
            {
                if (ListeChampsListing.Any() || HasProprieteFiltreActif())
                {
                    var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteListing, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (difference == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport(); return;
                    }
                    else
                    {
                        doForceAvecVidage = difference == EnumDialogResult.No;
                    }
                }
            }
            else
            {
                if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
                {
                    if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                    {
                        var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteCellule, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                        if (difference == EnumDialogResult.Yes)
                        {
                            UpdateSelectedTypeReport(); return;
                        }
                        else
                        {
                            doForceAvecVidage = difference == EnumDialogResult.No;
                        }
                    }
                }
                else
                {
                    if (SuperTypeReportValues.IsTableau(SelectedTypeReportVM))
                    {
                        if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                        {
                            var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteTableauCroised, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);

                            if (difference == EnumDialogResult.Yes)
                            {
                                UpdateSelectedTypeReport(); return;
                            }
                            else
                            {
                                doForceAvecVidage = difference == EnumDialogResult.No;
                            }
                        }
                    }
                    else
                    {
                        if (SuperTypeReportValues.IsGraphique(SelectedTypeReportVM) || SuperTypeReportValues.IsBullePoint(SelectedTypeReportVM))
                        {
                            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any() || HasProprieteFiltreActif())
                            {
                                var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteGraphique, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                if (difference == EnumDialogResult.Yes)
                                {
                                    UpdateSelectedTypeReport(); return;
                                }
                                else
                                {
                                    doForceAvecVidage = difference == EnumDialogResult.No;
                                }
                            }
                        }
                        else
                        {
                            if (SuperTypeReportValues.IsSecteurAnneau(SelectedTypeReportVM))
                            {
                                if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                {
                                    var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteGraphique, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                    if (difference == EnumDialogResult.Yes)
                                    {
                                        UpdateSelectedTypeReport(); return;
                                    }
                                    else
                                    {
                                        doForceAvecVidage = difference == EnumDialogResult.No;
                                    }
                                }
                            }
                            else
                            {
                                if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
                                {
                                    if (ListeChampsCellules.Any() || HasProprieteFiltreActif())
                                    {
                                        var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteKPI, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                        if (difference == EnumDialogResult.Yes)
                                        {
                                            UpdateSelectedTypeReport(); return;
                                        }
                                        else
                                        {
                                            doForceAvecVidage = difference == EnumDialogResult.No;
                                        }
                                    }
                                }
                                else
                                {
                                    if (SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
                                    {
                                        if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any() || HasProprieteFiltreActif())
                                        {
                                            var difference = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampCarteWaterfall, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                                            if (difference == EnumDialogResult.Yes)
                                            {
                                                UpdateSelectedTypeReport(); return;
                                            }
                                            else
                                            {
                                                doForceAvecVidage = difference == EnumDialogResult.No;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            var actionChangerType = GetBuilderPageDC().GetActionChangerReportType(this, this.SelectedTypeReportVM, changerVersTypeReport, doForceAvecVidage);
            base.UndoRedoManager.AjouterEtDo(actionChangerType);
        }

        /// <summary>
        /// Reloads the centring values when the map settings exist, then re-runs the map rule so
        /// its result follows the new settings.
        /// </summary>
        public override void MettreAJourProprietesCarteCenter()
        {
            this.ProprieteCarte?.LoadCentrageValues();
            this._regleCarte.Verifier();
        }

        /// <summary>
        /// Adds the indicator fields whose map representation is one of those given; with no
        /// representation passed, Contains finds nothing and the list stays as it was. Nothing is
        /// added outside map kinds.
        /// </summary>
        protected override void RemplirChampsIndicateursCarto(List<ChampReport> listeARemplir, params EnumRepresentationCarte[] representationsPossibles)
        {
            if (this.IsTypeCarte)
            {
                listeARemplir.AddRange(this.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>()
                              .Where(champ => representationsPossibles.Contains(champ.ProprieteChampCarte.RepresentationCarte)));
            }
        }

        /// <summary>
        /// Only new items that are ChampReportVM instances are checked; other item types and
        /// removals are skipped, and a null argument does nothing.
        /// </summary>
        private void OnChampCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e?.NewItems != null)
            {
                foreach (ChampReportVM champVM in e.NewItems.OfType<ChampReportVM>())
                {
                    // The value returned by VerifierAsync is discarded; the handler returns
                    // without waiting on it.
                    champVM.RegleQualiteDonneesLocalisation.VerifierAsync();
                }
            }
        }


        /// <summary>
        /// Runs the location check for each field currently in the line list; called once from the
        /// constructor before the collection handler is attached.
        /// </summary>
        public override void VerifierQualiteDonneesLocalisation()
        {
            foreach (ChampReportVM champVm in this.ListeChampsLignes)
            {
                champVm.RegleQualiteDonneesLocalisation.VerifierAsync();
            }
        }
        public ICommand NouveauIndicateurChoropleteCommand
        {
            get
            {
                return _nouveauIndicateurChoropleteCommand ??= new DelegateCommand(NouvelIndicateurChoroplete);
            }
        }

        private void NouvelIndicateurChoroplete()
        {
            // Only the map representation is set; the chart position keeps whatever value the
            // factory gave it.
            var nouveauChamp = FabriqueChampReport.Fabriquer<ChampReportCenter>(this.ObjetBinded, EnumQualification.Indicateur);
            nouveauChamp.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.Choroplethe;
            nouveauChamp.Fonction = EnumFonction.Indicateur;
            NouveauChampReport(nouveauChamp, 0);
        }

        public ICommand NouveauIndicateurMarqueurCommand
        {
            get
            {
                return _nouveauIndicateurMarqueurCommand ??= new DelegateCommand(NouvelIndicateurMarqueur);
            }
        }

        private void NouvelIndicateurMarqueur()
        {
            var nouveauChamp = FabriqueChampReport.Fabriquer<ChampReportCenter>(this.ObjetBinded, EnumQualification.Indicateur);
            nouveauChamp.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.Marqueur;
            nouveauChamp.Fonction = EnumFonction.Indicateur;
            NouveauChampReport(nouveauChamp, 0);
        }

        public ICommand NouveauIndicateurInfoBulleCommand
        {
            get
            {
                return _nouveauIndicateurInfoBullCommand ??= new DelegateCommand(NouvelIndicateurInfoBulle);
            }
        }

        /// <summary>
        /// One command serves maps and charts: on a map the new field gets the info-bubble
        /// representation, otherwise the info-bubble chart position.
        /// </summary>
        private void NouvelIndicateurInfoBulle()
        {
            var nouveauChamp = FabriqueChampReport.Fabriquer<ChampReportCenter>(this.ObjetBinded, EnumQualification.Indicateur);

            if(this.IsTypeCarte)
            {
                nouveauChamp.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.InfoBulle;
            }
            else
            {
                nouveauChamp.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.IndicateurInfobulle;
            }

            nouveauChamp.Fonction = EnumFonction.Indicateur;
            NouveauChampReport(nouveauChamp, 0);
        }

        /// <summary>
        /// Returns the first indicator whose map representation is among those given, or null when
        /// none matches.
        /// </summary>
        private ChampReportCenter GetChampIndicateurByRepresentation(params EnumRepresentationCarte[] representations)
        {
            return this.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().FirstOrDefault(champ => representations.Contains(champ.ProprieteChampCarte.RepresentationCarte));
        }

        #endregion

        #region BulleCenter

        public override bool IsTypeBullePoint
        {
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsBullePoint(SelectedTypeReportVM); }
        }

        public override bool IsTypeBulle
        {
            // Narrower than IsTypeBullePoint: it uses the bubble-only family test on the derived
            // kind.
            get { return this.ObjetBinded.TypeReport == EnumTypeReport.Graphique && SuperTypeReportValues.IsBulle(SelectedTypeReportVM); }
        }

        #endregion

        #region ConditionCenter
        public ProprietesConditionVM ProprietesConditionVM
        {
            get
            {
                return _proprietesConditionVM;
            }
        }

        public override bool IsConditionCenter
        {
            // Tests the derived kind only, with no check on the stored TypeReport.
            get { return SuperTypeReportValues.IsCondition(SelectedTypeReportVM); }
        }

        /// <summary>
        /// Positionne le type de report condition
        /// </summary>
        /// <param name="changerVersTypeReport">Le type de report condition à fabriquer</param>
        private void ChangerVersCondition(EnumTypeReportVM changerVersTypeReport)
        {
            // Condition targets never prompt: clearing is always forced, whatever the current kind
            // and whatever is placed.
            var actionChangerType = GetBuilderPageDC().GetActionChangerReportType(this, this.SelectedTypeReportVM, changerVersTypeReport, true);
            UndoRedoManager.AjouterEtDo(actionChangerType);
        }

        public override void MettreAJourProprietesConditionCenter()
        {
            // Does nothing when the condition view model is null.
            this.ProprietesConditionVM?.RefreshValidationState();
        }

        #endregion

        #region Dictionnaire Dashboard

        public FiltreGestionDashboardDC FiltreDashboard
        {
            get { return _filtreGestionDashboardDC; }
        }

        public bool IsFiltreDashboardSelected
        {
            get { return _isFiltreDashboardSelected; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _isFiltreDashboardSelected = value;
                OnPropertyChanged(IsFiltreDashboardSelectedProperty);
            }
        }

        #endregion

        #region Titre 
        public FormuleLightDC TitreFormuleCenter
        {
            get { return _titreFormuleCenter; }
        }

        public FormatTitreVM FormatTitreReportVM
        {
            get { return _formatTitre; }
            set
            {
                // Notifies on every assignment, including the first one made in the constructor.
                _formatTitre = value;
                OnPropertyChanged(FormatTitreReportVMProperty);
            }
        }
        #endregion

        protected override void AlerteChampExecute(ChampReportVM parametre)
        {
            // The alert list is initialised before the window opens, so the window starts with the
            // field's existing alerts.
            ChampReportAlertesDC alerteDC = new ChampReportAlertesDC(parametre, UndoRedoManager, this.GetBuilderPageDC().ElementsTableur, GetBuilderPageDC().GetConstructionDashboard().Theme);
            alerteDC.InitialiserListeAlertes();
            WindowManager.ShowWindow(new GestionAlertesWindow(alerteDC), alerteDC, true, true);
        }


        protected override ProprietePodiumDC CreerProprietePodiumDC(ChampReportVM champReportVM)
        {
            // Podium settings get this view model, the page's spreadsheet elements and the
            // dashboard theme.
            return new PodiumPropertiesDC(champReportVM, this, this.BuilderDC.ElementsTableur, GetBuilderPageDC().GetConstructionDashboard().Theme);
        }

        protected override System.Windows.Controls.UserControl CreerUserControlFormatPodium()
        {
            return new FormatPodiumView();
        }

        /// <summary>
        /// Folder and model selection use KPI-specific undoable actions in place of the base ones.
        /// </summary>
        protected override UndoRedoBase GetSelectionnerDossier(DossierPubliedVM dossierPublied)
        {
            return new KpiDossierSelection(this, dossierPublied);
        }

        protected override UndoRedoBase GetSelectionnerModele(ModelePubliedVM modelePublied)
        {
            return new KpiModeleSelectionUndoRedo(modelePublied, this);
        }

        /// <summary>
        /// Moving a field between lists is recorded through a MoveChampReportUndo action built from
        /// the source list, the destination list and the index.
        /// </summary>
        protected override MyBuilder.RUI.UndoRedo.DeplacerChampReport GetActionDeplacerChampReport(ChampReportVM champReport, EnumFonction fonction, MyObservableChampReportCollection listSource, MyObservableChampReportCollection listDest, int index)
        {
            return new MoveChampReportUndo(this, champReport, fonction, listSource, listDest, index);
        }


        public override MyObservableChampReportCollection GetListeChamps(ChampReport champReport)
        {
            // Cast before any test, so a field that is not a ChampReportCenter throws even when it
            // would have gone to the base.
            var champReportCenter = (ChampReportCenter)champReport;

            // Indicator fields are routed by chart position for chart and bubble/point kinds and
            // by map representation for map kinds; an unknown position or representation throws
            // ArgumentOutOfRangeException. Non-indicator fields, and indicators in any other kind,
            // use the base lists.
            if (champReport.Fonction == EnumFonction.Indicateur)
            {
                if (this.IsGraphiqueOuPointCenter)
                {
                    switch (champReportCenter.PositionIndicateurGraphiqueCenter)
                    {
                        case EnumPositionIndicateurGraphique.IndicateurPrincipal:
                            return this.ListeChampsIndicateursGraphiques;
                        case EnumPositionIndicateurGraphique.IndicateurSecondaire:
                            return this.ListeChampsIndicateursGraphiquesSecondaires;
                        case EnumPositionIndicateurGraphique.IndicateurTertiaire:
                            return this.ListeChampsIndicateursGraphiquesTertiaires;
                        case EnumPositionIndicateurGraphique.IndicateurInfobulle:
                            return this.ListeChampsIndicateursInfobulle;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(champReportCenter.PositionIndicateurGraphiqueCenter), champReportCenter.PositionIndicateurGraphiqueCenter, null);
                    }
                }
                else
                {
                    if (this.IsTypeCarte)
                    {
                        switch (champReportCenter.ProprieteChampCarte.RepresentationCarte)
                        {
                            case EnumRepresentationCarte.Choroplethe:
                                return this.ListeChampsIndicateursChoroplethe;
                            case EnumRepresentationCarte.Marqueur:
                            // Markers and bubbles share the marker list.
                            case EnumRepresentationCarte.Bulle:
                                return this.ListeChampsIndicateursMarqueur;
                            case EnumRepresentationCarte.InfoBulle:
                                return ListeChampsIndicateursInfobulle;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(champReportCenter.ProprieteChampCarte.RepresentationCarte), champReportCenter.ProprieteChampCarte.RepresentationCarte, null);
                        }
                    }
                }
            }

            return base.GetListeChamps(champReport);
        }
        /// <summary>
        /// Assigned in the constructor before GetRegleSupplementaire is first read there; readonly
        /// afterwards.
        /// </summary>
        private readonly ReportKpiRule _regleSupplementaire;

        #region ModifierCouleursGraphique
        public ICommand ModifierCouleursGraphiqueCommand
        {
            get
            {
                // Built once, with IsModifierCouleursGraphiqueActive as its can-execute test.
                return _modifierCouleursGraphines ?? (_modifierCouleursGraphines = new DelegateCommand(ModifierCouleursGraphique, IsModifierCouleursGraphiqueActive));
            }
        }

        private void ModifierCouleursGraphique()
        {
            // Waterfall is tested first and opens its own colour window over the chart settings'
            // waterfall theme.
            if (IsWaterfall)
            {
                var proprieteWaterfall = new WaterfallColorsVM(ProprieteGraphiqueCenter.ObjetBinded.ThemeWaterfall, GetBuilderPageDC().GetConstructionDashboard().Theme, UndoRedoManager);
                WindowManager.ShowWindow(new WaterfallThemeWindow(proprieteWaterfall), proprieteWaterfall, true, true);
            }
            else
            {
                if (IsTypeCarte)
                {
                    // Gets the first choropleth indicator and the first marker-or-bubble
                    // indicator. The can-execute test ensures at least one of them exists, but
                    // either one alone may be null.
                    var proprieteCarteCouleurDC = new ColorScaleViewModel(GetChampIndicateurByRepresentation(EnumRepresentationCarte.Choroplethe),
                                                                          GetChampIndicateurByRepresentation(EnumRepresentationCarte.Marqueur, EnumRepresentationCarte.Bulle),
                                                                          GetBuilderPageDC().GetConstructionDashboard().Theme, UndoRedoManager);
                    WindowManager.ShowWindow(new CarteThemeWindow(proprieteCarteCouleurDC), proprieteCarteCouleurDC, true, true);
                }
                else
                {
                    // Every kind that is neither waterfall nor map edits the chart settings'
                    // colour palette.
                    var proprieteGraphiqueDC = new ThemePaletteEditorVM(ProprieteGraphiqueCenter.ObjetBinded.ThemeGraphique, GetBuilderPageDC().GetConstructionDashboard().Theme, UndoRedoManager);
                    WindowManager.ShowWindow(new NuancierWindow(proprieteGraphiqueDC), proprieteGraphiqueDC, true, true);
                }
            }
        }


        /// <summary>
        /// Always true outside map kinds. On a map it is true only when a choropleth indicator or a
        /// marker or bubble indicator exists; a map with only info-bubble indicators gives false.
        /// </summary>
        private bool IsModifierCouleursGraphiqueActive()
        {
            if (!this.IsTypeCarte)
                return true;

            return this.IsTypeCarte && ( GetChampIndicateurByRepresentation(EnumRepresentationCarte.Choroplethe) != null ||
                                         GetChampIndicateurByRepresentation(EnumRepresentationCarte.Marqueur, EnumRepresentationCarte.Bulle) != null);
        }
        #endregion

        #region Actions

        /// <summary>
        /// Passed to the map rule as a delegate so the rule can fetch the bound report whenever it
        /// runs.
        /// </summary>
        private ReportCenter ReportCenterBinded()
        {
            return GetReportCenter();
        }

        /// <summary>
        /// Parameters arrive as the new text then the previous text; ChangerPropriete receives them
        /// as old then new, and undo or redo writes the chosen text back through
        /// SetEffectifTextFormule.
        /// </summary>
        private void SetTitreReportChangeHistorique(string titreBrut, string oldTitre)
        {
            var titre = new ChangerPropriete<ReportCenterVM, string>(this,
                                                                    (reportCenterVM, newValue) => reportCenterVM._titreFormuleCenter.SetEffectifTextFormule(newValue),
                                                                    oldTitre,
                                                                    titreBrut,
                                                                    Traduction.rs_ModificationTitreReport, false);

            UndoRedoManager.AjouterEtDo(titre);
        }

        private List<Champ> GetListeChampsRupture()
        {
            // Builds a new list on each call: the report's break fields whose function is Rupture,
            // kept only if they are Champ instances.
            return this.ObjetBinded.ChampRuptures.Where(champ => champ.Fonction == EnumFonction.Rupture).OfType<Champ>().ToList();
        }
        #endregion

    }
}
