/*
 * View models for a KPI block and for a sub-report that can be linked to another bloc's master
 * report. ReportKPIDC wraps the bound ReportKPI in three ReportCenterVM slots, plus a title
 * formula editor, a title format editor and a background colour picker. Alert-choice changes,
 * parameter copies and slot selection all go through the page's BuilderPageDC and its
 * UndoRedoManager, so every edit can be undone. SousReportEsclaveVM keeps a list of association
 * validation results. RaiseChangedProperties must rebuild that list before its dependent
 * properties are read again.
 */
namespace MyPage.RUI.VueModele
{
    #region Namespace
    using MyBuilder.BI.BI.Classe;
    using MyBuilder.BI.BI.Interface;
    using MyBuilder.Engine.Classe;
    using MyBuilder.Engine.Classe.Condition;
    using MyBuilder.Engine.Execution;
    using MyBuilder.Engine.Interface;
    using MyBuilder.Engine.MyEnum;
    using MyBuilder.RUI.VueModele;
    using VelmeRex.BI.Classe;
    using VelmeRex.BI.Classe.Theme.Nuancier;
    using VelmeRex.BI.Interface.Theme;
    using VelmeRex.BI.MyEnum;
    using VelmeRex.RUI;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using GalroVik.FW.Classe;
    using GalroVik.FW.MyEnum;
    using GalroVik.RUI.VueModele;
    using GalroVik.RUI.VueModele.Interface;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.Extension;
    using MyKernel.RUI.UndoRedo;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.ListeObservable;
    using MyPage.RUI.VueModele.Nuancier;
    using MyPage.RUI.VueModele.Nuancier.ThemeSimple;
    using MyTranslation.FW;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    #endregion

    /// <summary>
    /// Exposes one KPI report to the page editor. It keeps its three slot view models for its whole
    /// lifetime and forwards edits to the shared undo stack.
    /// </summary>
    public sealed class ReportKPIDC : VueModeleBase<ReportKPI>
	{
		/// <summary>
		/// Property names are resolved once per type, so OnPropertyChanged calls do not repeat the
		/// reflection work.
		/// </summary>
		private static readonly string ChoixAlerteUndoRedoPropertyName = ReflexionHelper<ReportKPIDC>.GetNomMembreAvecAjout<EnumChoixAlerte>(e => e.ChoixAlerteUndoRedo);
		private static readonly string SelecteurCouleurDeFondVMPropertyName = ReflexionHelper<ReportKPIDC>.GetNomMembreAvecAjout<NuancierVM>(e => e.SelecteurCouleurDeFondVM);
		private static readonly string TitreFormuleCenterPropertyName = ReflexionHelper<ReportKPIDC>.GetNomMembreAvecAjout<FormuleLightDC>(e => e.TitreFormuleCenter);
		private static readonly string FormatTitreReportVMPropertyName = ReflexionHelper<ReportKPIDC>.GetNomMembreAvecAjout<FormatTitreVM>(e => e.FormatTitreReportVM);
		/// <summary>
		/// Member name handed to the SelecteurUnique of the background colour picker. It is read
		/// once, when the type is initialised.
		/// </summary>
		private static readonly string CouleurAssociationMemberName = ConfigStore.zt(1897961434);

		private NuancierVM selecteurCouleurDeFondVM;
		private FormuleLightDC titreFormuleCenter;
		private FormatTitreVM formatTitreReport;
		private readonly ReportCenterVM m_reportPrincipalVM;
		private ICommand selectionnerReportCommand;
		private ICommand dupliquerProprietesKPICommand;

