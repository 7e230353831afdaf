/*
 * Drives the editing of one dashboard in the page builder. It wraps the bound Dashboard and owns a
 * single-choice selector for pages (onglets) and a multiple-choice selector for grid blocks, plus
 * tile lists for conditions and glossary items. Most edit commands read the current selections,
 * may open a dialog or builder window, and then push an undoable action through
 * UndoRedoService.AjouterEtDo instead of changing the model in place. The selection-change
 * handlers keep block and condition selections from coexisting and raise the property changes that
 * labels, tooltips and command states depend on. The cut/copy slots for pages and blocks are kept
 * on the ProjetPageDC, so they are shared with every dashboard built over the same ProjetPageDC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dialogs;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyPage.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;
using static MyPage.RUI.VueModele.MyDashboardVM.DashboardBaseVMHelper;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Acts as both drag source and drop target for pages, so a dropped OngletVM is reordered
    /// through an undoable move rather than by editing the collection directly.
    /// </summary>
    public sealed class ConstructionDashboardVM : VueModeleBase<Dashboard>, IConteneurDraggable<OngletVM>, IConteneurDroppable<OngletVM>
    {
        /// <summary>
        /// The member order is the int written to IndexOngletDeGaucheSelected (Condition 0,
        /// Glossaire 1, Information 2), so reordering the members changes which index each call
        /// sets.
        /// </summary>
        public enum EnumIndexOngletDeGauche
        {
            Condition, Glossaire, Information
        }

        /// <summary>
        /// Project-level context: supplies the logged licence and user through GetSourceProjet, the
        /// builder manager, report identifier generation and the shared page and block cut/copy
        /// slots.
        /// </summary>
        private readonly ProjetPageDC m_ProjetPageDC;
        /// <summary>
        /// Shared history for every edit made here; it is also handed to ThemeVM, the tile lists,
        /// each OngletVM and each BlocVM, so their actions land in the same undo stack.
        /// </summary>
        internal readonly UndoRedoManager UndoRedoService;
        private readonly DashboardVM m_DashboardVM;

        /// <summary>
        /// Construction order matters: both selectors exist before the tile lists and the page
        /// collection that receive them, and the conditions list is built before the first page is
        /// selected, because that selection runs SelecteurOnglets_SelectionChanged, which reads
        /// ListeTuilesConditionsVM.Selecteur.
        /// </summary>
        internal ConstructionDashboardVM(DashboardVM dashboardVM, ProjetPageDC projetPageDC, UndoRedoManager undoRedoManager) : base(dashboardVM.ObjetBinded)
        {
            m_DashboardVM = dashboardVM;
            m_ProjetPageDC = projetPageDC;
            UndoRedoService = undoRedoManager;
            m_ThemeVM = new ThemeVM(dashboardVM.ObjetBinded.Theme, undoRedoManager, this);
            // Theme is a get-only property over this field, so its change is raised explicitly
            // once the field is set.
            OnPropertyChanged(PropertyNameTheme);

            m_SelecteurUniqueOnglets = new SelecteurUnique<OngletVM>(ConfigStore.zt(1897961632));
            // Subscribing before the first page is selected below means that initial selection
            // already runs the page handler, which sets InformationHtmlOngletCourant and raises
            // InformationHtmlSelected.
            GetOngletSelecteur().SelectionChanged += SelecteurOnglets_SelectionChanged;

            m_SelecteurMultipleBlocs = new SelecteurMultiple<IBlocVM>(ConfigStore.zt(1897961801));
            GetBlocSelecteur().SelectionChanged += SelecteurBlocs_SelectionChanged;

            // GetRetourConditionVM is the factory the list uses to wrap each ReportCenter of the
            // dashboard's Conditions in a ConditionVM bound to this view model.
            m_ListeTuilesConditionsVM = new ListeTuileVM<ConditionVM, ReportCenter>(DashboardVM.ObjetBinded.Conditions, GetRetourConditionVM, UndoRedoService);
            ListeTuilesConditionsVM.SelecteurUnique.SelectionChanged += SelecteurConditions_SelectionChanged;
            ListeTuilesConditionsVM.LibelleAjouter = Traduction.rs_Ajouter;
            // The add command shown inside the tile list uses the same execute and can-execute
            // pair as AjouterConditionCommand, so both entry points behave identically.
            ListeTuilesConditionsVM.Commands.Add(new TypedCommandVM(EnumTypeCommand.Ajout, AjouterConditionCanExecute, AjouterConditionExecute));

            m_OngletsCollection = new MyObservableOngletsCollection(dashboardVM.ObjetBinded.Onglets, this, undoRedoManager, GetOngletSelecteur(), GetBlocSelecteur());
            // FirstOrDefault leaves no page selected when the dashboard has no pages; otherwise
            // the first page becomes current.
            GetOngletSelecteur().SelectedItem = Onglets.FirstOrDefault();

            // Glossary items get their own tile list; no selection handler is attached, so
            // choosing a glossary tile does not clear block or condition selections.
            m_ListeTuilesItemGlossaireVM = new ListeTuileVM<ItemGlossaireVM, ItemGlossaire>(DashboardVM.ObjetBinded.Glossaire, GetRecupererRetourItemGlossaireVM, UndoRedoService);
            ListeTuilesItemGlossaireVM.LibelleAjouter = Traduction.rs_Mot;
            ListeTuilesItemGlossaireVM.Commands.Add(new TypedCommandVM(EnumTypeCommand.Ajout, AjouterItemGlossaireCanExecute, AjouterItemGlossaireExecute));
        }

        /// <summary>
        /// On a page change the block and condition selections are cleared so that later commands
        /// never act on blocks of the page previously shown; the Information panel then follows the
        /// new page and its blocks are refreshed.
        /// </summary>
        private void SelecteurOnglets_SelectionChanged(object sender, SelectionEventArgs e)
        {
            GetBlocSelecteur()?.Deselectionner(true);
            ((ISelecteur)ListeTuilesConditionsVM.Selecteur).Deselectionner(true);
            UpdateSupprimerLignePossible();
            InformationHtmlOngletCourant = (OngletVM)e.Element;
            InformationHtmlSelected?.Invoke(this, EventArgs.Empty);
            ((OngletVM)e.Element).Blocs.OfType<BlocVM>().ForEach(blocVM => blocVM.OnPropertyChanged(string.Empty));
            OnPropertyChanged(PropertyNameSelectedOnglet);
        }

        /// <summary>
        /// Invalidates the cached merge state so GetEtatFusion recomputes it on the next read, then
        /// raises the labels that depend on it and recomputes whether rows can be deleted.
        /// </summary>
        private void SelecteurBlocs_SelectionChanged(object sender, SelectionEventArgs e)
        {
            m_IsEtatFusionUpToDate = false;
            OnPropertyChanged(PropertyNameLibelleEtatFusion);
            OnPropertyChanged(PropertyNameIsFusionned);
            OnPropertyChanged(PropertyNameLibelleCreerUnRapport);
            OnPropertyChanged(PropertyNameLibelleCreerUnTexte);
            UpdateSupprimerLignePossible();

            // Only when the selection grew is the condition selection cleared, so a block and a
            // condition are not selected together; pure deselection leaves conditions alone.
            if (e.IsAjoutSelection)
            {
                ((ISelecteur)ListeTuilesConditionsVM.Selecteur).Deselectionner(true);
            }

            var ongletSelected = GetOngletSelecteur().SelectedItem;
            if (ongletSelected is null) return;

            // Blocks of the current page are refreshed so their selection-dependent bindings
            // update; nothing is refreshed when no page is selected.
            ongletSelected.Blocs.OfType<BlocVM>().ForEach(blocVM => blocVM.OnPropertyChanged(string.Empty));
        }

        /// <summary>
        /// Mirror of the block handler: adding a condition to the selection clears the block
        /// selection, then the current page's blocks are refreshed.
        /// </summary>
        private void SelecteurConditions_SelectionChanged(object sender, SelectionEventArgs e)
        {
            if (e.IsAjoutSelection)
            {
                GetBlocSelecteur()?.Deselectionner(true);
            }

            var ongletSelected = GetOngletSelecteur().SelectedItem;
            if (ongletSelected is null) return;

            ongletSelected.Blocs.OfType<BlocVM>().ForEach(blocVM => blocVM.OnPropertyChanged(string.Empty));
        }

        public DashboardVM DashboardVM => m_DashboardVM;

        /// <summary>
        /// Builder context most recently prepared by GetRetourPageAsync; each call replaces it.
        /// </summary>
        private BuilderPageDC m_BuilderPageDC;
        internal BuilderPageDC GetBuilderPage() => m_BuilderPageDC;
        private void SetBuilderPageDC(BuilderPageDC builderPageDC) => m_BuilderPageDC = builderPageDC;

        private readonly SelecteurUnique<OngletVM> m_SelecteurUniqueOnglets;
        internal SelecteurUnique<OngletVM> GetOngletSelecteur() => m_SelecteurUniqueOnglets;
        public OngletVM SelectedOnglet => GetOngletSelecteur().SelectedItem;
        private static readonly string PropertyNameSelectedOnglet = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.SelectedOnglet);

        private readonly SelecteurMultiple<IBlocVM> m_SelecteurMultipleBlocs;
        internal SelecteurMultiple<IBlocVM> GetBlocSelecteur() => m_SelecteurMultipleBlocs;
        /// <summary>
        /// Yields the selected block only when a page is selected, exactly one block is selected
        /// and that block has a report; otherwise null, and also null when that single item is not
        /// a BlocVM.
        /// </summary>
        internal BlocVM GetBlocUnique()
        {
            if (GetOngletSelecteur().SelectedItem is not null && GetBlocSelecteur().SelectedItems.Count == 1 && GetBlocSelecteur().SelectedItems[0].HasReport)
            {
                return GetBlocSelecteur().SelectedItems[0] as BlocVM;
            }
            return null;
        }

        private readonly MyObservableOngletsCollection m_OngletsCollection;
        public MyObservableOngletsCollection Onglets => m_OngletsCollection;
        
        private int m_IndexOngletDeGaucheSelected;
        public int IndexOngletDeGaucheSelected
        {
            get => m_IndexOngletDeGaucheSelected;
            set
            {
                // The equality check keeps bindings from hearing a change when the same tab index
                // is set again.
                if (m_IndexOngletDeGaucheSelected == value) return;
                m_IndexOngletDeGaucheSelected = value;
                OnPropertyChanged(PropertyNameIndexOngletDeGaucheSelected);
            }
        }
        private static readonly string PropertyNameIndexOngletDeGaucheSelected = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.IndexOngletDeGaucheSelected);
        
        /// <summary>
        /// The Information tab also raises InformationHtmlSelected, and it does so even when that
        /// tab was already the selected one.
        /// </summary>
        public void SelectionnerOngletDeGauche(EnumIndexOngletDeGauche enumOnglet)
        {
            IndexOngletDeGaucheSelected = (int) enumOnglet;
            if (enumOnglet == EnumIndexOngletDeGauche.Information) InformationHtmlSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Carries no data; subscribers read InformationHtmlOngletCourant, which is set before the
        /// event is raised on page changes.
        /// </summary>
        public event EventHandler InformationHtmlSelected;

        #region [Commandes]

        private ICommand m_EditerDescriptionCommand;
        /// <summary>
        /// The ??= keeps one command instance for the life of the view model, so every binding
        /// shares it and its can-execute state.
        /// </summary>
        public ICommand EditerDescriptionCommand => m_EditerDescriptionCommand ??= new DelegateCommand(EditerDescriptionExecute, EditerDescriptionCanExecute);
        private void EditerDescriptionExecute()
        {
            // The window edits the page currently targeted by the Information panel.
            var windowModifierDescription = new InformationHtmlWindow(InformationHtmlOngletCourant);
            WindowManager.ShowWindow(windowModifierDescription, windowModifierDescription);
        }
        /// <summary>
        /// A logged licence is required; the same test gates most of the editing commands below.
        /// </summary>
        private bool EditerDescriptionCanExecute() => m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;

        #endregion

        #region [Information]

        private OngletVM m_InformationHtmlOngletCourant;
        public OngletVM InformationHtmlOngletCourant
        {
            get => m_InformationHtmlOngletCourant;
            // Unlike IndexOngletDeGaucheSelected, this setter notifies on every assignment, even
            // with the same page.
            set
            {
                m_InformationHtmlOngletCourant = value;
                OnPropertyChanged(PropertyNameInformationHtmlOngletCourant);
            }
        }
        private static readonly string PropertyNameInformationHtmlOngletCourant = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.InformationHtmlOngletCourant);

        #endregion

        #region [Theme]

        private readonly ThemeVM m_ThemeVM;
        public ThemeVM Theme => m_ThemeVM;
        private static readonly string PropertyNameTheme = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.Theme);

        #endregion

        #region [Condition]

        private readonly ListeTuileVM<ConditionVM, ReportCenter> m_ListeTuilesConditionsVM;
        public ListeTuileVM<ConditionVM, ReportCenter> ListeTuilesConditionsVM => m_ListeTuilesConditionsVM;

        #endregion

        #region [Glossaire]
        
        private readonly ListeTuileVM<ItemGlossaireVM, ItemGlossaire> m_ListeTuilesItemGlossaireVM;
        public ListeTuileVM<ItemGlossaireVM, ItemGlossaire> ListeTuilesItemGlossaireVM => m_ListeTuilesItemGlossaireVM;

        #endregion

        /// <summary>
        /// Read straight from the model; this view model raises no change notification for it.
        /// </summary>
        public bool IsEnErreurModele => DashboardVM.ObjetBinded.IsEnErreurModele;

        #region [ModifierInformationHtmlOngletCourant]

        private ICommand m_ModifierInformationHtmlOngletCourantCommand;
        public ICommand ModifierInformationHtmlOngletCourantCommand => m_ModifierInformationHtmlOngletCourantCommand ??= new DelegateCommand(ModifierInformationHtmlOngletCourantExecute, ModifierInformationHtmlOngletCourantCanExecute);
        /// <summary>
        /// Does not edit anything itself: it switches the left panel to Information, which also
        /// raises InformationHtmlSelected.
        /// </summary>
        private void ModifierInformationHtmlOngletCourantExecute() => SelectionnerOngletDeGauche(EnumIndexOngletDeGauche.Information);
        private bool ModifierInformationHtmlOngletCourantCanExecute() => true;

        #endregion

        #region [IsExportAutorised]
        
        #region [!UndoRedo]
        
        /// <summary>
        /// Plain getter and setter that the undoable property uses on do and undo; the setter must
        /// not record history itself.
        /// </summary>
        internal bool IsExportAutorise()
        {
            return ObjetBinded.IsExportAutorised;
        }

        private void SetIsExportAutorised(bool isExportAutorised)
        {
            ObjetBinded.IsExportAutorised = isExportAutorised;
            OnPropertyChanged(PropertyNameIsExportAutorisedUndoRedo);

            // Export permission affects every block, so blocks on all pages are refreshed, not
            // just those of the selected page.
            foreach (var onglet in Onglets)
            {
                foreach (var blocVm in onglet.Blocs.OfType<BlocVM>())
                {
                    blocVm.RafraichirExport();
                }
            }
        }

        #endregion
        #region [UndoRedo]

        /// <summary>
        /// The setter records the current value as old and the bound value as new. Example: ticking
        /// the box turns false into true; AjouterEtDo calls SetIsExportAutorised(true), and undo
        /// later calls it with false.
        /// </summary>
        public bool IsExportAutorisedUndoRedo
        {
            get => IsExportAutorise();
            set
            {
                var actionToDo = new ChangerPropriete<ConstructionDashboardVM, bool>(this, (viewModel, isExportAutorised) => viewModel.SetIsExportAutorised(isExportAutorised), IsExportAutorise(), value, Traduction.rs_AutoriserExport);
                UndoRedoService.AjouterEtDo(actionToDo);

                OnPropertyChanged(PropertyNameIsExportAutorisedUndoRedo);
            }
        }

        private static readonly string PropertyNameIsExportAutorisedUndoRedo = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.IsExportAutorisedUndoRedo);

        #endregion

        #endregion

        #region [Fusionner]

        /// <summary>
        /// Cache flag for m_EnumEtatFusion; it starts false so the first read computes the state,
        /// and the block selection handler resets it.
        /// </summary>
        private bool m_IsEtatFusionUpToDate;
        private EnumEtatFusion m_EnumEtatFusion;

        /// <summary>
        /// Computes the merge state from the selected blocks only when the cache is stale, then
        /// reuses it for the label, IsFusionned and the merge command until the block selection
        /// changes.
        /// </summary>
        private EnumEtatFusion GetEtatFusion()
        {
            if (!m_IsEtatFusionUpToDate)
            {
                m_EnumEtatFusion = BlocCacheHolder.aft(GetBlocSelecteur().SelectedItems);
                m_IsEtatFusionUpToDate = true;
            }
            return m_EnumEtatFusion;
        }

        public string LibelleEtatFusion => BlocCacheHolder.aft(GetEtatFusion());
        private static readonly string PropertyNameLibelleEtatFusion = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.LibelleEtatFusion);

        #endregion

        #region [Common]

        /// <summary>
        /// True only when the selection can be split back, which is the state FusionnerCellules
        /// handles by unmerging.
        /// </summary>
        public bool IsFusionned => GetEtatFusion() == EnumEtatFusion.DefusionPossible;
        private static readonly string PropertyNameIsFusionned = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.IsFusionned);

        #endregion

        #region [SupprimerLignePossible]

        /// <summary>
        /// Stored rather than computed on demand; UpdateSupprimerLignePossible refreshes it on page
        /// and block selection changes, and SupprimerLigneCanExecute reads it.
        /// </summary>
        private Boolean m_SupprimerLignePossible;

        /// <summary>
        /// Allows deleting rows only if a page and at least one block are selected, the page has
        /// more than one row, the selection fills a rectangle and its row span is smaller than the
        /// page's row count. Example: on a 3-row page a selection spanning 2 rows passes (2 &lt;
        /// 3), while one spanning all 3 rows fails, so a page always keeps a row.
        /// </summary>
        private void UpdateSupprimerLignePossible()
        {
            m_SupprimerLignePossible = m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count > 0 && m_SelecteurUniqueOnglets.SelectedItem.Lignes > 1 && BlocCellExtensions.IsRectangleRempli(m_SelecteurMultipleBlocs.SelectedItems) && BlocCellExtensions.GetBounds(m_SelecteurMultipleBlocs.SelectedItems).GetLigneSpan() < m_SelecteurUniqueOnglets.SelectedItem.Lignes;
            OnPropertyChanged(PropertyNameToolTipIsSupprimerLignePossible);
        }

        /// <summary>
        /// The tooltip either names the action or explains the selection rule that blocks it.
        /// </summary>
        public string ToolTipIsSupprimerLignePossible => m_SupprimerLignePossible ? Traduction.rs_SupprimerUneLigne : Traduction.rs_SuppressionLignesPossibleSelectionHomogene1LigneMinimum;
        private static readonly string PropertyNameToolTipIsSupprimerLignePossible = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.ToolTipIsSupprimerLignePossible);

        #endregion

        #region [InsererEditerRapport]

        /// <summary>
        /// Says edit when exactly one block with a report is selected, create otherwise.
        /// </summary>
        public string LibelleCreerUnRapport => GetIsSelectionBlocUnitaireAvecReport() ? Traduction.rs_EditerLeRapport : Traduction.rs_CreerUnRapport;
        private static readonly string PropertyNameLibelleCreerUnRapport = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.LibelleCreerUnRapport);

        private ICommand m_InsererEditerRapportCommand;
        public ICommand InsererEditerRapportCommand => m_InsererEditerRapportCommand ??= new DelegateCommand(InsererEditerRapportExecute, InsererEditerRapportCanExecute);
        
        /// <summary>
        /// Both selection tests, and the target cells, are taken before the await, so the branch
        /// chosen and the bounds used reflect the selection when the command started.
        /// </summary>
        private async void InsererEditerRapportExecute()
        {
            var isSelectionBlocUnitaireAvecReport = GetIsSelectionBlocUnitaireAvecReport();
            var isSelectionBlocCelluleHomogeneSansReport = GetIsSelectionBlocCelluleHomogeneSansReport();
            BlocVM blocVM = null;
            var copiesBlocsCelluleSelected = GetIdenticalBlocs();

            // A single block with a report is edited in place; a filled rectangle of blocks
            // without reports gets a new BlocVM that spans the whole rectangle.
            if (isSelectionBlocUnitaireAvecReport)
            {
                blocVM = (BlocVM)GetBlocSelecteur().SelectedItems.First();
            }
            else if (isSelectionBlocCelluleHomogeneSansReport)
            {
                var bounds = BlocCellExtensions.GetBounds(copiesBlocsCelluleSelected);
                // The new block is only a candidate: it joins the page only if the builder window
                // is confirmed in InsererReportBloc.
                blocVM = new BlocVM(new Bloc(m_ProjetPageDC.GetManagerProjetBuilder()), GetBlocSelecteur(), this, UndoRedoService)
                {
                    Ligne = bounds.GetLigne(),
                    Colonne = bounds.GetColonne(),
                    LigneSpan = bounds.GetLigneSpan(),
                    ColonneSpan = bounds.GetColonneSpan()
                };
            }

            // Report data is not requested for this builder page, unlike the condition paths,
            // which pass true.
            var builderPageDcEtWindow = await GetRetourPageAsync(false);

            // Any failure while building the builder context is shown and ends the command before
            // a window opens.
            if (!builderPageDcEtWindow.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(builderPageDcEtWindow);
                return;
            }

            var (builderPageDC, windowModifierReport) = builderPageDcEtWindow.Retour;

            if (isSelectionBlocUnitaireAvecReport)
            {
                ModifierReportBloc(builderPageDC, windowModifierReport, blocVM);
            }
            else if (isSelectionBlocCelluleHomogeneSansReport)
            {
                InsererReportBloc(builderPageDC, windowModifierReport, blocVM, copiesBlocsCelluleSelected);
            }
        }

        /// <summary>
        /// Searches one page only and yields null when no block there carries that report
        /// identifier.
        /// </summary>
        public BlocVM GetBlocReport(string idReport, OngletVM onglet) => onglet.Blocs.OfType<BlocVM>().FirstOrDefault(blocVm => blocVm.IdReport == idReport);

        /// <summary>
        /// Finds the first page holding a block with the identifier, then that block on it; yields
        /// (null, null) when no page matches.
        /// </summary>
        public (BlocVM blocVM, OngletVM ongletVM) GetBlocReport(string idReport)
        {
            OngletVM ongletVM = Onglets.FirstOrDefault(o => o.Blocs.OfType<BlocVM>().Any(b => b.IdReport == idReport));
            if (ongletVM == null) return (null, null);
            return (ongletVM.Blocs.OfType<BlocVM>().FirstOrDefault(b => b.IdReport == idReport), ongletVM);
        }

        /// <summary>
        /// First page with that identifier, or null.
        /// </summary>
        public OngletVM GetOnglet(string idOnglet) => Onglets.FirstOrDefault(o => o.IdOnglet == idOnglet);

        /// <summary>
        /// Builds a fresh builder context for this dashboard; on failure the error is rewrapped in
        /// the tuple-typed result. On success the context becomes the current builder page, gets a
        /// TableurPage over this dashboard, and its spreadsheet zones and sheets are loaded before
        /// the window is created over it.
        /// </summary>
        internal async Task<RetourAvecErreur<(BuilderPageDC BuilderPageDC, BuilderPageWindow BuilderPageWindow)>> GetRetourPageAsync(bool isDonneesReportALire)
        {
            var builderPageDC = BuilderPageDC.cdr(m_ProjetPageDC.GetManagerProjetBuilder(), ObjetBinded, isDonneesReportALire);
            if (!builderPageDC.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetour<(BuilderPageDC BuilderPageDC, BuilderPageWindow BuilderPageWindow)>(builderPageDC);
            }

            var builderPageDC2 = builderPageDC.Retour;
            builderPageDC2.cdr(true);
            SetBuilderPageDC(builderPageDC2);

            var tableurPage = new TableurPage(ObjetBinded);
            // The spreadsheet is attached before the awaited load that reads zones and sheets from
            // it.
            builderPageDC2.ElementsTableur.AffecterTableur(tableurPage);
            await builderPageDC2.ElementsTableur.RecupererZonesEtFeuillesTableurTaskAsync(new NullCommentaireReader());

            var window = new BuilderPageWindow(builderPageDC2);

            // The tuple is turned into the RetourAvecErreur result by an implicit conversion,
            // which marks the operation as successful.
            return new ValueTuple<BuilderPageDC, BuilderPageWindow>(builderPageDC2, window);
        }

        /// <summary>
        /// Prepares the builder with a copy of the block's report, showing any refusal, and records
        /// an EditReportUndo only if the window is confirmed, so the block's own report stays
        /// untouched on cancel.
        /// </summary>
        private void ModifierReportBloc(BuilderPageDC builderPageDC, BuilderPageWindow windowAModifierLeReport, BlocVM blocVM)
        {
            if (blocVM == null) return;

            // A block without a report type falls back to Histogramme for the builder's starting
            // type.
            var retourAvecErreurSource = ChangerTypeReport(builderPageDC, blocVM.TypeReport.GetValueOrDefault(EnumTypeReportVM.Histogramme));
            if (!retourAvecErreurSource.IsOperationReussie)
            {
                Prompt.ShowInformation(retourAvecErreurSource.MessageErreur);
                return;
            }

            #region [Verifier si Modele modified]

            // For a block whose model is in error, the user may reset it: No aborts, Yes continues
            // with the builder as ChangerTypeReport left it, without loading the broken report.
            if (blocVM.IsEnErreurModele)
            {
                if (Prompt.ShowQuestion(Traduction.rs_RapportErreurChargementCarModeleSupprimedVVReinitialiser, Traduction.rs_RapportEnErreur) == EnumDialogResult.No)
                {
                    return;
                }
            }
            else
            {
                // Only multi-reports check their sub-reports here; sub-reports whose Modele is not
                // a Modele, including null, are skipped, and the first refused model ends the
                // edit.
                if (blocVM.ObjetBinded.Report is ReportExecutableBase { IsMultiReport: true } reportExecutableBase)
                {
                    foreach (var sousReport in reportExecutableBase.SousReportList)
                    {
                        if (sousReport.Modele is not Modele modele1) continue;

                        var retourAvecErreur = VerifierAccesModele(((Projet)m_ProjetPageDC.ObjetBinded).GestionUtilisateurs, m_ProjetPageDC.GetSourceProjet(), modele1);

                        if (!retourAvecErreur.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourAvecErreur);
                            return;
                        }
                    }
                }


                // Each report kind checks model access, then the builder gets a clone owned by
                // this dashboard with its conditions rebound; report types matched by neither case
                // keep what ChangerTypeReport set up.
                switch (blocVM.ObjetBinded.Report)
                {
                    case ReportKPI reportKPI:
                        foreach (var reportsDuKPI in reportKPI.GetReportsDuKPI())
                        {
                            if (reportsDuKPI.Modele is not Modele modele1) continue;

                            var retourAvecErreur = VerifierAccesModele(((Projet)m_ProjetPageDC.ObjetBinded).GestionUtilisateurs, m_ProjetPageDC.GetSourceProjet(), modele1);

                            if (!retourAvecErreur.IsOperationReussie)
                            {
                                Prompt.ShowRetourAvecErreur(retourAvecErreur);
                                return;
                            }
                        }

                        // The KPI clone is handed to the builder through a different call than the
                        // ReportCenter case uses.
                        var blocReportKPIClone = reportKPI.ClonerKPI(ObjetBinded);
                        blocReportKPIClone.GetReportEtSousReports().ForEach(SetConditionDashboard);
                        builderPageDC.cdr(blocReportKPIClone);
                        break;
                        
                    case ReportCenter reportCenter:
                        {
                            if (reportCenter.Modele is Modele modele)
                            {
                                var retourAvecErreur = VerifierAccesModele(((Projet)m_ProjetPageDC.ObjetBinded).GestionUtilisateurs, m_ProjetPageDC.GetSourceProjet(), modele);

                                if (!retourAvecErreur.IsOperationReussie)
                                {
                                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                                    return;
                                }
                            }

                            var clone = reportCenter.Cloner(ObjetBinded);
                            clone.GetReportEtSousReports().ForEach(SetConditionDashboard);
                            builderPageDC.AfficherReport(clone);
                            break;
                        }
                }
            }

            #endregion
            // ShowWindow returning true means the user confirmed; only then is the builder's
            // edited report read back, given identifiers and applied through undo.
            if (WindowManager.ShowWindow(windowAModifierLeReport, builderPageDC))
            {
                var undoRedoModifierReportVM = new EditReportUndo(blocVM, GetReportCenter(builderPageDC, false), m_SelecteurUniqueOnglets.SelectedItem);
                UndoRedoService.AjouterEtDo(undoRedoModifierReportVM);
            }
        }

        /// <summary>
        /// New blocks always start the builder as Histogramme; on confirmation the block gets the
        /// report and DashboardBlocAddUndoRedo places it over the selected cells with the report's
        /// checked conditions.
        /// </summary>
        private void InsererReportBloc(BuilderPageDC builderPageDC, BuilderPageWindow windowAModifierLeReport, BlocVM blocVM, List<IBlocVM> copiesBlocs)
        {
            var retourAvecErreurSource = ChangerTypeReport(builderPageDC, EnumTypeReportVM.Histogramme);
            if (!retourAvecErreurSource.IsOperationReussie)
            {
                Prompt.ShowInformation(retourAvecErreurSource.MessageErreur);
                return;
            }

            if (WindowManager.ShowWindow(windowAModifierLeReport, builderPageDC))
            {
                blocVM.SetReport(GetReportCenter(builderPageDC, false));

                var undoRedoInjecterBlocVM = new DashboardBlocAddUndoRedo(ObjetBinded, blocVM, copiesBlocs, m_SelecteurUniqueOnglets.SelectedItem, m_SelecteurMultipleBlocs, ((ReportCenter)blocVM.ObjetBinded.Report).GetConditionsChecked(), null, Traduction.rs_InsertionRapport);
                UndoRedoService.AjouterEtDo(undoRedoInjecterBlocVM);
            }
        }

        /// <summary>
        /// Takes the builder's edited report in priority order KPI, then multi-report, then the
        /// single report, and generates its identifiers against this dashboard before returning it.
        /// </summary>
        private ReportCenter GetReportCenter(BuilderPageDC builderPageDC, bool isForClone)
        {
            ReportCenter copieModifiableReportCenter;
            if (builderPageDC.ReportKPIDC is not null)
            {
                copieModifiableReportCenter = builderPageDC.ReportKPIDC.ObjetBinded;
            }
            else if (builderPageDC.MultiReport is not null)
            {
                copieModifiableReportCenter = (ReportCenter)builderPageDC.MultiReport.ObjetBinded;
            }
            else
            {
                copieModifiableReportCenter = (ReportCenter)builderPageDC.ReportVM.ObjetBinded;
            }

            m_ProjetPageDC.GenererIdentifiantsReport(ObjetBinded, copieModifiableReportCenter, false);
            return copieModifiableReportCenter;
        }

        /// <summary>
        /// Enabled when the selection can either be edited (one block with a report) or filled (a
        /// rectangle with no report), and a licence is logged.
        /// </summary>
        private bool InsererEditerRapportCanExecute() => (GetIsSelectionBlocUnitaireAvecReport() || GetIsSelectionBlocCelluleHomogeneSansReport()) && m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;

        private bool GetIsSelectionBlocUnitaireAvecReport()
        {
            return m_SelecteurMultipleBlocs.SelectedItems.Count == 1 && m_SelecteurMultipleBlocs.SelectedItems.First().HasReport;
        }

        /// <summary>
        /// Example: four empty blocks forming a 2x2 square pass; if one of them has a report this
        /// fails, and the command then applies only if that block is the sole selection.
        /// </summary>
        private bool GetIsSelectionBlocCelluleHomogeneSansReport()
        {
            return m_SelecteurMultipleBlocs.SelectedItems.Count > 0 && BlocCellExtensions.IsRectangleRempli(m_SelecteurMultipleBlocs.SelectedItems) && !m_SelecteurMultipleBlocs.SelectedItems.Any(bloc => bloc.HasReport);
        }
        #endregion

        #region [InsererEditerTexteCommand]
        /// <summary>
        /// Says edit when exactly one block with text is selected, add otherwise.
        /// </summary>
        public string LibelleCreerUnTexte => GetIsSelectionBlocUnitaireAvecTexte() ? Traduction.rs_EditerLeTexte : Traduction.rs_AjouterUnTexte;
        private static readonly string PropertyNameLibelleCreerUnTexte = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.LibelleCreerUnTexte);

        private bool GetIsSelectionBlocUnitaireAvecTexte()
        {
            return m_SelecteurMultipleBlocs.SelectedItems.Count == 1 && m_SelecteurMultipleBlocs.SelectedItems.First().HasTexte;
        }

        private bool GetIsSelectionBlocCelluleHomogeneSansTexte()
        {
            return m_SelecteurMultipleBlocs.SelectedItems.Count > 0 && BlocCellExtensions.IsRectangleRempli(m_SelecteurMultipleBlocs.SelectedItems) && !m_SelecteurMultipleBlocs.SelectedItems.Any(bloc => bloc.HasTexte);
        }

        private ICommand m_InsererEditerTexteCommand;
        public ICommand InsererEditerTexteCommand => m_InsererEditerTexteCommand ??= new DelegateCommand(InsererEditerTexte, InsererEditerTexteCanExecute);

        private bool InsererEditerTexteCanExecute()
        {
            return (GetIsSelectionBlocUnitaireAvecTexte() || GetIsSelectionBlocCelluleHomogeneSansTexte()) && m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;
        }

        /// <summary>
        /// The single-text test is checked first, so one text block is edited rather than replaced.
        /// </summary>
        private void InsererEditerTexte()
        {
            if (GetIsSelectionBlocUnitaireAvecTexte())
            {
                ModifierTexteSelect();
            }
            else if (GetIsSelectionBlocCelluleHomogeneSansTexte())
            {
                InsererTexte();
            }
        }

        /// <summary>
        /// Edits a clone of the text report; confirming swaps it in through EditReportUndo,
        /// cancelling simply drops the clone.
        /// </summary>
        private void ModifierTexteSelect()
        {
            var blocVM = (BlocVM)m_SelecteurMultipleBlocs.SelectedItems.First();

            var reportTexteCopie = Cloneur.Cloner((ReportTexte)blocVM.ObjetBinded.Report);
            var windowModifierReport = new ReportTitleWindow(reportTexteCopie, this);

            if (WindowManager.ShowWindow(windowModifierReport, windowModifierReport))
            {
                var undoRedoModifierReportVM = new EditReportUndo(blocVM, reportTexteCopie, m_SelecteurUniqueOnglets.SelectedItem);
                UndoRedoService.AjouterEtDo(undoRedoModifierReportVM);
            }
        }

        /// <summary>
        /// A new text report is created and given identifiers before the window opens; the target
        /// cells and the block to insert are only worked out after confirmation.
        /// </summary>
        private void InsererTexte()
        {
            var reportTexte = FabriqueReportAndCo.Fabriquer<ReportTexte>(m_ProjetPageDC.GetManagerProjetBuilder(), string.Empty, ConfigStore.zt(1897961847));
            m_ProjetPageDC.GenererIdentifiantsReport(ObjetBinded, reportTexte, true);
            var windowModifierReport = new ReportTitleWindow(reportTexte, this);

            if (WindowManager.ShowWindow(windowModifierReport, windowModifierReport))
            {
                var copiesBlocsCelluleSelected = GetIdenticalBlocs();
                var bounds = BlocCellExtensions.GetBounds(copiesBlocsCelluleSelected);
                var blocVMAInserer = new BlocVM(new Bloc(m_ProjetPageDC.GetManagerProjetBuilder()) { Report = reportTexte }, m_SelecteurMultipleBlocs, this, UndoRedoService)
                {
                    Ligne = bounds.GetLigne(),
                    Colonne = bounds.GetColonne(),
                    LigneSpan = bounds.GetLigneSpan(),
                    ColonneSpan = bounds.GetColonneSpan()
                };

                // Text reports carry no conditions or master-detail relations, hence the two
                // nulls.
                var undoRedoInjecterBlocVM = new DashboardBlocAddUndoRedo(ObjetBinded, blocVMAInserer, copiesBlocsCelluleSelected, m_SelecteurUniqueOnglets.SelectedItem, m_SelecteurMultipleBlocs, null, null, Traduction.rs_InsertionTexte);
                UndoRedoService.AjouterEtDo(undoRedoInjecterBlocVM);
            }
        }
        #endregion

        #region [EditerReportOuTexteSinonInsererReport]
        public ICommand EditerReportOuTexteSinonInsererReportCommand => m_EditerReportOuTexteSinonInsererReportCommand ??= new DelegateCommand(EditerReportOuTexteSinonInsererReportExecute, EditerReportOuTexteSinonInsererReportCanExecute);
        private ICommand m_EditerReportOuTexteSinonInsererReportCommand;

        /// <summary>
        /// A single text block is edited; every other selection goes to the report path, which
        /// itself chooses between editing and inserting.
        /// </summary>
        public void EditerReportOuTexteSinonInsererReportExecute()
        {
            if (GetIsSelectionBlocUnitaireAvecTexte())
            {
                ModifierTexteSelect();
            }
            else
            {
                InsererEditerRapportExecute();
            }
        }

        /// <summary>
        /// Insertion of text into empty cells is not part of this test, so an empty selection
        /// defaults to inserting a report.
        /// </summary>
        public bool EditerReportOuTexteSinonInsererReportCanExecute() => (GetIsSelectionBlocUnitaireAvecTexte() || GetIsSelectionBlocUnitaireAvecReport() || GetIsSelectionBlocCelluleHomogeneSansReport()) && m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;

        #endregion

        #region [IsConditionValider]

        private bool GetIsConditionValider()
        {
            return ObjetBinded.IsConditionValider;
        }

        private void SetIsConditionValider(bool isConditionValider)
        {
            ObjetBinded.IsConditionValider = isConditionValider;
            OnPropertyChanged(PropertyNameIsConditionValiderUndoRedo);
        }

        /// <summary>
        /// The change notification is raised by SetIsConditionValider when the recorded action
        /// runs, on do as well as undo.
        /// </summary>
        public bool IsConditionValiderUndoRedo
        {
            get => GetIsConditionValider();
            set
            {
                var actionToDo = new ChangerPropriete<ConstructionDashboardVM, bool>(this, (viewModel, isConditionValider) => viewModel.SetIsConditionValider(isConditionValider), GetIsConditionValider(), value, Traduction.rs_ModifierConditionValider);
                UndoRedoService.AjouterEtDo(actionToDo);
            }
        }

        private static readonly string PropertyNameIsConditionValiderUndoRedo = ReflexionHelper<ConstructionDashboardVM>.GetNomMembreAvecAjout(viewModel => viewModel.IsConditionValiderUndoRedo);

        #endregion

        #region [AjouterCondition]

        public ICommand AjouterConditionCommand => m_AjouterConditionCommand ??= new DelegateCommand(AjouterConditionExecute, AjouterConditionCanExecute);
        private ICommand m_AjouterConditionCommand;

        /// <summary>
        /// Builds a builder page with report data, switches it to the Liste type and, on
        /// confirmation, inserts the resulting condition as a tile.
        /// </summary>
        private async void AjouterConditionExecute()
        {
            var builderPageDcEtWindow = await GetRetourPageAsync(true);

            if (!builderPageDcEtWindow.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(builderPageDcEtWindow);
                return;
            }

            var (builderPageDC, windowModifierReport) = builderPageDcEtWindow.Retour;

            var retourAvecErreurTypeReport = ChangerTypeReport(builderPageDC, EnumTypeReportVM.Liste);
            if (!retourAvecErreurTypeReport.IsOperationReussie)
            {
                Prompt.ShowInformation(retourAvecErreurTypeReport.MessageErreur);
                return;
            }

            if (WindowManager.ShowWindow(windowModifierReport, builderPageDC))
            {
                // The new tile goes right after the selected tile; with no selection or the add
                // tile selected it goes first among the real tiles. Example: tiles [add, A, B]
                // with A at index 1 selected gives index 2, between A and B.
                int indexInsertionSelectedItem = -1;
                if (ListeTuilesConditionsVM.SelecteurUnique.SelectedItem is not null && !ListeTuilesConditionsVM.SelecteurUnique.SelectedItem.IsTuileAjout)
                {
                    indexInsertionSelectedItem = ListeTuilesConditionsVM.Tuiles.IndexOf(ListeTuilesConditionsVM.SelecteurUnique.SelectedItem);
                }

                if (indexInsertionSelectedItem == -1)
                {
                    indexInsertionSelectedItem = 1; // 1 : On saute le TuileAjout = 0;
                }
                else
                {
                    indexInsertionSelectedItem++;
                }

                var reportCenter = GetReportCenter(builderPageDC, true);

                // The action receives the selected page, the checked conditions of the new report,
                // the tile collection, the tile built over the report, its label and the computed
                // index.
                var undoRedoInjecterConditionReportAjouter = new ConditionTileAdd(m_SelecteurUniqueOnglets.SelectedItem, reportCenter.GetConditionsChecked(), m_ListeTuilesConditionsVM.Tuiles, reportCenter.ToTuileVM(tuile => new ConditionVM(reportCenter, m_ListeTuilesConditionsVM.Selecteur, this, tuile), m_ListeTuilesConditionsVM), string.Format(Traduction.rs_AjoutConditionX, reportCenter.Nom), indexInsertionSelectedItem);
                
                UndoRedoService.AjouterEtDo(undoRedoInjecterConditionReportAjouter);
            }
        }

        private bool AjouterConditionCanExecute() => m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;

        #endregion

        #region [ModifierConditionCommand]

        /// <summary>
        /// Opens the builder on a clone of the condition's report and records EditConditionUndoRedo
        /// only on confirmation, keeping old and new reports for undo.
        /// </summary>
        internal async void EditerConditionAsync(ConditionVM conditionVM)
        {
            var builderPageDcEtWindow = await GetRetourPageAsync(true);

            if (!builderPageDcEtWindow.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(builderPageDcEtWindow);
                return;
            }

            var (builderPageDC, windowModifierReport) = builderPageDcEtWindow.Retour; 
            
            #region [Verifier si Modele modified]

            // A condition whose model is in error can be reset: No aborts, Yes restarts the
            // builder on a new Liste report instead of loading the broken one.
            if (conditionVM.IsEnErreurModele)
            {
                if (Prompt.ShowQuestion(Traduction.rs_RapportErreurChargementCarModeleSupprimedVVReinitialiser, Traduction.rs_RapportEnErreur) == EnumDialogResult.No)
                {
                    return;
                }

                var retourAvecErreur = ChangerTypeReport(builderPageDC, EnumTypeReportVM.Liste);

                if (!retourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowInformation(retourAvecErreur.MessageErreur);
                    return;
                }
            }
            else
            {
                // Here access is checked with CanUtilisateurLoggedUtiliserModele alone, and a
                // condition without a Modele skips the check.
                if(conditionVM.ObjetBinded.Modele is Modele modele)
                {
                    if (((Projet)m_ProjetPageDC.ObjetBinded).GestionUtilisateurs.CanUtilisateurLoggedUtiliserModele(modele, m_ProjetPageDC.GetSourceProjet().UtilisateurLogged) != EnumAutorisation.Autorised)
                    {
                        Prompt.ShowInformation(string.Format(Traduction.rs_ModeleNonPubliedOuNonAccessible, modele.NomComplet));
                        return;
                    }
                }

                var clone = conditionVM.ObjetBinded.Cloner<ReportCenter>();
                clone.GetReportEtSousReports().ForEach(SetConditionDashboard);
                builderPageDC.AfficherReport(clone);
            }
            #endregion
            if (WindowManager.ShowWindow(windowModifierReport, builderPageDC))
            {
                var reportCenter = GetReportCenter(builderPageDC, true);

                var undoRedoInjecterConditionReportModifier = new EditConditionUndoRedo(conditionVM.cdx, conditionVM.ObjetBinded, reportCenter, ObjetBinded, reportCenter.GetConditionsChecked());
                
                UndoRedoService.AjouterEtDo(undoRedoInjecterConditionReportModifier);
            }
            
        }

        /// <summary>
        /// Requires a logged licence and a condition to act on.
        /// </summary>
        internal bool ConditionValide(ConditionVM conditionVM) => m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null && conditionVM is not null;

        #endregion

        #region [ListeTuileConditionCommand]

        /// <summary>
        /// Before asking, counts how many places refer to the condition by name. For each report or
        /// condition of the dashboard it adds 1 if a page WHERE filter refers to it, 1 if a page
        /// HAVING filter does, plus each associated report with that name. Example: a report using
        /// it in both filters with one associated report of that name adds 3.
        /// </summary>
        internal void SupprimerConditionTuile(TuileVM<ConditionVM, ReportCenter> conditionTuileVM)
        {
            var nbSubstiturionEstimeParReport = 0;
            foreach (var reportCenter in ObjetBinded.EnumererReportsEtConditions())
            {
                if (reportCenter.GetFiltreWherePage().Enumerer().OfType<Filtre>().Any(f => f.IsFiltreCondition(conditionTuileVM.Nom, f.FiltreType))) nbSubstiturionEstimeParReport++;
                if (reportCenter.GetFiltreHavingPage().Enumerer().OfType<Filtre>().Any(f => f.IsFiltreCondition(conditionTuileVM.Nom, f.FiltreType))) nbSubstiturionEstimeParReport++;
                nbSubstiturionEstimeParReport += reportCenter.GetReportsAssocies().Count(r => r.Nom == conditionTuileVM.Nom);
            }

            if (Prompt.ShowQuestion(string.Format(Traduction.rs_SupprimerConditionXVVContinuer, conditionTuileVM.Nom, nbSubstiturionEstimeParReport), string.Format(Traduction.rs_SuppressionConditionX, conditionTuileVM.Nom)) == EnumDialogResult.No)
            {
                return;
            }

            var undoRedoInjecterConditionReportSupprimer = new RemoveConditionAction(m_SelecteurUniqueOnglets.SelectedItem, m_ListeTuilesConditionsVM.Tuiles, conditionTuileVM, string.Format(Traduction.rs_SuppressionConditionX, conditionTuileVM.Nom));
            UndoRedoService.AjouterEtDo(undoRedoInjecterConditionReportSupprimer);
        }

        /// <summary>
        /// True whenever any tile is selected in the condition list.
        /// </summary>
        internal bool ConditionSelectionnee(TuileVM<ConditionVM, ReportCenter> conditionTuileVM) => m_ListeTuilesConditionsVM.SelecteurUnique.SelectedItem is not null;

        public ICommand AjouterItemGlossaireCommand => m_AjouterItemGlossaireCommand ??= new DelegateCommand(AjouterItemGlossaireExecute, AjouterItemGlossaireCanExecute);
        private ICommand m_AjouterItemGlossaireCommand;

        /// <summary>
        /// Builds the item and opens its editor first; cancelling leaves the glossary untouched.
        /// </summary>
        private void AjouterItemGlossaireExecute()
        {
            var itemGlossaire = new ItemGlossaire(ObjetBinded.Onglets);
            var itemGlossaireVM = itemGlossaire.ToTuileVM(tuile => new ItemGlossaireVM(itemGlossaire, m_ListeTuilesItemGlossaireVM.Selecteur, this, tuile), m_ListeTuilesItemGlossaireVM);

            if (!WindowManager.ShowWindow(new EditerItemGlossaireWindow(itemGlossaireVM.ItemVM), itemGlossaireVM.ItemVM)) return;

            int indexInsertionSelectedItem = -1;
            if (m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem is not null && !m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem.IsTuileAjout)
            {
                indexInsertionSelectedItem = m_ListeTuilesItemGlossaireVM.Tuiles.IndexOf(m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem);
            }

            // Unlike conditions, the default position is the end of the list. Example: tiles [add,
            // A, B] with nothing selected gives index 3, appended after B.
            if (indexInsertionSelectedItem == -1)
            {
                indexInsertionSelectedItem = m_ListeTuilesItemGlossaireVM.Tuiles.Count;
            }
            else
            {
                indexInsertionSelectedItem++;
            }

            var undoRedoInjecterItemGlossaireAjouter = new AddGlossaryItemUndo(m_ListeTuilesItemGlossaireVM.Tuiles, itemGlossaireVM, indexInsertionSelectedItem);

            UndoRedoService.AjouterEtDo(undoRedoInjecterItemGlossaireAjouter);
        }

        private bool AjouterItemGlossaireCanExecute() => m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null;

        /// <summary>
        /// Closes the tile popup, then needs a selected tile other than the add tile; otherwise it
        /// returns without opening the editor.
        /// </summary>
        internal void EditerItemGlossaire(ItemGlossaireVM itemGlossaireVM)
        {
            itemGlossaireVM.Tuile.IsPopupOpen = false;

            int indexInsertionSelectedItem = -1;
            if (m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem is not null && !m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem.IsTuileAjout)
            {
                indexInsertionSelectedItem = m_ListeTuilesItemGlossaireVM.Tuiles.IndexOf(m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem);
            }

            if (indexInsertionSelectedItem == -1) return;

            // The clone keeps the state from before the edit, since the window changes the bound
            // item in place and the undo action needs both states.
            var itemGlossaireClone = itemGlossaireVM.Tuile.ItemVM.ObjetBinded.Cloner();

            WindowManager.ShowWindow(new EditerItemGlossaireWindow(itemGlossaireVM), itemGlossaireVM); 
            var itemGlossaire = itemGlossaireVM.Tuile.ItemVM.ObjetBinded;
            
            var undoRedoInjecterItemGlossaireModifier = new GlossaryItemEditUndoRedo(itemGlossaireVM.Tuile, itemGlossaireClone, itemGlossaire, ObjetBinded);
            UndoRedoService.AjouterEtDo(undoRedoInjecterItemGlossaireModifier);

        }

        /// <summary>
        /// Requires a logged licence and an item to act on.
        /// </summary>
        internal bool ItemGlossaireValide(ItemGlossaireVM itemGlossaireVM) => m_ProjetPageDC.GetSourceProjet().LicenceLogged is not null && itemGlossaireVM is not null;
        
        /// <summary>
        /// Removes a glossary tile after confirmation; its popup is closed first so the dialog is
        /// not shown over it.
        /// </summary>
        internal void SupprimerConditionTuile(TuileVM<ItemGlossaireVM, ItemGlossaire> itemGlossaireTuileVM)
        {
            itemGlossaireTuileVM.IsPopupOpen = false;

            if (Prompt.ShowQuestion(string.Format(Traduction.rs_ConfirmationSuppressionDefinitionGlossaire, itemGlossaireTuileVM.Nom)) == EnumDialogResult.No)
            {
                return;
            }

            var undoRedoInjecterItemGlossaireSupprimer = new DeleteGlossaryItemUndo(m_ListeTuilesItemGlossaireVM.Tuiles, itemGlossaireTuileVM);
            UndoRedoService.AjouterEtDo(undoRedoInjecterItemGlossaireSupprimer);
        }

        internal bool ItemGlossaireSelectionne(TuileVM<ItemGlossaireVM, ItemGlossaire> itemGlossaireTuileVM) => m_ListeTuilesItemGlossaireVM.SelecteurUnique.SelectedItem is not null;

        #endregion

        #region [TypeReport]

        /// <summary>
        /// Points the builder at the project's source and refuses with a message when no source is
        /// selected or none of its folders has an authorized model; otherwise switches the report
        /// type and preselects the most recent model.
        /// </summary>
        internal RetourAvecErreur ChangerTypeReport(BuilderPageDC builderPageDC, EnumTypeReportVM typeReport)
        {
            var sourceVM = builderPageDC.ManagerConfigurationVM.GetSourceVM(m_ProjetPageDC.GetSourceProjet());
            builderPageDC.ReportVM.SelectionnerSource(sourceVM);

            var selectedSourceProjetBuilder = builderPageDC.ReportVM.SelectedSourceProjetBuilder;
            var isModeleAccessible = selectedSourceProjetBuilder is not null && selectedSourceProjetBuilder.Dossiers.SelectMany(dossier => dossier.ModelesAutorised).Any();
            if (!isModeleAccessible)
            {
                return new RetourAvecErreur(false, Traduction.rs_VousNAvezAccesAAucunModeleDeCeProjet);
            }

            // The type change is applied with the static UndoRedoManager.Do, not through this
            // dashboard's UndoRedoService.AjouterEtDo.
            UndoRedoManager.Do(builderPageDC.GetActionChangerReportType(builderPageDC.ReportVM, builderPageDC.ReportVM.SelectedTypeReportVM, typeReport, false));

            // The most recent model from preferences is looked up by folder name, then by model
            // name inside that folder; a name with no match leaves that choice null, and no recent
            // model clears both.
            var modeleRecent = ((PreferenceBuilder)((ManagerProjetClient)builderPageDC.ManagerReport).Preference).ModelesRecents.FirstOrDefault();
            if (modeleRecent is not null)
            {
                var sourceProjetBuilderVM = (SourceProjetBuilderVM)sourceVM;
                var dossierPubliedVM = sourceProjetBuilderVM?.Dossiers.FirstOrDefault(dossier => dossier.ObjetBinded.Nom == modeleRecent.NomDossier);
                builderPageDC.ReportVM.SelectedDossierPubliedUndoRedo = dossierPubliedVM;

                if (dossierPubliedVM is not null)
                {
                    var modelePubliedVM = dossierPubliedVM.ModelesAutorised.FirstOrDefault(modele => modele.ObjetBinded.Nom == modeleRecent.NomModele);
                    builderPageDC.ReportVM.SelectedModelePubliedUndoRedo = modelePubliedVM;
                }
            }
            else
            {
                builderPageDC.ReportVM.SelectedDossierPubliedUndoRedo = null;
                builderPageDC.ReportVM.SelectedModelePubliedUndoRedo = null;
            }

            // For any type but Histogramme a fresh ReportCenter of that type is built over the
            // selected source, given the preselected folder and model only when both exist, bound
            // to this dashboard's conditions and displayed.
            if (typeReport != EnumTypeReportVM.Histogramme)
            {
                var reportCenter = FabriqueReportAndCo.Fabriquer<ReportCenter>(m_ProjetPageDC.GetManagerProjetBuilder(), string.Empty, string.Empty);
                // Called for its effect on reportCenter; its return value is not used.
                SuperTypeReportValues.GetTypeReportVM(typeReport, reportCenter);
                reportCenter.AffecterSource(((IVueModeleBase<SourceBase>)builderPageDC.ReportVM.SelectedSourceBaseVM).ObjetBinded);

                if (builderPageDC.ReportVM.SelectedDossierPublied is not null && builderPageDC.ReportVM.SelectedModelePubliedVM is not null)
                {
                    reportCenter.DossierPublied = builderPageDC.ReportVM.SelectedDossierPublied.ObjetBinded;
                    reportCenter.Modele = builderPageDC.ReportVM.SelectedModelePubliedVM.ObjetBinded;
                }

                reportCenter.GetReportEtSousReports().ForEach(SetConditionDashboard);
                builderPageDC.AfficherReport(reportCenter);
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region [Onglets]
        #region [AjouterOnglet]

        public ICommand AjouterOngletCommand => m_AjouterOngletCommand ??= new DelegateCommand(AjouterOngletExecute);
        private ICommand m_AjouterOngletCommand;

        /// <summary>
        /// Creates a page with a name made unique among the dashboard's pages and inserts it right
        /// after the selected page, or passes -1 when no page is selected.
        /// </summary>
        private void AjouterOngletExecute()
        {
            var onglet = new Onglet(m_ProjetPageDC.GetManagerProjetBuilder(), ObjetBinded) { Nom = NomHelper.NouveauNom(ObjetBinded.Onglets, Traduction.rs_Page, true, true) };
            var ongletVM = new OngletVM(onglet, this, UndoRedoService, GetOngletSelecteur(), GetBlocSelecteur());

            var indexInsertion = -1;
            if (m_SelecteurUniqueOnglets.SelectedItem is not null)
            {
                indexInsertion = Onglets.IndexOf(m_SelecteurUniqueOnglets.SelectedItem) + 1;
            }

            var undoRedoAjouterOnglet = new AddOngletUndoRedo(Onglets, ongletVM, indexInsertion, Traduction.rs_AjouterUnePage, null);
            // The glossary sub-action runs in the same undo step; false is passed when pages are
            // added and true when a page is removed.
            undoRedoAjouterOnglet.AddSousAction(new UpdateGlossaryTabAction(m_ListeTuilesItemGlossaireVM.Tuiles, onglet, false));
            UndoRedoService.AjouterEtDo(undoRedoAjouterOnglet);
        }

        #endregion

        #region [DupliquerOnglet]

        public ICommand DupliquerOngletCommand => m_DupliquerOngletCommand ??= new DelegateCommand<OngletVM>(DupliquerOngletExecute, DupliquerOngletCanExecute);
        private ICommand m_DupliquerOngletCommand;

        /// <summary>
        /// Duplicates a page next to the original: the clone's reports get their master-detail
        /// links rebuilt among the cloned reports, new identifiers and a name with the copy suffix.
        /// </summary>
        private void DupliquerOngletExecute(OngletVM ongletVM)
        {
            var suffixeCopie = Traduction.rs_TiretCopie;
            var ongletClone = ongletVM.ObjetBinded.Cloner(); // Pour la création du nouveau onglet
            var indexSuffixeCopie = ongletClone.Nom.IndexOf(suffixeCopie, StringComparison.InvariantCulture);
            var nomOngletSansSuffixeCopie = ongletClone.Nom;

            // Remove keeps only the text before the first copy suffix, so duplicating a copy does
            // not stack suffixes on the name.
            if (indexSuffixeCopie >= 0)
            {
                nomOngletSansSuffixeCopie = ongletClone.Nom.Remove(indexSuffixeCopie);
            }

            // Conditions of each cloned report are collected so the add action can attach them to
            // the new page's reports.
            var copieReportsCenter = new List<(ReportCenter newReportCenter, IReadOnlyList<ReportCenter> listeEnumerable)>();
            var relationsMaitreDetail = MaitreDetailHelper.GetAllRelationsMaitreDetailsOnglet(ongletVM.ObjetBinded).ToList();
            var reportsExistantDansLOngletDup = ongletClone.Blocs.Select(blocClone => blocClone.Report).OfType<ReportCenter>().ToList();

            foreach (var reportRealAvecReportAsociateASupprimer in reportsExistantDansLOngletDup)
            {
                copieReportsCenter.AddRange(ObjetBinded.GetConditionsOfReport(reportRealAvecReportAsociateASupprimer));

                foreach (var reportCenter in reportRealAvecReportAsociateASupprimer.GetReportEtSousReports().OfType<ReportCenter>())
                {
                    // Links copied with the clone still point at the original page's reports, so
                    // they are cleared and rebuilt by name: for each relation whose master has
                    // this report's name, the cloned report named like the detail is added.
                    reportCenter.ViderReportsAssocies();
                    foreach (var relation in relationsMaitreDetail.Where(r => r.Item1.Nom == reportCenter.Nom))
                    {
                        // First throws if a detail named in a relation has no clone of that name
                        // in the duplicated page.
                        reportCenter.AjouterReportAssocie(reportsExistantDansLOngletDup.SelectMany(r => r.GetReportEtSousReports().OfType<ReportCenter>()).First(r => r.Nom == relation.Item2.Nom));
                    }
                }
            }

            // Every report carried by a cloned block gets new identifiers so it does not clash
            // with the original's.
            ongletClone.Blocs.Where(bloc => bloc.Report is not null).ForEach(GenererIdentifiantsBloc);

            ongletClone.Nom = NomHelper.NouveauNom(ObjetBinded.Onglets, nomOngletSansSuffixeCopie + suffixeCopie, false, true, 1);
            // The page itself gets a new identifier within this dashboard.
            GenerateurIdentifiant.GenererEtModifierId<Onglet>(ObjetBinded, ongletClone, true, string.Empty, true, null);

            var ongletVMNew = new OngletVM(ongletClone, this, UndoRedoService, GetOngletSelecteur(), GetBlocSelecteur());

            // Inserted at the position right after the page that was duplicated.
            var undoRedoAjouterOnglet = new AddOngletUndoRedo(Onglets, ongletVMNew, Onglets.IndexOf(ongletVM) + 1, string.Format(Traduction.rs_DuplicationPageX, ongletVM.Nom), copieReportsCenter);
            undoRedoAjouterOnglet.AddSousAction(new UpdateGlossaryTabAction(m_ListeTuilesItemGlossaireVM.Tuiles, ongletClone, false));

            UndoRedoService.AjouterEtDo(undoRedoAjouterOnglet);
        }

        private bool DupliquerOngletCanExecute(OngletVM ongletVM) => ongletVM is not null;
        #endregion

        #region [SupprimerOnglet]

        public ICommand SupprimerOngletCommand => m_SupprimerOngletCommand ??= new DelegateCommand(SupprimerOngletExecute, SupprimerOngletCanExecute);
        private ICommand m_SupprimerOngletCommand;

        /// <summary>
        /// Relies on SupprimerOngletCanExecute for a selected page; asks for confirmation, then
        /// removes the page and updates glossary tabs in one undo step.
        /// </summary>
        private void SupprimerOngletExecute()
        {
            var nomOnglet = m_SelecteurUniqueOnglets.SelectedItem.Nom;
            if (Prompt.ShowQuestion(string.Format(Traduction.rs_PageXSurPointEtreSupprimedVVContinuer, nomOnglet), string.Format(Traduction.rs_SuppressionPageX, nomOnglet)) == EnumDialogResult.No)
            {
                return;
            }

            var ongletSelected = m_SelecteurUniqueOnglets.SelectedItem;
            var undoRedoSupprimerOnglet = new PageRemovalUndo(Onglets, ongletSelected, m_SelecteurUniqueOnglets, ObjetBinded);
            undoRedoSupprimerOnglet.AddSousAction(new UpdateGlossaryTabAction(m_ListeTuilesItemGlossaireVM.Tuiles, ongletSelected.ObjetBinded, true));

            UndoRedoService.AjouterEtDo(undoRedoSupprimerOnglet);
        }

        /// <summary>
        /// At least two pages are required so the dashboard never ends up with none, and a locked
        /// dashboard cannot lose pages.
        /// </summary>
        private bool SupprimerOngletCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null && Onglets.Count > 1 && !m_DashboardVM.IsVerrouilled; 

        #endregion

        #region [CouperOnglet]

        public ICommand CouperOngletCommand => m_CouperOngletCommand ??= new DelegateCommand(CouperOngletExecute, CouperOngletCanExecute);
        private ICommand m_CouperOngletCommand;

        /// <summary>
        /// Cut and copy use two slots on ProjetPageDC; each command clears the other slot, so at
        /// most one page waits to be pasted.
        /// </summary>
        private void CouperOngletExecute()
        {
            SetOngletCopieVMNull();
            m_ProjetPageDC.SetSecondOngletVM(m_SelecteurUniqueOnglets.SelectedItem);
        }

        private bool CouperOngletCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null;

        private void SetOngletCoupeVMNull()
        {
            m_ProjetPageDC.SetSecondOngletVM(null);
        }

        #endregion

        #region [CopierOnglet]

        public ICommand CopierOngletCommand => m_CopierOngletCommand ??= new DelegateCommand(CopierOngletExecute, CopierOngletCanExecute);
        private ICommand m_CopierOngletCommand;

        private void CopierOngletExecute()
        {
            SetOngletCoupeVMNull();
            m_ProjetPageDC.SetOngletVM(m_SelecteurUniqueOnglets.SelectedItem);
        }

        private bool CopierOngletCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null;

        private void SetOngletCopieVMNull()
        {
            m_ProjetPageDC.SetOngletVM(null);
        }

        #endregion

        #region [CollerOnglet]

        public ICommand CollerOngletCommand => m_CollerOngletCommand ??= new DelegateCommand(CollerOngletExecute, CollerOngletCanExecute);
        private ICommand m_CollerOngletCommand;

        /// <summary>
        /// A copied page is cloned and appended at the end; the copy slot is kept, so the same page
        /// can be pasted again.
        /// </summary>
        private void CollerOngletExecute()
        {
            if (IsOngletCopieNotNull())
            {
                var (ongletVM, copieReportsCenter) = CloneOnglet(m_ProjetPageDC.GetOngletVM());
                var undoRedoAjouterOnglet = new AddOngletUndoRedo(Onglets, ongletVM, Onglets.Count, string.Format(Traduction.rs_CopiePageX, m_ProjetPageDC.GetOngletVM().Nom), copieReportsCenter);
                undoRedoAjouterOnglet.AddSousAction(new UpdateGlossaryTabAction(m_ListeTuilesItemGlossaireVM.Tuiles, ongletVM.ObjetBinded, false));

                UndoRedoService.AjouterEtDo(undoRedoAjouterOnglet);
                return;
            }

            // A cut page is cloned here and removed from its own dashboard, possibly another one,
            // in the same undo step; the cut slot is then cleared so it pastes once.
            if (IsOngletCoupeNotNull())
            {
                var (ongletVM, copieReportsCenter) = CloneOnglet(m_ProjetPageDC.GetSecondOngletVM());
                var undoRedoAjouterOnglet = new AddOngletUndoRedo(Onglets, ongletVM, Onglets.Count, string.Format(Traduction.rs_CoupePageX, m_ProjetPageDC.GetSecondOngletVM().Nom), copieReportsCenter);

                var ongletCoupe = m_ProjetPageDC.GetSecondOngletVM();
                var undoRedoSupprimerOnglet = new PageRemovalUndo(ongletCoupe.ConstructionDashboardVM.Onglets, ongletCoupe, ongletCoupe.ConstructionDashboardVM.GetOngletSelecteur(), ongletCoupe.ConstructionDashboardVM.ObjetBinded);
                
                undoRedoAjouterOnglet.AddSousAction(undoRedoSupprimerOnglet);
                undoRedoAjouterOnglet.AddSousAction(new UpdateGlossaryTabAction(m_ListeTuilesItemGlossaireVM.Tuiles, ongletVM.ObjetBinded, false));

                UndoRedoService.AjouterEtDo(undoRedoAjouterOnglet);
                SetOngletCoupeVMNull();
            }
        }

        private bool CollerOngletCanExecute() => (IsOngletCopieNotNull() || IsOngletCoupeNotNull()) && m_SelecteurUniqueOnglets.SelectedItem is not null;

        #endregion
        
        /// <summary>
        /// Same clone, relink and re-identify steps as duplication, but the copy suffix is added
        /// only when this dashboard already has a page of that name. Example: pasting page P into a
        /// dashboard without P keeps P; into one that has P, the name becomes P with the suffix,
        /// then is made unique.
        /// </summary>
        private (OngletVM OngletVM, List<(ReportCenter newReportCenter, IReadOnlyList<ReportCenter> listeEnumerable)> copieReportsCenter) CloneOnglet(OngletVM ongletVM)
        {
            var ongletClone = ongletVM.ObjetBinded.Cloner(); // Pour la création du nouveau onglet
            var reportsExistantDansLOngletDup = ongletClone.Blocs.Select(blocClone => blocClone.Report).OfType<ReportCenter>().ToList();
            var copieReportsCenter = new List<(ReportCenter newReportCenter, IReadOnlyList<ReportCenter> listeEnumerable)>();
            var relationsMaitreDetail = MaitreDetailHelper.GetAllRelationsMaitreDetailsOnglet(ongletVM.ObjetBinded).ToList();
            foreach (var reportRealAvecReportAsociateASupprimer in reportsExistantDansLOngletDup)
            {
                copieReportsCenter.AddRange(ObjetBinded.GetConditionsOfReport(reportRealAvecReportAsociateASupprimer));

                foreach (var reportCenter in reportRealAvecReportAsociateASupprimer.GetReportEtSousReports().OfType<ReportCenter>())
                {
                    reportCenter.ViderReportsAssocies();
                    foreach (var relation in relationsMaitreDetail.Where(r => r.Item1.Nom == reportCenter.Nom))
                    {
                        reportCenter.AjouterReportAssocie(reportsExistantDansLOngletDup.SelectMany(r => r.GetReportEtSousReports().OfType<ReportCenter>()).First(r => r.Nom == relation.Item2.Nom));
                    }
                }
            }

            var nomOnglet = ongletVM.Nom;
            var existeMemeNomOngletDans = Onglets.Any(o => o.Nom == ongletVM.Nom);
            if (existeMemeNomOngletDans)
            {
                var suffixeCopie = Traduction.rs_TiretCopie;
                var indexSuffixeCopie = ongletVM.Nom.IndexOf(suffixeCopie, StringComparison.InvariantCulture);

                if (indexSuffixeCopie >= 0)
                {
                    nomOnglet = ongletVM.Nom.Remove(indexSuffixeCopie);
                }

                nomOnglet += suffixeCopie;
            }

            ongletClone.Blocs.Where(bloc => bloc.Report is not null).ForEach(GenererIdentifiantsBloc);

            ongletClone.Nom = NomHelper.NouveauNom(ObjetBinded.Onglets, nomOnglet, false, true, 1);
            GenerateurIdentifiant.GenererEtModifierId<Onglet>(ObjetBinded, ongletClone, true, string.Empty, true, null);

            var ongletVMNew = new OngletVM(ongletClone, this, UndoRedoService, GetOngletSelecteur(), GetBlocSelecteur());
            return (ongletVMNew, copieReportsCenter);
        }

        #endregion
        #region [Bloc]

        #region [CouperBloc]

        public ICommand CouperBlocCommand => m_CouperBlocCommand ??= new DelegateCommand(CouperBlocExecute, CouperBlocCanExecute);
        private ICommand m_CouperBlocCommand;

        /// <summary>
        /// Clears the copy slot, stores the first selected block as cut and flags it so it can show
        /// as being cut; a non-BlocVM selection leaves the slot null.
        /// </summary>
        private void CouperBlocExecute()
        {
            SetBlocCopieVMNull();
            m_ProjetPageDC.SetSecondBlocVM(m_SelecteurMultipleBlocs.SelectedItems.First() as BlocVM);
            if (m_ProjetPageDC.GetSecondBlocVM() is not null)
            {
                m_ProjetPageDC.GetSecondBlocVM().IsCouperEnCours = true;
            }
        }

        /// <summary>
        /// Exactly one block, which must not be a ghost block.
        /// </summary>
        private bool CouperBlocCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count == 1 && !m_SelecteurMultipleBlocs.SelectedItems.First().IsFantome;

        /// <summary>
        /// The cut flag is reset before the reference is dropped, so no block stays flagged as cut.
        /// </summary>
        private void SetBlocCoupeVMNull()
        {
            if (m_ProjetPageDC.GetSecondBlocVM() is not null)
            {
                m_ProjetPageDC.GetSecondBlocVM().IsCouperEnCours = false;
            }
            m_ProjetPageDC.SetSecondBlocVM(null);
        }

        private bool IsBlocCoupeNotNull() => m_ProjetPageDC.GetSecondBlocVM() is not null;

        #endregion

        #region [CopierBloc]

        public ICommand CopierBlocCommand => m_CopierBlocCommand ??= new DelegateCommand(CopierBlocExecute, CopierBlocCanExecute);
        private ICommand m_CopierBlocCommand;

        private void CopierBlocExecute()
        {
            SetBlocCoupeVMNull();
            m_ProjetPageDC.SetBlocVM(m_SelecteurMultipleBlocs.SelectedItems.First() as BlocVM);
        }

        private bool CopierBlocCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count == 1 && !m_SelecteurMultipleBlocs.SelectedItems.First().IsFantome;

        private void SetBlocCopieVMNull()
        {
            m_ProjetPageDC.SetBlocVM(null);
        }

        private bool IsBlocCopieNotNull() => m_ProjetPageDC.GetBlocVM() is not null;

        #endregion

        #region [CollerBloc]

        public ICommand CollerBlocCommand => m_CollerBlocCommand ??= new DelegateCommand(CollerBlocExecute, CollerBlocCanExecute);
        private ICommand m_CollerBlocCommand;

        /// <summary>
        /// Target cells are the whole selection if it fills a rectangle, else only the first
        /// selected block; overwriting any report needs confirmation first.
        /// </summary>
        private void CollerBlocExecute()
        {
            var copiesBlocsCelluleSelected = GetIdenticalBlocs();
            var nbReportsEcrases = copiesBlocsCelluleSelected.Count(bloc => bloc.HasReport);
            if (nbReportsEcrases > 0)
            {
                if (Prompt.ShowMessage(string.Format(Traduction.rs_VVAppretezAEcraserXVVContinuer, nbReportsEcrases > 1 ? Traduction.rs_PlusieursRapports : Traduction.rs_UnRapport), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo) == EnumDialogResult.No)
                {
                    return;
                }
            }

            // A copied block is cloned into the targets, and the copy slot is kept for further
            // pastes.
            if (IsBlocCopieNotNull())
            {
                UndoRedoService.AjouterEtDo(GetInjecterCollageBloc(copiesBlocsCelluleSelected, m_ProjetPageDC.GetBlocVM()));
                return;
            }

            if (IsBlocCoupeNotNull())
            {
                // If the cut block is on a page of this dashboard, it is moved; otherwise it is
                // cloned here and deleted from the dashboard that holds it, both in one undo step.
                var ongletContenantBlocCoupe = Onglets.FirstOrDefault(ContainsBlocVMSelectionne);
                if (ongletContenantBlocCoupe is not null)
                {
                    var undoRedoDeplacerBloc = new BlocMoveUndoRedo(m_ProjetPageDC.GetSecondBlocVM(), ongletContenantBlocCoupe, copiesBlocsCelluleSelected, m_SelecteurUniqueOnglets.SelectedItem, m_SelecteurMultipleBlocs, Traduction.rs_Coller);
                    UndoRedoService.AjouterEtDo(undoRedoDeplacerBloc);
                }
                else
                {
                    var undoRedoInjecterBlocVM = GetInjecterCollageBloc(copiesBlocsCelluleSelected, m_ProjetPageDC.GetSecondBlocVM());
                    // First throws InvalidOperationException if no dashboard in the project tree
                    // has a construction view model whose pages hold the cut block.
                    var constructionDashboardSource = m_ProjetPageDC.Dashboards.EnumererArbreVM().OfType<DashboardVM>().First(ContainsBlocVMCoupeSelectionne).GetConstructionDashboard();
                    var undoRedoSupprimerBloc = new DeleteBlocUndo(m_ProjetPageDC.GetSecondBlocVM(), constructionDashboardSource.Onglets.First(ContainsBlocVMSelectionne), constructionDashboardSource.GetBlocSelecteur(), true);
                    undoRedoInjecterBlocVM.AddSousAction(undoRedoSupprimerBloc);
                    UndoRedoService.AjouterEtDo(undoRedoInjecterBlocVM);
                }
                SetBlocCoupeVMNull();
            }
        }

        /// <summary>
        /// Clones the source block at the target bounds. A report clone is owned by this dashboard
        /// and keeps its conditions; pasted onto another page it loses its master-detail links,
        /// while on the source's own page each master found for the source is paired with the
        /// clone's report named like the pair's second element. Identifiers are regenerated last.
        /// </summary>
        private DashboardBlocAddUndoRedo GetInjecterCollageBloc(List<IBlocVM> copiesBlocsCelluleSelected, BlocVM blocVMSource)
        {
            var bounds = BlocCellExtensions.GetBounds(copiesBlocsCelluleSelected);
            var blocVMColle = new BlocVM(blocVMSource.ObjetBinded.Cloner(), m_SelecteurMultipleBlocs, this, UndoRedoService)
            {
                Ligne = bounds.GetLigne(),
                Colonne = bounds.GetColonne(),
                LigneSpan = bounds.GetLigneSpan(),
                ColonneSpan = bounds.GetColonneSpan()
            };

            var ongletSelected = m_SelecteurUniqueOnglets.SelectedItem;
            List<(ReportCenter, IReadOnlyList<ReportCenter>)> conditionsDuReport = null;
            List<(ReportCenter, ReportCenter)> relationsMaitreDetail = null;

            if (blocVMColle.HasReport && blocVMColle.ObjetBinded.Report is ReportCenter reportCenterColle)
            {
                reportCenterColle.OwnerChargementFini(ObjetBinded);
                conditionsDuReport = ObjetBinded.GetConditionsOfReport(reportCenterColle).ToList();

                if (!ongletSelected.Blocs.Contains(blocVMSource))
                {
                    foreach (var reportCenter in reportCenterColle.GetReportEtSousReports().OfType<ReportCenter>())
                    {
                        reportCenter.ViderReportsAssocies();
                    }
                }
                else
                {
                    var reportCenterSource = (ReportCenter)blocVMSource.ObjetBinded.Report;
                    relationsMaitreDetail = new List<(ReportCenter, ReportCenter)>();
                    foreach (var paireMaitreDetail in MaitreDetailHelper.GetMaitresDuReport(ongletSelected.ObjetBinded, reportCenterSource))
                    {
                        relationsMaitreDetail.Add((paireMaitreDetail.Item1, reportCenterColle.GetReportEtSousReports().OfType<ReportCenter>().First(r => r.Nom == paireMaitreDetail.Item2.Nom)));
                    }
                }
            }

            m_ProjetPageDC.GenererIdentifiantsReport(ObjetBinded, blocVMColle.ObjetBinded.Report, true);
            return new DashboardBlocAddUndoRedo(ObjetBinded, blocVMColle, copiesBlocsCelluleSelected, ongletSelected, m_SelecteurMultipleBlocs, conditionsDuReport, relationsMaitreDetail, Traduction.rs_Coller);
        }

        /// <summary>
        /// Needs something in the copy or cut slot, a selected page and at least one selected block
        /// as target.
        /// </summary>
        private bool CollerBlocCanExecute() => (IsBlocCopieNotNull() || IsBlocCoupeNotNull()) && m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count > 0;

        #endregion

        #region [SupprimerBloc]

        public ICommand SupprimerBlocCommand => m_SupprimerBlocCommand ??= new DelegateCommand(SupprimerBlocExecute, SupprimerBlocCanExecute);
        private ICommand m_SupprimerBlocCommand;

        private void SupprimerBlocExecute()
        {
            // ToList snapshots the blocks before any deletion changes the selection.
            var blocsASupprimer = m_SelecteurMultipleBlocs.SelectedItems.OfType<BlocVM>().ToList();
            var nbReports = blocsASupprimer.Count(bloc => bloc.HasReport);
            var libelleAction = Traduction.rs_SuppressionCellules;

            // The prompt depends on the report count: none deletes without asking, one names the
            // report when it has a title, and several use a plural message.
            if (nbReports == 1)
            {
                var blocAvecReport = blocsASupprimer.First(bloc => bloc.HasReport);
                if (!string.IsNullOrEmpty(blocAvecReport.TitreReport))
                {
                    if (Prompt.ShowQuestion(string.Format(Traduction.rs_SupprimerRapportXVVC, blocAvecReport.TitreReport), string.Format(Traduction.rs_SuppressionRapportX, blocAvecReport.TitreReport)) == EnumDialogResult.No)
                    {
                        return;
                    }
                    libelleAction = string.Format(Traduction.rs_SuppressionRapportX, blocAvecReport.TitreReport);
                }
                else
                {
                    if (Prompt.ShowQuestion(Traduction.rs_SupprimerUnRapportVVC, Traduction.rs_SuppressionUnRapport) == EnumDialogResult.No)
                    {
                        return;
                    }
                    libelleAction = Traduction.rs_SuppressionUnRapport;
                }
            }
            else if (nbReports > 1)
            {
                if (Prompt.ShowQuestion(Traduction.rs_SupprimerPlusieursRapportsVVC, Traduction.rs_SuppressionRapports) == EnumDialogResult.No)
                {
                    return;
                }
                libelleAction = Traduction.rs_SuppressionRapports;
            }

            // One DeleteBlocUndo per block inside a composite, so a single undo restores them all.
            var undoRedoSupprimerBlocs = new UndoRedoComposite(blocsASupprimer.Select(GetInjecterSuppressionBloc), libelleAction, null);
            UndoRedoService.AjouterEtDo(undoRedoSupprimerBlocs);
        }

        /// <summary>
        /// At least one selected block must not be a ghost block.
        /// </summary>
        private bool SupprimerBlocCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count(bloc => !bloc.IsFantome) > 0;

        #endregion

        #region [AjouterLigne]
        public ICommand AjouterLigneCommand => m_AjouterLigneCommand ??= new DelegateCommand(AjouterLigneExecute, AjouterLigneCanExecute);
        private ICommand m_AjouterLigneCommand;

        private void AjouterLigneExecute()
        {
            int indexInsertion;
            if (m_SelecteurMultipleBlocs.SelectedItems.Count == 0)
                // Le PostIndex de la Plage de Bloc Est identique à l'index de Ligne/Colonne Max
                indexInsertion = m_SelecteurUniqueOnglets.SelectedItem.Lignes;
            else
            {
                // Inserts right after the selection's last row. Example: a selection starting at
                // row 2 that spans 2 rows inserts at index 4.
                var bounds = BlocCellExtensions.GetBounds(m_SelecteurMultipleBlocs.SelectedItems);
                indexInsertion = bounds.GetLigne() + bounds.GetLigneSpan();
            }

            var undoRedoInjecterAjoutLigne = new AddRowAction(m_SelecteurUniqueOnglets.SelectedItem, indexInsertion, m_SelecteurMultipleBlocs);

            UndoRedoService.AjouterEtDo(undoRedoInjecterAjoutLigne);

        }

        private bool AjouterLigneCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null;

        #endregion
        #region [FusionnerCellules]

        public ICommand FusionnerCellulesCommand => m_FusionnerCellulesCommand ??= new DelegateCommand(FusionnerCellules, FusionnerCellulesCanExecute);
        private ICommand m_FusionnerCellulesCommand;

        /// <summary>
        /// Merges or unmerges depending on the cached state; Impossible does nothing and any other
        /// value throws.
        /// </summary>
        private void FusionnerCellules()
        {
            switch (GetEtatFusion())
            {
                case EnumEtatFusion.FusionPossible:
                    // The warning that only the top-left report is kept appears only when more
                    // than one non-ghost block would be merged; Cancel aborts.
                    if (m_SelecteurMultipleBlocs.SelectedItems.Count(bloc => !bloc.IsFantome) > 1 && Prompt.ShowMessage(Traduction.rs_LaFusionDesCellulesPermetConserverReportSupGauche, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OkCancel) == EnumDialogResult.Annuler)
                    {
                        return;
                    }

                    var injecterFusion = new MergeCellsUndo(m_SelecteurUniqueOnglets.SelectedItem.Blocs, m_SelecteurMultipleBlocs, m_ProjetPageDC.GetManagerProjetBuilder(), this, UndoRedoService);
                    UndoRedoService.AjouterEtDo(injecterFusion);
                    break;
                case EnumEtatFusion.DefusionPossible:
                    // Only blocks with a report spanning at least two columns are handed to the
                    // unmerge.
                    var injecterDefusion = new BlocDefusionUndoRedo(m_SelecteurUniqueOnglets.SelectedItem.Blocs, m_SelecteurMultipleBlocs.SelectedItems.OfType<BlocVM>().Where(b => b.HasReport && b.ColonneSpan >= 2), m_SelecteurMultipleBlocs);
                    UndoRedoService.AjouterEtDo(injecterDefusion);
                    break;
                case EnumEtatFusion.Impossible: return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool FusionnerCellulesCanExecute() => m_SelecteurUniqueOnglets.SelectedItem is not null && m_SelecteurMultipleBlocs.SelectedItems.Count > 0 && GetEtatFusion() != EnumEtatFusion.Impossible;
        #endregion
        #region [SupprimerLigne]

        public ICommand SupprimerLigneCommand => m_SupprimerLigneCommand ??= new DelegateCommand(SupprimerLigneExecute, SupprimerLigneCanExecute);
        private ICommand m_SupprimerLigneCommand;

        private void SupprimerLigneExecute()
        {
            // Deletes the rows covered by the selection's bounds, from its first row across its
            // row span; the can-execute rule guarantees at least one row remains.
            var bounds = BlocCellExtensions.GetBounds(m_SelecteurMultipleBlocs.SelectedItems);

            var injecterSuppressionLigne = new DeleteRowsUndoAction(m_SelecteurUniqueOnglets.SelectedItem, bounds.GetLigne(), bounds.GetLigneSpan(), m_SelecteurMultipleBlocs);

            UndoRedoService.AjouterEtDo(injecterSuppressionLigne);
        }

        private bool SupprimerLigneCanExecute() => m_SupprimerLignePossible;

        #endregion
        #endregion

        #region [IDraggable]

        /// <summary>
        /// Nothing to finish after a drag; pages and conditions are the only items that may be
        /// dragged from here.
        /// </summary>
        public void FinaliserDrag() { }
        public bool IsAllowDrag(object objet)
        {
            if (objet is OngletVM) return true;
            if (objet is ConditionVM) return true;

            return false;
        }

        #endregion

        #region [IDroppable]

        public ISelecteur<OngletVM> Selecteur => GetOngletSelecteur();

        /// <summary>
        /// Dispatches on the dropped item's type; anything that is neither a page nor a condition
        /// is refused.
        /// </summary>
        public DragDropEffects IsAllowDrop(object objet)
        {
            if (objet is OngletVM onglet) return IsAllowDrop(onglet);
            if (objet is ConditionVM conditionVM) return IsAllowDrop(conditionVM);

            return DragDropEffects.None;
        }
        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            if (objet is OngletVM onglet) Dropper(onglet, index, draggable);
            if (objet is ConditionVM conditionVM) Dropper(conditionVM, index, draggable);
        }
        /// <summary>
        /// This container never receives groups.
        /// </summary>
        public bool IsReceveurGroupe(object objet) => false;

        #endregion

        #region [IDroppable<OngletVM>]

        /// <summary>
        /// Pages may always be moved within this dashboard.
        /// </summary>
        public DragDropEffects IsAllowDrop(OngletVM objetADropper) => DragDropEffects.Move;
        public void Dropper(OngletVM objet, int index, IConteneurDraggable draggable)
        {
            // Negative indexes are ignored; otherwise the target is index minus one, clamped at
            // zero. Example: a drop at 3 moves the page to 2, and a drop at 0 stays at 0.
            if (index >= 0)
            {
                var undoRedoInjecterDrop = new OngletMoveUndoRedo(Onglets, objet, Math.Max(index - 1, 0));
                UndoRedoService.AjouterEtDo(undoRedoInjecterDrop);
            }
        }

        #endregion

        #region [Privee]

        /// <summary>
        /// Item factories passed to the tile lists so each tile wraps its model in a view model
        /// bound to this dashboard.
        /// </summary>
        private ConditionVM GetRetourConditionVM(ReportCenter reportCenter, ISelecteur iSelecteur, TuileVM<ConditionVM, ReportCenter> tile) => new(reportCenter, iSelecteur, this, tile);

        private ItemGlossaireVM GetRecupererRetourItemGlossaireVM(ItemGlossaire itemGlossaire, ISelecteur iSelecteur, TuileVM<ItemGlossaireVM, ItemGlossaire> tile) => new(itemGlossaire, iSelecteur, this, tile);

        /// <summary>
        /// Returns a new list holding the whole selection if it fills a rectangle, else only the
        /// first selected block; First throws on an empty selection, which the can-execute checks
        /// of the commands that reach here rule out.
        /// </summary>
        private List<IBlocVM> GetIdenticalBlocs()
        {
            var copiesBlocsCelluleSelected = new List<IBlocVM>();
            if (BlocCellExtensions.IsRectangleRempli(m_SelecteurMultipleBlocs.SelectedItems))
            {
                copiesBlocsCelluleSelected.AddRange(m_SelecteurMultipleBlocs.SelectedItems);
            }
            else
            {
                copiesBlocsCelluleSelected.Add(m_SelecteurMultipleBlocs.SelectedItems.First());
            }

            return copiesBlocsCelluleSelected;
        }

        /// <summary>
        /// Checks the licence first, only when one is logged, with a message naming the extension
        /// if the model has one; then checks the logged user's right to use the model.
        /// </summary>
        internal static RetourAvecErreur VerifierAccesModele(GestionUtilisateurs gestionUtilisateurs, SourceProjetClient sourceProjetClient, Modele modele)
        {
            if (sourceProjetClient.LicenceLogged is not null && !sourceProjetClient.LicenceLogged.IsAutoriserAfficherElement(modele))
            {
                string messageErreur;
                if (string.IsNullOrEmpty(modele.InfoExtension.NomExtension))
                {
                    messageErreur = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleX, modele.NomComplet);
                }
                else
                {
                    messageErreur = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY, modele.NomComplet, modele.InfoExtension.NomExtension);
                }

                return new RetourAvecErreur(false, messageErreur);
            }

            if (gestionUtilisateurs.CanUtilisateurLoggedUtiliserModele(modele, sourceProjetClient.UtilisateurLogged) != EnumAutorisation.Autorised)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ModeleNonPubliedOuNonAccessible, modele.NomComplet));
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Casts each report to ReportCenter, so it throws InvalidCastException on any other report
        /// type, and binds it to this dashboard's conditions.
        /// </summary>
        private void SetConditionDashboard(ReportExecutableBase reportExecutableBase)
        {
            ((ReportCenter)reportExecutableBase).SetConditionsDuReport(ObjetBinded);
        }

        /// <summary>
        /// True is passed here, while GetReportCenter passes false for the same call.
        /// </summary>
        private void GenererIdentifiantsBloc(Bloc bloc)
        {
            m_ProjetPageDC.GenererIdentifiantsReport(ObjetBinded, bloc.Report, true);
        }

        private bool IsOngletCoupeNotNull()
        {
            return m_ProjetPageDC.GetSecondOngletVM() is not null;
        }

        /// <summary>
        /// Tests whether the page holds the block in the cut slot, not the current selection.
        /// </summary>
        private bool ContainsBlocVMSelectionne(OngletVM ongletVM)
        {
            return ongletVM.Blocs.Contains(m_ProjetPageDC.GetSecondBlocVM());
        }

        private bool IsOngletCopieNotNull()
        {
            return m_ProjetPageDC.GetOngletVM() is not null;
        }

        /// <summary>
        /// Dashboards without a construction view model are skipped before their pages are
        /// searched.
        /// </summary>
        private bool ContainsBlocVMCoupeSelectionne(DashboardVM dashboardVM)
        {
            return dashboardVM.GetConstructionDashboard() is not null && dashboardVM.GetConstructionDashboard().Onglets.Any(ContainsBlocVMSelectionne);
        }

        /// <summary>
        /// Each deletion targets the currently selected page.
        /// </summary>
        private DeleteBlocUndo GetInjecterSuppressionBloc(BlocVM blocVM) => new(blocVM, m_SelecteurUniqueOnglets.SelectedItem, m_SelecteurMultipleBlocs, true);
        #endregion
    }
}
