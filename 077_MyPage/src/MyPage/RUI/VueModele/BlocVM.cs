/*
 * Presents one dashboard grid block to the construction view. It passes its position, report
 * title, type and colours through to the bound Bloc, and it lets the user change the block's
 * export permission and its report's master-detail links through undoable actions. A master report
 * comes either from the selected condition tile or from the single selected block.
 * CalculerSousReports fills the error list that IsAssociationPossible and
 * ToolTipAssociationImpossible read, so RafraichirSousReports must run before those are read
 * again. Colour getters for KPI and text reports need the palette that the constructor or
 * SetReport built for that report type.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.FW.Classe;
using GalroVik.FW.Misc;
using GalroVik.FW.Misc.Couleurs;
using GalroVik.FW.Misc.Hyperlien;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Regles;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// The Bloc is held as ObjetBinded, and most properties read or write through it.
    /// IsCouperEnCours, IsSelectedMulti, IsContainerInvalide and the two dropdown flags live only
    /// in this view model.
    /// </summary>
    public sealed class BlocVM : SelectedBaseVM<Bloc>, IBlocVM
    {
        /// <summary>
        /// Every user change made here goes through AjouterEtDo on this manager: the export toggle,
        /// single association, and detail all or none. The manager is also handed to each
        /// sub-report view model.
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager;

        /// <summary>
        /// Supplies the theme, the tab and block selectors, the condition tiles and the dashboard
        /// model. Most computed properties call back into it.
        /// </summary>
        private readonly ConstructionDashboardVM _dashboardVM;
        internal BlocVM(Bloc objet, ISelecteur selecteur, ConstructionDashboardVM dashboardVM, UndoRedoManager undoRedoManager) : base(objet, selecteur)
        {
            _dashboardVM = dashboardVM;
            _undoRedoManager = undoRedoManager;
            // Must exist before RafraichirSousReports runs, because CalculerSousReports clears and
            // fills it and IsAssociationPossible reads it.
            _retourAvecErreursValidationAssociationImpossible = new List<RetourAvecErreur>();
            // Created here because CreateSousReport, called later in this constructor, clears and
            // fills this collection.
            _sousReports = new MyObservableCollectionSimple<SousReportEsclaveVM>();

            //Regles
            _regleReportCarte = new RegleReportCarte(() => ObjetBinded.Report as ReportCenter, GetConstructionDashboard().ObjetBinded);
            RegleCarte.Verifier(); //Pour connaitre le flag IsEnErreurRegle Avant que la carte soit affichée
            Regles.Add(RegleCarte); //Pour que la carte puisse détecter qu'elle est en erreur quand le bloc + report associé sont invalides

            // Receives this instance while it is still being built and is checked at once, after
            // the card rule is in place.
            _regleObsolescenceBlocVM = new RegleObsolescenceBlocVM(this);
            RegleObsolescenceBlocVM.Verifier();

            // Fills SousReports only when the report is a ReportKPI. Other report types leave it
            // empty.
            CreateSousReport();
            RaiseNuancierCouleurDeFondChangedEvent();

            // Builds the KPI palette from the dashboard theme and the report's complementary
            // colours. CouleurDeFondBloc and FormatTitreCouleur need it for KPI reports, because
            // GetCouleurFondKpi returns the field without a null check.
            ReportKPI? report = ObjetBinded.Report as ReportKPI;
            if (report is not null)
            {
                SetCouleurFondKpi(new NuancierCouleurDeFondKPI(GetConstructionDashboard().ObjetBinded.Theme, report.CouleursComplementairesCouleurDeFond));
            }

            // The text palette depends only on the dashboard theme.
            if (ObjetBinded.Report is ReportTexte reportTexte)
            {
                SetCouleurFondTexte(new NuancierCouleurDeFondReportTexte(GetConstructionDashboard().ObjetBinded.Theme));
            }
        }

        /// <summary>
        /// Set only when the report is a ReportKPI, by the constructor or by SetReport. It stays
        /// null for blocks that never held a KPI report.
        /// </summary>
        private NuancierCouleurDeFondKPI? _nuancierCouleurDeFondKPI;
        internal ConstructionDashboardVM GetConstructionDashboard()
        {
            return _dashboardVM;
        }

        //Regles
        private readonly RegleReportCarte _regleReportCarte;

        /// <summary>
        /// Checked in the constructor and again in RafraichirTout. It is also listed in Regles, so
        /// the block's own error state includes it.
        /// </summary>
        public RegleReportCarte RegleCarte => _regleReportCarte;
        

        #region Position / dimensions

        /// <summary>
        /// The member name is computed once from the expression and passed to OnPropertyChanged.
        /// Every Propriete field below follows this pattern.
        /// </summary>
        private static readonly string ProprieteLigne = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.Ligne);

        /// <summary>
        /// Internal setters here and on Colonne, LigneSpan and ColonneSpan write straight to the
        /// Bloc and raise only their own property.
        /// </summary>
        public int Ligne
        {
            get => ObjetBinded.Ligne;
            internal set
            {
                ObjetBinded.Ligne = value;
                OnPropertyChanged(ProprieteLigne);
            }
        }

        private static readonly string ProprieteColonne = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.Colonne);

        public int Colonne
        {
            get => ObjetBinded.Colonne;
            internal set
            {
                ObjetBinded.Colonne = value;
                OnPropertyChanged(ProprieteColonne);
            }
        }

        private static readonly string ProprieteLigneSpan = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.LigneSpan);

        public int LigneSpan
        {
            get => ObjetBinded.LigneSpan;
            internal set
            {
                ObjetBinded.LigneSpan = value;
                OnPropertyChanged(ProprieteLigneSpan);
            }
        }

        private static readonly string ProprieteColonneSpan = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.ColonneSpan);

        public int ColonneSpan
        {
            get => ObjetBinded.ColonneSpan;
            internal set
            {
                ObjetBinded.ColonneSpan = value;
                OnPropertyChanged(ProprieteColonneSpan);
            }
        }

        /// <summary>
        /// A view-only flag. It is never written to the Bloc.
        /// </summary>
        private bool _isCouperEnCours;

        private static readonly string ProprieteIsCouperEnCours = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsCouperEnCours);

        public bool IsCouperEnCours
        {
            get => _isCouperEnCours;
            internal set
            {
                _isCouperEnCours = value;
                OnPropertyChanged(ProprieteIsCouperEnCours);
            }
        }

        #endregion

        #region ReportCenter du bloc

        private static readonly string ProprieteTitreReport = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.TitreReport);

        /// <summary>
        /// A ReportCenter takes its title from ProprieteGenerale, while a ReportTexte carries its
        /// own. Both return TexteOrigine. Null comes back when there is no report or the report is
        /// of another type.
        /// </summary>
        public string? TitreReport
        {
            get
            {
                if (ObjetBinded.Report is ReportCenter reportCenter)
                {
                    return reportCenter.ProprieteGenerale.TitreReport.TexteOrigine;
                }

                if (ObjetBinded.Report is ReportTexte reportTexte)
                {
                    return reportTexte.TitreReport.TexteOrigine;
                }

                return null;
            }
        }

        private static readonly string ProprieteHasReport = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.HasReport);

        public bool HasReport
        {
            get => ObjetBinded.HasReport;
        }

        /// <summary>
        /// Replaces the report and builds the palette its type needs. It raises no notification and
        /// does not rebuild SousReports; RafraichirTout and RaiseNuancierCouleurDeFondChangedEvent
        /// do that.
        /// </summary>
        public void SetReport(ReportBase report)
        {
            ObjetBinded.Report = report;

            ReportKPI? reportKPI = ObjetBinded.Report as ReportKPI;
            if (reportKPI is not null)
            {
                SetCouleurFondKpi(new NuancierCouleurDeFondKPI(GetConstructionDashboard().ObjetBinded.Theme, reportKPI.CouleursComplementairesCouleurDeFond));
            }

            if (ObjetBinded.Report is ReportTexte reportTexte)
            {
                SetCouleurFondTexte(new NuancierCouleurDeFondReportTexte(GetConstructionDashboard().ObjetBinded.Theme));
            }
        }

        private static readonly string ProprieteHasTexte = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.HasTexte);

        /// <summary>
        /// A null report compares as null, never Texte, so a block without a report yields false.
        /// </summary>
        public bool HasTexte
        {
            get => ObjetBinded.Report?.TypeReport == EnumTypeReport.Texte;
        }

        private static readonly string ProprieteTypeReport = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.TypeReport);

        /// <summary>
        /// A ReportCenter is mapped through SuperTypeReportValues, while a ReportTexte always shows
        /// as Titre. Any other case yields null.
        /// </summary>
        public EnumTypeReportVM? TypeReport
        {
            get
            {
                if (ObjetBinded.Report is ReportCenter reportCenter)
                {
                    return SuperTypeReportValues.GetTypeReportVM(reportCenter);
                }

                if (ObjetBinded.Report is ReportTexte)
                {
                    return EnumTypeReportVM.Titre;
                }

                return null;
            }
        }

        private static readonly string ProprieteIsEnErreurModele = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsEnErreurModele);

        public bool IsEnErreurModele
        {
            get => ObjetBinded.IsEnErreurModele;
        }

        /// <summary>
        /// Valid only after a KPI palette has been built for this block. The null-forgiving
        /// operator hides a null field.
        /// </summary>
        internal NuancierCouleurDeFondKPI GetCouleurFondKpi()
        {
            return _nuancierCouleurDeFondKPI!;
        }

        private void SetCouleurFondKpi(NuancierCouleurDeFondKPI nuancier)
        {
            _nuancierCouleurDeFondKPI = nuancier;
        }

        private NuancierCouleurDeFondReportTexte? _nuancierCouleurDeFondReportTexte;

        /// <summary>
        /// Like GetCouleurFondKpi, this is valid only after a text palette has been built.
        /// </summary>
        internal NuancierCouleurDeFondReportTexte GetCouleurFondTexte()
        {
            return _nuancierCouleurDeFondReportTexte!;
        }

        private void SetCouleurFondTexte(NuancierCouleurDeFondReportTexte nuancier)
        {
            _nuancierCouleurDeFondReportTexte = nuancier;
        }

        private static readonly string ProprieteCouleurDeFondBloc = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.CouleurDeFondBloc);

        /// <summary>
        /// The KPI and text branches read the report's stored background colour through the
        /// matching palette. Every other case, including no report, gets white.
        /// </summary>
        public SolidColorBrush CouleurDeFondBloc
        {
            get
            {
                if (ObjetBinded.Report is ReportKPI report)
                {
                    return CouleursHelper.ToSolidColorBrush(GetCouleurFondKpi().GetCouleur(report.CouleurDeFond));
                }

                if (ObjetBinded.Report is ReportTexte reportTexte)
                {
                    return CouleursHelper.ToSolidColorBrush(GetCouleurFondTexte().GetCouleur(reportTexte.CouleurFond));
                }
                return new SolidColorBrush(Colors.White);
            }
        }

        private static readonly string ProprieteFormatTitreCouleur = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.FormatTitreCouleur);

        /// <summary>
        /// The KPI branch is tested before the general ReportCenter one. For KPI and text reports,
        /// the theme's title colour is passed to GetCouleurSelonFond with the block's background
        /// colour. A plain ReportCenter uses the theme colour unchanged. With no report the colour
        /// is black.
        /// </summary>
        public SolidColorBrush FormatTitreCouleur
        {
            get
            {
                if (ObjetBinded.Report is ReportKPI report)
                {
                    return CouleursHelper.ToSolidColorBrush(CouleursHelper.GetCouleurSelonFond(GetConstructionDashboard().Theme.GetNuancierTitre().GetCouleur(report.FormatTitre.Couleur), GetCouleurFondKpi().GetCouleur(report.CouleurDeFond)));
                }

                if (ObjetBinded.Report is ReportCenter reportCenter)
                {
                    return CouleursHelper.ToSolidColorBrush(GetConstructionDashboard().Theme.GetNuancierTitre().GetCouleur(reportCenter.FormatTitre.Couleur));
                }

                if (ObjetBinded.Report is ReportTexte reportTexte)
                {
                    return CouleursHelper.ToSolidColorBrush(CouleursHelper.GetCouleurSelonFond(GetConstructionDashboard().Theme.GetNuancierTitre().GetCouleur(reportTexte.FormatTitre.Couleur), GetCouleurFondTexte().GetCouleur(reportTexte.CouleurFond)));
                }

                return new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Re-raises the four appearance properties without changing any value. The constructor and
        /// DebutInitialising call it.
        /// </summary>
        internal void RaiseNuancierCouleurDeFondChangedEvent()
        {
            OnPropertyChanged(ProprieteCouleurDeFondBloc);
            OnPropertyChanged(ProprieteIsTitreVisible);
            OnPropertyChanged(ProprieteFormatTitreCouleur);
            OnPropertyChanged(ProprietePositionHorizontaleTitre);
        }

        private static readonly string ProprieteIsTitreVisible = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsTitreVisible);

        /// <summary>
        /// Mirrors IsTitreActived of the report's title format. A block without a title-bearing
        /// report reports false.
        /// </summary>
        public bool IsTitreVisible
        {
            get
            {
                if (ObjetBinded.Report is ReportCenter reportCenter)
                {
                    return reportCenter.FormatTitre.IsTitreActived;
                }

                if (ObjetBinded.Report is ReportTexte reportTexte)
                {
                    return reportTexte.FormatTitre.IsTitreActived;
                }

                return false;
            }
        }

        private static readonly string ProprietePositionHorizontaleTitre = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.PositionHorizontaleTitre);

        public EnumAlignementHorizontal PositionHorizontaleTitre
        {
            get
            {
                // Zero serves as the not-set marker. For example, a ReportCenter whose alignment
                // is 0, or a block with no report, falls back to the dashboard theme's
                // PositionHorizontaleTitre.
                EnumAlignementHorizontal alignementHorizontal = 0;

                if (ObjetBinded.Report is ReportCenter reportCenter)
                {
                    alignementHorizontal = reportCenter.FormatTitre.AlignementHorizontal;
                }

                if (ObjetBinded.Report is ReportTexte reportTexte)
                {
                    alignementHorizontal = reportTexte.FormatTitre.AlignementHorizontal;
                }

                if (alignementHorizontal == 0)
                {
                    alignementHorizontal = GetConstructionDashboard().ObjetBinded.Theme.PositionHorizontaleTitre;
                }

                return alignementHorizontal;
            }
        }

        /// <summary>
        /// The private setter is the one the undo operation in ExecuterChangerAutorisation calls,
        /// so undo and redo also refresh both export properties.
        /// </summary>
        private EnumAutorisationExport AutorisationExport
        {
            get => ObjetBinded.AutorisationExport;
            set
            {
                ObjetBinded.AutorisationExport = value;
                RafraichirExport();
            }
        }

        internal void RafraichirExport()
        {
            OnPropertyChanged(ProprieteIsExportAutorised);
            OnPropertyChanged(ProprieteIsExportSurcharged);
        }

        private static readonly string ProprieteIsExportAutorised = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsExportAutorised);

        /// <summary>
        /// AutorisationExportHelper combines the block's own setting with the dashboard model.
        /// </summary>
        public bool IsExportAutorised
        {
            get => AutorisationExportHelper.IsExportAutorised(AutorisationExport, GetConstructionDashboard().ObjetBinded);
        }

        private static readonly string ProprieteIsExportSurcharged = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsExportSurcharged);

        /// <summary>
        /// True for every value other than the enum's zero value.
        /// </summary>
        public bool IsExportSurcharged
        {
            get => AutorisationExport != 0;
        }

        private ICommand? _changerAutorisationCommand;

        public ICommand ChangerAutorisationCommand
        {
            get
            {
                return _changerAutorisationCommand ??= new DelegateCommand(ExecuterChangerAutorisation);
            }
        }

        /// <summary>
        /// Cycles through three states, in an order that depends on whether the dashboard allows
        /// export. If it allows export, Defaut goes to Autorised, Autorised to Interdit, and
        /// Interdit back to Defaut. If it forbids export, Defaut goes to Interdit, Interdit to
        /// Autorised, and Autorised back to Defaut.
        /// </summary>
        private void ExecuterChangerAutorisation()
        {
            EnumAutorisationExport valeurActuelle = AutorisationExport;
            EnumAutorisationExport futureValeur;

            switch (valeurActuelle)
            {
                case EnumAutorisationExport.Defaut:
                    futureValeur = GetConstructionDashboard().IsExportAutorise() ? EnumAutorisationExport.Autorised : EnumAutorisationExport.Interdit;
                    break;
                case EnumAutorisationExport.Interdit:
                    futureValeur = GetConstructionDashboard().IsExportAutorise() ? EnumAutorisationExport.Defaut : EnumAutorisationExport.Autorised;
                    break;
                case EnumAutorisationExport.Autorised:
                    futureValeur = GetConstructionDashboard().IsExportAutorise() ? EnumAutorisationExport.Interdit : EnumAutorisationExport.Defaut;
                    break;
                default:
                    // Any value outside the three handled states throws, and nothing is recorded.
                    throw new ArgumentOutOfRangeException();
            }

            // Records both the old and new values so undo can restore valeurActuelle through the
            // same setter.
            var undoOperation = new ChangerPropriete<BlocVM, EnumAutorisationExport>(this, (o, v) => o.AutorisationExport = v, valeurActuelle, futureValeur, Traduction.rs_AutoriserInterdireExportRapport, false);
            _undoRedoManager.AjouterEtDo(undoOperation);
        }

        #endregion

        //Regles
        private readonly RegleObsolescenceBlocVM _regleObsolescenceBlocVM;

        public RegleObsolescenceBlocVM RegleObsolescenceBlocVM => _regleObsolescenceBlocVM;

        /// <summary>
        /// A real grid block, so this is always false here.
        /// </summary>
        public bool IsFantome => false;

        /// <summary>
        /// The identifier of the block's report, or null without a report.
        /// </summary>
        public string? IdReport => ObjetBinded.Report?.Identifiant;

        /// <summary>
        /// This flag and IsContainerInvalide notify with nameof instead of a cached name string.
        /// </summary>
        private bool _isSelectedMulti;

        public bool IsSelectedMulti
        {
            get => _isSelectedMulti;
            set
            {
                _isSelectedMulti = value;
                OnPropertyChanged(nameof(IsSelectedMulti));
            }
        }

        private bool _isContainerInvalide;

        /// <summary>
        /// Tells the block's container in the grid to lay the block out again.
        /// </summary>
        public bool IsContainerInvalide
        {
            get => _isContainerInvalide;
            set
            {
                _isContainerInvalide = value;
                OnPropertyChanged(nameof(IsContainerInvalide));
            }
        }

        /// <summary>
        /// Raises only Ligne and LigneSpan, so bindings re-read the row values already stored in
        /// the Bloc.
        /// </summary>
        public void SynchroniserHauteurAvecBlocVM()
        {
            OnPropertyChanged(ProprieteLigne);
            OnPropertyChanged(ProprieteLigneSpan);
        }

        /// <summary>
        /// Empties only the sub-report view models. The Bloc's Report is not touched.
        /// </summary>
        public void DetruireReport() => SousReports.Clear();

        /// <summary>
        /// Returns nothing; it only runs RafraichirTout.
        /// </summary>
        public void GetReport() => RafraichirTout();

        /// <summary>
        /// A block entering the grid reads its theme colours and its obsolescence again.
        /// </summary>
        internal void DebutInitialising()
        {
            RaiseNuancierCouleurDeFondChangedEvent();
            RegleObsolescenceBlocVM.Verifier();
        }

        /// <summary>
        /// Sub-reports are rebuilt before RafraichirSousReports, which reads them for KPI reports.
        /// The card rule is checked again before the obsolescence, tab and dashboard rule checks
        /// run.
        /// </summary>
        internal void RafraichirTout()
        {
            OnPropertyChanged(ProprieteHasReport);
            OnPropertyChanged(ProprieteTitreReport);
            OnPropertyChanged(ProprieteTypeReport);
            OnPropertyChanged(ProprieteHasTexte);
            OnPropertyChanged(ProprieteIsEnErreurModele);

            CreateSousReport();
            RafraichirSousReports();
            RegleCarte.Verifier();
            DashboardVM_RegleCarte_ValidationErreursChanged();
        }

        /// <summary>
        /// Called directly from RafraichirTout. It runs this block's obsolescence rule, the
        /// selected tab's rules and the dashboard's rules, in that order.
        /// </summary>
        private void DashboardVM_RegleCarte_ValidationErreursChanged()
        {
            RegleObsolescenceBlocVM.Verifier();
            GetConstructionDashboard().GetOngletSelecteur().SelectedItem?.RefreshRegles();
            GetConstructionDashboard().DashboardVM.VerifierRegles();
        }

        #region Association maitre détail

        /// <summary>
        /// A selected condition tile takes precedence, but only when this block has a report.
        /// Otherwise the single selected block's report is used if it differs from this one; a KPI
        /// master is replaced by its ReportPrincipal. Null results when neither case applies.
        /// </summary>
        internal ReportCenter? GetReportMaitre()
        {
            if (IsReportDansCondition())
            {
                return ReportMaitre();
            }
            if (IsDoitEtreAssocieAUnTuileMaitre())
            {
                ReportCenter? reportSelectionne = GetReportSelectionneDansZoneConception();
                if (reportSelectionne is ReportKPI reportKPI)
                {
                    return reportKPI.ReportPrincipal;
                }
                return reportSelectionne;
            }

            return null;
        }

        /// <summary>
        /// With no master the answer is false. Otherwise the master decides whether it lists the
        /// slave.
        /// </summary>
        internal bool IsReportAssocie(ReportCenter reportEsclave, ReportCenter? reportMaitre)
        {
            if (reportMaitre is null)
            {
                return false;
            }
            return reportMaitre.IsReportAssocie(reportEsclave);
        }

        /// <summary>
        /// Sub-report view models re-raise first, then the error list is recomputed. Only then are
        /// the dependent properties notified, so bindings read the new list.
        /// </summary>
        internal void RafraichirSousReports()
        {
            EnumerableHelper.ForEach(SousReports, (o) => o.RaiseChangedProperties());

            CalculerSousReports();

            OnPropertyChanged(ProprieteIsReportContientEsclave);
            OnPropertyChanged(ProprieteLibelleCountKPIEsclaves);
            OnPropertyChanged(ProprieteIsAssistantEsclaveVisible);
            OnPropertyChanged(ProprieteIsAssociationPossible);
            OnPropertyChanged(ProprieteIsAfficherBoutonMaitre);
            OnPropertyChanged(ProprieteToolTipAssociationImpossible);
        }

        private ReportCenter? GetReportCenter()
        {
            return ObjetBinded.Report as ReportCenter;
        }

        private static readonly string ProprieteIsAssistantEsclaveVisible = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsAssistantEsclaveVisible);

        /// <summary>
        /// True when a condition tile is selected and this block has a report. It is also true when
        /// another block holding a different report is the only selection.
        /// </summary>
        public bool IsAssistantEsclaveVisible
        {
            get => IsReportDansCondition() || IsDoitEtreAssocieAUnTuileMaitre();
        }

        private static readonly string ProprieteIsReportContientEsclave = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsReportContientEsclave);

        /// <summary>
        /// For a KPI report, true if any one of its reports is linked to the current master. Any
        /// other report is checked directly against that master.
        /// </summary>
        public bool IsReportContientEsclave
        {
            get
            {
                if (!HasReport)
                {
                    return false;
                }
                ReportCenter reportCenter = GetReportCenter()!;
                if (reportCenter is ReportKPI reportKPI)
                {
                    return reportKPI.GetReportsDuKPI().Any(IsReportEsclaveDeMaitre);
                }
                return IsReportAssocie(reportCenter, GetReportMaitre());
            }
        }

        private static readonly string ProprieteLibelleCountKPIEsclaves = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.LibelleCountKPIEsclaves);

        /// <summary>
        /// For example, a KPI with 5 reports, 2 of them linked to the current master, shows "2 /
        /// 5". Non-KPI blocks show null.
        /// </summary>
        public string? LibelleCountKPIEsclaves
        {
            get
            {
                if (GetReportCenter() is ReportKPI reportKPI)
                {
                    return $"{reportKPI.GetReportsDuKPI().Count(IsEsclaveDeMaitreAssoc)} / {reportKPI.GetReportsDuKPI().Count()}";
                }
                return null;
            }
        }

        /// <summary>
        /// Filled only by CalculerSousReports. Entries with IsOperationReussie false block
        /// association and supply the tooltip text.
        /// </summary>
        private readonly List<RetourAvecErreur> _retourAvecErreursValidationAssociationImpossible;

        private static readonly string ProprieteIsAssociationPossible = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsAssociationPossible);

        /// <summary>
        /// An empty list counts as possible, since All is true on no elements.
        /// </summary>
        public bool IsAssociationPossible
        {
            get => _retourAvecErreursValidationAssociationImpossible.All(e => e.IsOperationReussie);
        }

        /// <summary>
        /// For a KPI, errors are gathered only when no sub-report can be linked, and each message
        /// is prefixed with the sub-report name and " : ". If just one of three sub-reports can be
        /// linked, the list stays empty and association is allowed. Other reports take the helper's
        /// verdict against the current master.
        /// </summary>
        private void CalculerSousReports()
        {
            _retourAvecErreursValidationAssociationImpossible.Clear();
            // While the assistant is hidden the list stays empty, so association reads as
            // possible.
            if (!IsAssistantEsclaveVisible) return;

            ReportCenter? reportCenter = GetReportCenter();
            ReportCenter? reportMaitreAssocie = GetReportMaitre();

            if (reportCenter is ReportKPI)
            {
                if (SousReports.All(o => !o.IsAssociationPossible))
                {
                    foreach (SousReportEsclaveVM reportEsclaveVm in SousReports)
                    {
                        foreach (RetourAvecErreur retour in reportEsclaveVm.GetErreurs().Where(o => !o.IsOperationReussie))
                        {
                            _retourAvecErreursValidationAssociationImpossible.Add(new RetourAvecErreur(false, reportEsclaveVm.Nom + " : " + retour.MessageErreur));
                        }
                    }
                }
            }
            else if (reportCenter is not null)
            {
                _retourAvecErreursValidationAssociationImpossible.AddRange(EvaluerAssociation(reportCenter, reportMaitreAssocie));
            }
        }

        internal IEnumerable<RetourAvecErreur> EvaluerAssociation(ReportCenter reportEsclave, ReportCenter? reportMaitre)
        {
            return MaitreDetailHelper.EvaluerPossibilitesAssociation(reportEsclave, reportMaitre);
        }

        private static readonly string ProprieteToolTipAssociationImpossible = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.ToolTipAssociationImpossible);

        /// <summary>
        /// Joins failing messages one per line. A list holding only successful entries yields an
        /// empty string, not null.
        /// </summary>
        public string? ToolTipAssociationImpossible
        {
            get
            {
                if (_retourAvecErreursValidationAssociationImpossible.Count != 0)
                {
                    return string.Join(Environment.NewLine, _retourAvecErreursValidationAssociationImpossible.Where(e => !e.IsOperationReussie).Select(e => e.MessageErreur));
                }

                return null;
            }
        }

        private ICommand? _toggleAssociationEsclaveCommand;

        public ICommand ToggleAssociationEsclaveCommand
        {
            get
            {
                return _toggleAssociationEsclaveCommand ??= new DelegateCommand(toggleAssociationReportEsclaveAMaitre);
            }
        }

        /// <summary>
        /// When association is blocked, the reasons are shown and nothing changes. A KPI block
        /// opens its sub-report dropdown so each report can be linked on its own. Any other report
        /// gets one undoable action that links it if it is unlinked and unlinks it otherwise.
        /// </summary>
        private void toggleAssociationReportEsclaveAMaitre()
        {
            if (IsAssociationPossible == false)
            {
                Prompt.ShowInformation(ToolTipAssociationImpossible);
                return;
            }

            ReportCenter? reportMaitreKPIReportBloque = GetReportCenter();

            if (reportMaitreKPIReportBloque is ReportKPI)
            {
                IsDropDownSousReportsOuvert = true;
                return;
            }

            ReportCenter? reportMaitreAEssayerParDefaut = GetReportMaitre();
            // The fifth argument is true when the report is not yet linked. The last argument says
            // whether the master came from a condition tile.
            var undo = new ReportAssociationAction(reportMaitreKPIReportBloque!, reportMaitreAEssayerParDefaut, GetConstructionDashboard().GetBlocUnique(), this, !IsReportAssocie(reportMaitreKPIReportBloque!, reportMaitreAEssayerParDefaut), IsReportDansCondition());
            _undoRedoManager.AjouterEtDo(undo);
        }

        #endregion Association maitre détail

        #region SousReports

        /// <summary>
        /// Holds one view model per report of a KPI block. It is empty for other report types.
        /// </summary>
        private readonly MyObservableCollectionSimple<SousReportEsclaveVM> _sousReports;

        public MyObservableCollectionSimple<SousReportEsclaveVM> SousReports => _sousReports;

        /// <summary>
        /// Without a report the collection is left as it is. With a report it is cleared, and
        /// refilled only for a KPI.
        /// </summary>
        private void CreateSousReport()
        {
            if (HasReport)
            {
                SousReports!.Clear();
                ReportCenter? reportCenter = GetReportCenter();
                if (reportCenter is ReportKPI reportKPI)
                {
                    SousReports.AddRange(reportKPI.GetReportsDuKPI().Select(CreateSousReportEsclaveVm));
                }
            }
        }

        private bool _isDropDownSousReportsOuvert;

        private static readonly string ProprieteIsDropDownSousReportsOuvert = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsDropDownSousReportsOuvert);

        /// <summary>
        /// Opening or closing the dropdown also asks the selected tab to call
        /// UpdateSelectionCarree.
        /// </summary>
        public bool IsDropDownSousReportsOuvert
        {
            get => _isDropDownSousReportsOuvert;
            set
            {
                _isDropDownSousReportsOuvert = value;
                OnPropertyChanged(ProprieteIsDropDownSousReportsOuvert);
                GetConstructionDashboard().GetOngletSelecteur().SelectedItem?.UpdateSelectionCarree();
            }
        }

        #endregion

        #region reportMaitre

        /// <summary>
        /// Takes the first selected condition tile's bound report. Null results when no tile is
        /// selected.
        /// </summary>
        private ReportCenter? ReportMaitre()
        {
            TuileVM<ConditionVM, ReportCenter>? tuileVM = GetConstructionDashboard().ListeTuilesConditionsVM.Tuiles.FirstOrDefault(o => o.IsSelected);
            return tuileVM?.ItemVM?.ObjetBinded;
        }

        internal bool IsReportDansCondition()
        {
            return ReportMaitre() is not null && HasReport;
        }

        /// <summary>
        /// Needs exactly one selected block holding a report. That block's report is returned only
        /// if it is a ReportCenter, else null.
        /// </summary>
        private ReportCenter? GetReportSelectionneDansZoneConception()
        {
            if (GetConstructionDashboard().GetBlocSelecteur().SelectedItems.Count == 1 && GetConstructionDashboard().GetBlocSelecteur().SelectedItems[0].HasReport)
            {
                return ((BlocVM)GetConstructionDashboard().GetBlocSelecteur().SelectedItems[0])!.GetReportCenter();
            }
            return null;
        }

        /// <summary>
        /// Lists the selected tab's blocks whose report is a different object from this block's.
        /// With no selected tab it returns an empty list.
        /// </summary>
        private IEnumerable<BlocVM> GetBlocsDeLOngletSelectionnesHasReportSauf()
        {
            return GetConstructionDashboard().GetOngletSelecteur().SelectedItem?.Blocs.OfType<BlocVM>().Where(IsAutreBlocAvecReport) ?? new List<BlocVM>();
        }

        /// <summary>
        /// True when the single selected block's report exists and is a different object from this
        /// block's report.
        /// </summary>
        private bool IsDoitEtreAssocieAUnTuileMaitre()
        {
            ReportCenter? reportCenter = GetReportCenter();
            ReportCenter? reportMaitreAEssayerParDefaut = GetReportSelectionneDansZoneConception();
            return reportMaitreAEssayerParDefaut is not null && reportCenter is not null && !ReferenceEquals(reportMaitreAEssayerParDefaut, reportCenter);
        }

        private static readonly string ProprieteIsAfficherBoutonMaitre = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsAfficherBoutonMaitre);

        /// <summary>
        /// The opposite case to IsDoitEtreAssocieAUnTuileMaitre: this block is itself the single
        /// selection. It holds only when other blocks in the tab carry reports that could become
        /// its details.
        /// </summary>
        public bool IsAfficherBoutonMaitre
        {
            get
            {
                ReportCenter? reportblocSelectionne = GetReportCenter();
                IEnumerable<BlocVM> autreBlocsSelectionnesHasReport = GetBlocsDeLOngletSelectionnesHasReportSauf();
                ReportCenter? reportMaitreAEssayerParDefaut = GetReportSelectionneDansZoneConception();
                return reportMaitreAEssayerParDefaut is not null && reportblocSelectionne is not null && ReferenceEquals(reportMaitreAEssayerParDefaut, reportblocSelectionne) && autreBlocsSelectionnesHasReport.Any();
            }
        }

        private bool _isDropdownBoutonMaitreOuvert;

        private static readonly string ProprieteIsDropdownBoutonMaitreOuvert = ReflexionHelper<BlocVM>.GetNomMembreAvecAjout(o => o.IsDropdownBoutonMaitreOuvert);

        public bool IsDropdownBoutonMaitreOuvert
        {
            get => _isDropdownBoutonMaitreOuvert;
            set
            {
                _isDropdownBoutonMaitreOuvert = value;
                OnPropertyChanged(ProprieteIsDropdownBoutonMaitreOuvert);
                GetConstructionDashboard().GetOngletSelecteur().SelectedItem?.UpdateSelectionCarree();
            }
        }



        private ICommand? _setTousDetailCommand;

        public ICommand SetTousDetailCommand => _setTousDetailCommand ??= new DelegateCommand(SetTousDetail);

        private ICommand? _setAucunDetailCommand;

        public ICommand SetAucunDetailCommand => _setAucunDetailCommand ??= new DelegateCommand(SetAucunDetail);

        private void SetTousDetail()
        {
            ToogleDetailForMaitreAndEsclaves(true);
        }

        private void SetAucunDetail()
        {
            ToogleDetailForMaitreAndEsclaves(false);
        }

        /// <summary>
        /// The master is this block's report, or the ReportPrincipal of a KPI. Turning detail on
        /// adds a link only where association is possible and missing. Turning it off removes only
        /// existing links. KPI slaves are handled one sub-report at a time through their matching
        /// SousReportEsclaveVM, which First requires to exist. For example, with three other blocks
        /// and one already linked, turning detail on queues two actions.
        /// </summary>
        private void ToogleDetailForMaitreAndEsclaves(bool passerElementsEnDetail)
        {
            ReportCenter? reportMaitreAEssayerParDefaut = GetReportCenter();
            if (reportMaitreAEssayerParDefaut is ReportKPI reportKPI) reportMaitreAEssayerParDefaut = reportKPI.ReportPrincipal;

            var undos = new List<UndoRedoBase>();
            foreach (var blocEsclave in GetBlocsDeLOngletSelectionnesHasReportSauf())
            {
                ReportCenter reportEsclaveActuel = blocEsclave.GetReportCenter()!;
                if (passerElementsEnDetail)
                {
                    if (reportEsclaveActuel is ReportKPI reportEsclaveKPI)
                    {
                        foreach (ReportCenter subReport in reportEsclaveKPI.GetReportsDuKPI())
                        {
                            SousReportEsclaveVM sousReport = blocEsclave.SousReports.First(o => o.ObjetBinded == subReport);
                            if (sousReport.IsAssociationPossible && !IsReportAssocie(subReport, reportMaitreAEssayerParDefaut))
                            {
                                undos.Add(new ReportAssociationAction(subReport, reportMaitreAEssayerParDefaut, GetConstructionDashboard().GetBlocUnique(), blocEsclave, true, false, sousReport));
                            }
                        }
                    }
                    else if (blocEsclave.IsAssociationPossible && !IsReportAssocie(reportEsclaveActuel, reportMaitreAEssayerParDefaut))
                    {
                        undos.Add(new ReportAssociationAction(reportEsclaveActuel, reportMaitreAEssayerParDefaut, GetConstructionDashboard().GetBlocUnique(), blocEsclave, true, false));
                    }
                }
                else
                {
                    if (reportEsclaveActuel is ReportKPI reportEsclaveKPI)
                    {
                        foreach (ReportCenter subReport in reportEsclaveKPI.GetReportsDuKPI())
                        {
                            if (IsReportAssocie(subReport, reportMaitreAEssayerParDefaut))
                            {
                                undos.Add(new ReportAssociationAction(subReport, reportMaitreAEssayerParDefaut, GetConstructionDashboard().GetBlocUnique(), blocEsclave, false, false, blocEsclave.SousReports.First(o => o.ObjetBinded == subReport)));
                            }
                        }
                    }
                    else if (IsReportAssocie(reportEsclaveActuel, reportMaitreAEssayerParDefaut))
                    {
                        undos.Add(new ReportAssociationAction(reportEsclaveActuel, reportMaitreAEssayerParDefaut, GetConstructionDashboard().GetBlocUnique(), blocEsclave, false, false));
                    }
                }
            }

            // When no action was queued, nothing is pushed onto the undo stack.
            if (undos.Count > 0)
            {
                //On le présente comme un seul undo 
                var undoComposite = new UndoRedoComposite(undos, passerElementsEnDetail ? Traduction.rs_TousRapportsSontDetails : Traduction.rs_AucunRapportNEstDetail);
                _undoRedoManager.AjouterEtDo(undoComposite);
            }
        }

        /// <summary>
        /// Used by IsReportContientEsclave. It works out the master again on each call.
        /// </summary>
        private bool IsReportEsclaveDeMaitre(ReportCenter reportCenter)
        {
            return IsReportAssocie(reportCenter, GetReportMaitre());
        }

        #endregion reportMaitre

        /// <summary>
        /// Same test as IsReportEsclaveDeMaitre, used by LibelleCountKPIEsclaves.
        /// </summary>
        private bool IsEsclaveDeMaitreAssoc(ReportCenter reportCenter)
        {
            return IsReportAssocie(reportCenter, GetReportMaitre());
        }

        /// <summary>
        /// Each sub-report view model gets the dashboard's GetBlocUnique result, this block as
        /// parent, and the shared undo manager.
        /// </summary>
        private SousReportEsclaveVM CreateSousReportEsclaveVm(ReportCenter report)
        {
            return new SousReportEsclaveVM(report, GetConstructionDashboard().GetBlocUnique(), this, _undoRedoManager);
        }

        /// <summary>
        /// Compares reports by reference. This block, and any block sharing the same report object,
        /// is excluded.
        /// </summary>
        private bool IsAutreBlocAvecReport(BlocVM e)
        {
            return e.HasReport && !ReferenceEquals(e.GetReportCenter(), GetReportCenter());
        }
    }
}