        internal ReportKPIDC(BuilderPageDC pageDC, ReportKPI reportKPI) : base(reportKPI)
        {
	        BuilderPageDC = pageDC;
	        
	        // All three slots share the page's undo manager, report manager and report selector,
	        // so their edits join the page's undo stack.
	        m_reportPrincipalVM = new ReportCenterVM(reportKPI.ReportPrincipal, pageDC, pageDC.UndoRedoManager, pageDC.ManagerReport, pageDC.SelecteurReport, false);
	        ReportSecondaire = new ReportCenterVM(reportKPI.ReportSecondaire, pageDC, pageDC.UndoRedoManager, pageDC.ManagerReport, pageDC.SelecteurReport, false);
	        ReportTertiaire = new ReportCenterVM(reportKPI.ReportTertiaire, pageDC, pageDC.UndoRedoManager, pageDC.ManagerReport, pageDC.SelecteurReport, false);

            // SousReports holds the same instances as GetReportPrincipal(), ReportSecondaire and
            // ReportTertiaire, in that order, rather than copies.
            MyObservableCollectionSimple<ReportCenterVM> sousReports = new MyObservableCollectionSimple<ReportCenterVM>();
            sousReports.Add(GetReportPrincipal());
            sousReports.Add(ReportSecondaire);
            sousReports.Add(ReportTertiaire);

            SousReports = sousReports;


            // ToList takes a snapshot of the dashboard's condition names at construction.
            // Conditions added later are not in the list given to the title formula editor.
            List<string> tempIndicateurInstancie = pageDC.GetConstructionDashboard().Conditions.Select(e => e.Nom).ToList();
            // The lambdas read pageDC.TempChampsUtilisesFormuleEnCours and call
            // LoadFormuleDependanceHandler when the editor invokes them, not now.
            FormuleLightDC titreReport = new FormuleLightDC(ObjetBinded.ProprieteGenerale.TitreReport, EnumFormulesAllowed.RestreindreAuxFormulesCalculees, new ContainerGenerateurIdentifiantChamp(ObjetBinded), ObjetBinded.GetProjet(), () => pageDC.TempChampsUtilisesFormuleEnCours, (nom, formule) => pageDC.LoadFormuleDependanceHandler(nom, formule), true, null, tempIndicateurInstancie, null)
            {
                Filigrane = Traduction.rs_TitreRapport
            };
            TitreFormuleCenter = titreReport;
            
            FormatTitreReportVM = new FormatTitreVM(ObjetBinded.FormatTitre, BuilderPageDC.GetConstructionDashboard().Theme, BuilderPageDC.UndoRedoManager, null);

	        // The `as` cast gives null when the dashboard theme is not an IThemeDashboard, and
	        // that null is passed on to the palette.
	        NuancierCouleurDeFondKPI nuancierCouleurDeFondKpi = new NuancierCouleurDeFondKPI(BuilderPageDC.GetConstructionDashboard().Theme as IThemeDashboard, ObjetBinded.CouleursComplementairesCouleurDeFond);
	        SelecteurCouleurDeFondVM = new NuancierVM(ObjetBinded.CouleurDeFond, nuancierCouleurDeFondKpi, Traduction.rs_ModificationCouleurFondKPI, BuilderPageDC.UndoRedoManager, new SelecteurUnique<CouleurNuancierVM>(CouleurAssociationMemberName), null);
        }

        /// <summary>
        /// Undo and redo write through this setter. It raises the change for ChoixAlerteUndoRedo
        /// because that is the property views bind to.
        /// </summary>
        private EnumChoixAlerte ChoixAlerte
        {
	        get => ObjetBinded.ChoixAlerte;
	        set
	        {
		        ObjetBinded.ChoixAlerte = value;
		        OnPropertyChanged(ChoixAlerteUndoRedoPropertyName);
	        }
        }
        
        public EnumChoixAlerte ChoixAlerteUndoRedo
        {
	        get => ChoixAlerte;
	        set
	        {
		        // Setting the current value again adds no entry to the undo stack.
		        if (ChoixAlerte != value)
		        {
			        ChangerChoixAlerte(value);
		        }
	        }
        }

        private void ChangerChoixAlerte(EnumChoixAlerte valeur)
        {
	        // The main action switches the alert choice, and sub-actions reset trend formatting in
	        // the same undo step. For example, Tertiaire adds three resets for the tertiary trend,
	        // while Tout adds six, three for each of the secondary and tertiary trends. Any other
	        // value adds no sub-action.
	        ChangerPropriete<ReportKPIDC, EnumChoixAlerte> changerRenvoie = new ChangerPropriete<ReportKPIDC, EnumChoixAlerte>(this, (vm, choix) => vm.ChoixAlerte = choix, ChoixAlerte, valeur, Traduction.rs_TypeAlerte, false);
	        switch (valeur)
	        {
		        case EnumChoixAlerte.Tout:
			        changerRenvoie.AddSousActions(ObtenirAnnulations(ObjetBinded.ReportSecondaire.TendanceKPI));
			        changerRenvoie.AddSousActions(ObtenirAnnulations(ObjetBinded.ReportTertiaire.TendanceKPI));
			        break;
		        case EnumChoixAlerte.Tertiaire:
			        changerRenvoie.AddSousActions(ObtenirAnnulations(ObjetBinded.ReportTertiaire.TendanceKPI));
			        break;
		        case EnumChoixAlerte.Secononde:
			        changerRenvoie.AddSousActions(ObtenirAnnulations(ObjetBinded.ReportSecondaire.TendanceKPI));
			        break;
	        }
	        // AjouterEtDo records the action and applies it, so the property changes here and not
	        // in the setter.
	        BuilderPageDC.UndoRedoManager.AjouterEtDo(changerRenvoie);
        }

        /// <summary>
        /// Builds one action per trend style (negative, null, positive), each setting its style to
        /// NePasAppliquerMiseEnForme. The current value is captured as the undo value when the list
        /// is built. The lambdas ignore vm and write straight into the captured tendance.
        /// </summary>
        private List<UndoRedoBase> ObtenirAnnulations(TendanceKPI tendance)
        {
	        return new List<UndoRedoBase>
	        {
		        new ChangerPropriete<ReportKPIDC, EnumMiseEnFormeKPI>(this, (vm, miseEnForme) => tendance.MiseEnFormeValeurNegative.ApplicationMiseEnForme = miseEnForme, tendance.MiseEnFormeValeurNegative.ApplicationMiseEnForme, EnumMiseEnFormeKPI.NePasAppliquerMiseEnForme, string.Empty, false),
		        new ChangerPropriete<ReportKPIDC, EnumMiseEnFormeKPI>(this, (vm, miseEnForme) => tendance.MiseEnFormeValeurNulle.ApplicationMiseEnForme = miseEnForme, tendance.MiseEnFormeValeurNulle.ApplicationMiseEnForme, EnumMiseEnFormeKPI.NePasAppliquerMiseEnForme, string.Empty, false),
		        new ChangerPropriete<ReportKPIDC, EnumMiseEnFormeKPI>(this, (vm, miseEnForme) => tendance.MiseEnFormeValeurPositive.ApplicationMiseEnForme = miseEnForme, tendance.MiseEnFormeValeurPositive.ApplicationMiseEnForme, EnumMiseEnFormeKPI.NePasAppliquerMiseEnForme, string.Empty, false)
	        };
        }

        public BuilderPageDC BuilderPageDC { get; }

        public NuancierVM SelecteurCouleurDeFondVM
        {
	        get => selecteurCouleurDeFondVM;
	        set { selecteurCouleurDeFondVM = value; OnPropertyChanged(SelecteurCouleurDeFondVMPropertyName); }
        }

        public FormuleLightDC TitreFormuleCenter
        {
	        get => titreFormuleCenter;
	        private set { titreFormuleCenter = value; OnPropertyChanged(TitreFormuleCenterPropertyName); }
        }

        public FormatTitreVM FormatTitreReportVM
        {
	        get => formatTitreReport;
	        set { formatTitreReport = value; OnPropertyChanged(FormatTitreReportVMPropertyName); }
        }

        internal ReportCenterVM GetReportPrincipal() => m_reportPrincipalVM;
        
        public ReportCenterVM ReportSecondaire { get; }
        public ReportCenterVM ReportTertiaire { get; }
        /// <summary>
        /// The command is created on first access and then reused. The view's parameter is passed
        /// on to SelectionnerReportCallBack.
        /// </summary>
        public ICommand SelectionnerReportCommand => selectionnerReportCommand ??= new DelegateCommand<ReportCenterVM>(e => SelectionnerReportCallBack(e), null, false);

        private void SelectionnerReportCallBack(ReportVM reportSelectionne)
        {
            ApplySelectedReport(reportSelectionne);
        }

        /// <summary>
        /// Makes the report the page's current one and flags it as selected. A multi-report is
        /// displayed through AfficherReport. Any other report clears the page's MultiReport so an
        /// older multi-report display does not remain. The required-fields rule is checked last,
        /// once the page state is updated.
        /// </summary>
        internal void ApplySelectedReport(ReportVM reportSelectionne)
        {
            BuilderPageDC.ReportVM = reportSelectionne;
            reportSelectionne.IsSelected = true;
            
            if (reportSelectionne.ObjetBinded.IsMultiReport)
            {
                BuilderPageDC.AfficherReport(reportSelectionne.ObjetBinded, false, reportSelectionne);
            }
            else
            {
                if (BuilderPageDC.MultiReport != null)
                {
                    BuilderPageDC.MultiReport = null;
                }
            }

            reportSelectionne.RegleChampsNecessaires.Verifier();
        }

        /// <summary>
        /// A slot's report on screen again after its report changed: selected, and shown as the
        /// page's multi-report when it is one.
        /// </summary>
        internal void MettreAJourReportCenterVM(ReportCenterVM reportCenterVM) => ApplySelectedReport(reportCenterVM);

        /// <summary>
        /// Copies the principal report's parameters to the slot passed as the command parameter.
        /// </summary>
        public ICommand DupliquerProprietesKPICommand => dupliquerProprietesKPICommand ??= new DelegateCommand<ReportCenterVM>(e => DupliquerProprietesKPI(e), null, false);

        private void DupliquerProprietesKPI(ReportCenterVM reportVMDestination)
        {
	        // The destination counts as non-empty when it has cell fields or any HAVING or WHERE
	        // filter group. In that case the copy runs only after the user answers Yes, and any
	        // other answer leaves the destination unchanged.
	        if (reportVMDestination.ListeChampsCellules.Count > 0 || reportVMDestination.FiltreHavingBuilder.FiltreGroupe.Count > 0 || reportVMDestination.FiltreWhereBuilder.FiltreGroupe.Count > 0)
	        {
		        if (Prompt.ShowQuestion(Traduction.rs_ChampsEtOuFiltresPresent, null) == EnumDialogResult.Yes)
		        {
			        // The copy is one undoable action that receives the principal slot as its
			        // source and this view model.
			        BuilderPageDC.UndoRedoManager.AjouterEtDo(new ReportParameterCopyAction(GetReportPrincipal(), reportVMDestination, this));
		        }
	        }
	        else
	        {
		        // An empty destination is overwritten without asking.
		        BuilderPageDC.UndoRedoManager.AjouterEtDo(new ReportParameterCopyAction(GetReportPrincipal(), reportVMDestination, this));
	        }
        }

        public MyObservableCollectionSimple<ReportCenterVM> SousReports { get; }

        /// <summary>
        /// Propagates a favourite flag change on a field to each slot view model.
        /// </summary>
        internal void UpdateFavoriteChamp(Champ champFavori, bool isFavori)
        {
            GetReportPrincipal().MiseAJourChampFavori(champFavori, isFavori);
            ReportSecondaire.MiseAJourChampFavori(champFavori, isFavori);
            ReportTertiaire.MiseAJourChampFavori(champFavori, isFavori);

            SousReports.ForEach(vm => vm.MiseAJourChampFavori(champFavori, isFavori));
        }
	}

    /// <summary>
    /// One sub-report offered for linking from a source bloc to the master report of a destination
    /// bloc. Link changes go through the undo manager it is given.
    /// </summary>
    public sealed class SousReportEsclaveVM : VueModeleBase<ReportCenter>
    {
        private static readonly string NomPropertyName = ReflexionHelper<SousReportEsclaveVM>.GetNomMembreAvecAjout<string>(e => e.Nom);
        private static readonly string IsAssociationPossiblePropertyName = ReflexionHelper<SousReportEsclaveVM>.GetNomMembreAvecAjout<bool>(e => e.IsAssociationPossible);
        private static readonly string ToolTipAssociationImpossiblePropertyName = ReflexionHelper<SousReportEsclaveVM>.GetNomMembreAvecAjout<string>(e => e.ToolTipAssociationImpossible);
        private static readonly string IsReportHasConditionUndoRedoPropertyName = ReflexionHelper<SousReportEsclaveVM>.GetNomMembreAvecAjout<bool>(e => e.IsReportHasConditionUndoRedo);

        private readonly BlocVM m_blocSource;
        private readonly BlocVM m_blocDestination;
        private readonly UndoRedoManager m_undoRedoManager;
        /// <summary>
        /// Results of the last association evaluation. The list is empty until RecalculerErreur
        /// first runs.
        /// </summary>
        private readonly List<RetourAvecErreur> m_retoursValidationImpossible;

        internal SousReportEsclaveVM(ReportCenter report, BlocVM source, BlocVM destination, UndoRedoManager undoRedoManager) : base(report)
        {
	        m_blocSource = source;
            m_blocDestination = destination;
            m_undoRedoManager = undoRedoManager;

            m_retoursValidationImpossible = new List<RetourAvecErreur>();
        }

        public string Nom => ObjetBinded.Nom;

        /// <summary>
        /// All() on an empty list is true, so association counts as possible before the first
        /// recalculation and whenever nothing was reported.
        /// </summary>
        public bool IsAssociationPossible => m_retoursValidationImpossible.All(e => e.IsOperationReussie);

        private void RecalculerErreur()
        {
            m_retoursValidationImpossible.Clear();
	        // When the destination bloc has no master report, the list stays empty, so association
	        // is possible and the tooltip is null.
	        ReportCenter reportRoot = m_blocDestination.GetReportMaitre();
            if (reportRoot != null)
            {
                m_retoursValidationImpossible.AddRange(m_blocDestination.EvaluerAssociation(ObjetBinded, reportRoot));
            }
        }

        internal IEnumerable<RetourAvecErreur> GetErreurs() => m_retoursValidationImpossible;
        
        /// <summary>
        /// Null only when the list is empty. If every entry succeeded, the join of zero messages
        /// gives an empty string rather than null. Otherwise failed messages are joined one per
        /// line.
        /// </summary>
        public string ToolTipAssociationImpossible => m_retoursValidationImpossible.Count == 0 ? null : string.Join(Environment.NewLine, m_retoursValidationImpossible.Where(e => !e.IsOperationReussie).Select(e => e.MessageErreur));

        public bool IsReportHasConditionUndoRedo
        {
	        // Recomputed from the destination bloc on every read, so it reflects the current
	        // master report.
	        get => m_blocDestination.IsReportAssocie(ObjetBinded, m_blocDestination.GetReportMaitre());
            set
            {
	            // The requested link state and whether the destination's report is in a condition
	            // are captured now and stored in the action for undo and redo.
	            ReportAssociationAction changerConditionReport = new ReportAssociationAction(ObjetBinded, m_blocDestination.GetReportMaitre(), m_blocSource, m_blocDestination, value, m_blocDestination.IsReportDansCondition(), this);
                m_undoRedoManager.AjouterEtDo(changerConditionReport);
            }
        }

        /// <summary>
        /// The error list is rebuilt first so that IsAssociationPossible and
        /// ToolTipAssociationImpossible read fresh results when views handle the notifications.
        /// </summary>
        internal void RaiseChangedProperties()
        {
            RecalculerErreur();
            OnPropertyChanged(NomPropertyName);
            OnPropertyChanged(IsReportHasConditionUndoRedoPropertyName);
            OnPropertyChanged(IsAssociationPossiblePropertyName);
            OnPropertyChanged(ToolTipAssociationImpossiblePropertyName);
        }
    }
    
}
