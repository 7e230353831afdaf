/*
 * Builds the view model for the model construction screen from a Modele. It wraps the model's
 * destination fields, tables, joins, virtual links, queries and filters in view-model objects, and
 * wires each group to its own selector so selection changes reach handlers in this class. The
 * constructor runs in a fixed order: destination fields are created and their rules checked first,
 * then tables, because joins and virtual links look up their two TableVM ends in the table list
 * already built. Loading also repairs the model in place, by dropping joins with a missing field
 * and updating SQL table names, and sets the item's IsModified flag when it does. Sections of the
 * load are timed through ChronometreManager start/stop pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MyCData.Data;
using MyCore.FW;
using MyCore.FW._ExtensionsMethods;
using MyCore.FW.Helper;
using MyData.RUI.Actions.UndoRedoCyritiaActions;
using MyData.RUI.Vue;
using MyData.RUI.Vue.Events;
using MyData.RUI.VueComponents._Donnees.Model.Edition;
using MyData.RUI.VueComponents.Composants.DragAndDropManager;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.MyEnum;
using MyData.RUI.VueModele.TableWhereForm;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.DataTime;
using MyFile.Data;
using MyFile.Helper;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Composant.part2.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Diagnostics.OutilsError.Helper;
using GalroVik.RUI.Composant.Interface;
using MyIdentity.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Data;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.TableFKForm;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Contient les données liées à un <seealso cref="MyKernel.BI.BI.Classe.Modele"/>
    /// Contient aussi les données relatives à un composant de vue
    /// </summary>
    public partial class ConstructionModeleVM : ConstructionModeleDataFriendsVM, IModeleEtTableDWVM, IFiltreGestionOwnerLight,
        IDroppablePreview<IList<ChampBaseTableBaseVM>>, IDroppablePreview, IConteneurDroppablePosition, IConteneurDroppable,
        IConteneurDroppable<IList<ChampBaseTableBaseVM>>, IDroppablePreview<IList<ChampBaseDestinationBaseVM>>,
        IConteneurDroppable<IList<ChampBaseDestinationBaseVM>>
    {
        #region props
        /// <summary>
        /// Project data passed to the constructor; the persistence given to the base constructor is
        /// read from it too.
        /// </summary>
        protected readonly ProjetDataDC _ProjetDataDC;

        private ChampGroupeDestinationVM groupeDestinationChamp;
        private readonly SelecteurMultiple<TableVM> tableSelector;
        private readonly SelecteurUnique<IFiltreBaseVM> filtreSelector;
        /// <summary>
        /// Name lookups for destination fields and for fields carrying rules. They are created at
        /// the start of the constructor and set to null once the field rules have been checked, so
        /// they are only usable during loading. The rule-name table compares keys ignoring case;
        /// the other two use the default case-sensitive comparison.
        /// </summary>
        internal readonly Dictionary<string, List<ChampBaseDestinationBaseVM>> destinationChampsByName;
        internal readonly Dictionary<string, List<IChampAvecRegleNomVM>> regleChampsByName;
        internal readonly Dictionary<string, List<IChampAvecRegleNomSQLVM>> regleChampsSqlByName;
        private static readonly string PropertyNameChampsRegle;
        private readonly ProprieteMultiChampsVM proprieteMultiChamps;
        private readonly SelecteurMultiple<JointureVM> jointureSelector;
        private readonly ItemModeleDataVM itemModeleData;

        /// <summary>
        /// <para>Collection permetant de voir si un champ est sélectionné ou non</para>
        /// </summary>
        private readonly SelecteurMultiple<ChampBaseDestinationBaseVM> champSelector;

        private readonly FileVerificationRule regleVerifier;
        private readonly RegleModeleContientChampObsolete regleChampObsolete;
        private static readonly string ChampsPropertyName;
        private readonly ObservableCollectionAddRange<ChampBaseDestinationBaseVM> destinationChamps;
        private readonly DroppableChampManager droppableChampManager;
        private readonly DraggableChampManager draggableChampManager;
        private bool isLoading;

        private readonly ObservableCollection<TableVM> tables;
        private readonly ObservableCollection<JointureVM> jointures;
        private readonly ObservableCollection<JointureVM> liensVirtuels;
        private readonly MyObservableRequetesCollection requetes;
        private readonly ChampSourceHandler sourceChampHandler;
        private readonly ZoneHandler zoneHandler;
        private readonly SelecteurUnique<RequeteVM> requeteSelector;
        private static readonly string RequetesPropertyName;
        /// <summary>
        /// Filter managers for the two filter kinds, told apart only by isFiltreHaving when they
        /// are constructed; both use filtreSelector.
        /// </summary>
        private readonly FiltreGestionDataDC filtreGestionData;
        private readonly FiltreGestionDataDC filtreGestionDataSecond;
        private readonly ObservableCollection<ChampDestinationVM> champsTransformedList;
        private static readonly string TablesPropertyName;
        private static readonly string JointuresPropertyName;
        private static readonly string LiensPropertyName;
        private static readonly string JointuresPropertyName2;
        private static readonly string FiltresPropertyName;
        private static readonly string ChampsTransformesPropertyName;
        private static readonly string ConvertedLinksPropertyName;
        private static readonly string OrdrePropertyName;
        private EnumProprietesChampDataTabItem selectedDataTab;
        private static readonly string DataTabPropertyName;
        private static readonly string SelectedPropertyName;
        internal static readonly string ChampsDestinationsPropertyName;
        private static readonly string ReglesPropertyName;
        private static readonly string IsModifiedPropertyName;
        private static readonly string NomPropertyName;
        private static readonly string DescriptionPropertyName;
        private IElementBringIntoView elementToBringIntoView;
        private static readonly string BringIntoViewPropertyName;
        private static readonly string ScrollPropertyName;
        private bool isRegistering;
        private static readonly string VisiblePropertyName;
        private static readonly string EnabledPropertyName;
        private ICommand AddChampCommand;
        internal static readonly string PropertyNameGroupe;
        private ICommand RemoveChampCommand;
        private ICommand MoveUpCommand;
        private ICommand MoveDownCommand;
        private ICommand AddJointureCommand;
        private ICommand RemoveJointureCommand;
        private ICommand AddRequeteCommand;
        private ICommand RemoveRequeteCommand;
        private ICommand ExportCommand;
        private ICommand ImportCommand;
        private ICommand HighlightCommand;
        private ICommand ZoomInCommand;
        private ICommand ZoomOutCommand;
        private ICommand PrintCommand;
        private ICommand RefreshCommand;
        private ICommand ValiderCommand;
        public bool IsSurlignerChampsSourceActif;
        private ICommand DeleteChampCommand;
        private ICommand RenameCommand;
        private ICommand DuplicateCommand;
        private ICommand GroupCommand;
        private ICommand UngroupCommand;
        private ICommand SelectAllCommand;
        private ICommand ClearSelectionCommand;
        private ICommand ShowPropertiesCommand;
        private ICommand CollapseAllCommand;
        private ICommand ExpandAllCommand;
        private ICommand SortCommand;
        private ICommand FilterCommand;
        private ICommand ResetFilterCommand;
        private ICommand CopyCommand;
        internal static readonly string PropertyNameCopie;
        private ICommand PasteCommand;
        internal static readonly string PropertyNamePaste;
        private ICommand UndoCommand;
        internal static readonly string PropertyNameUndo;
        private ICommand RedoCommand;
        internal static readonly string PropertyNameRedo;
        private ICommand SaveCommand;
        private ICommand CloseCommand;
        private static readonly string PropertyNameClose;
        private ICommand OpenCommand;
        private static readonly string PropertyNameOpen;
        private ICommand NewCommand;
        private static readonly string PropertyNameNew;
        private ICommand DeleteRequeteCommand;
        private static readonly string PropertyNameDeleteRequete;
        private ICommand EditRequeteCommand;
        private ICommand ApplyRuleCommand;
        private static readonly string PropertyNameApplyRule;
        private ICommand ToggleVisibilityCommand;
        private static readonly string PropertyNameToggleVisibility;
        private ICommand ShowHelpCommand;
        private static readonly string PropertyNameHelp;
        private static readonly string PropertyNameAbout;
        private static readonly string PropertyNameSettings;
        private static readonly string PropertyNameTheme;
        private ICommand MoveLeftCommand;
        private ICommand MoveRightCommand;
        private ICommand SplitCommand;
        private ICommand MergeCommand;
        private ICommand LockCommand;
        private ICommand UnlockCommand;
        private ICommand ShowLogCommand;
        private ICommand ClearLogCommand;
        private ICommand ReloadCommand;
        private ICommand ValidateAllCommand;
        private ICommand PreviewCommand;
        private ICommand ZoomFitCommand;
        private ICommand ZoomResetCommand;
        private ICommand ExportPdfCommand;
        private ICommand ExportExcelCommand;
        private ICommand SendMailCommand;
        private ICommand ArchiveCommand;
        private ICommand RestoreCommand;
        private ICommand FavoriteCommand;
        private ICommand UnfavoriteCommand;
        private ICommand TagCommand;
        private ICommand UntagCommand;
        private ICommand NotifyCommand;
        private ICommand SnoozeCommand;
        private EventHandler<ZoomChangeEventArgs> zoomChangeHandler;
        private EventHandler<ImpressionEventArgs> impressionHandler;
        private Point dragStartPosition;

        private bool isDragging;
        private static readonly string DraggingPropertyName;
        private bool isRefreshing;
        private static readonly string RefreshPropertyName;

        #endregion
        /// <summary>
        /// Starts at -1, below any valid zero-based index.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// The persistence passed to the base is taken from projetData before the body runs, so a
        /// null projetData fails before any field is set.
        /// </summary>
        internal ConstructionModeleVM(ItemModeleDataVM itemModele, Modele modele, ProjetDataDC projetData, UndoRedoManager undoRedoManager) : base(projetData.ObtenirProjet().PersistanceProjet.GetPersistance(), modele, itemModele, undoRedoManager)
        {
            // Starts the timer for the whole constructor; the last line stops it with the same
            // key.
            ChronometreManager.Lancer(this, StringDecoder.GetText(-1034679889));
            champSelector = new SelecteurMultiple<ChampBaseDestinationBaseVM>(StringDecoder.GetText(-1034679734));
            itemModeleData = itemModele;
            _ProjetDataDC = projetData;
            tables = new ObservableCollection<TableVM>();
            destinationChampsByName = new Dictionary<string, List<ChampBaseDestinationBaseVM>>();
            regleChampsByName = new Dictionary<string, List<IChampAvecRegleNomVM>>(StringComparer.OrdinalIgnoreCase);
            regleChampsSqlByName = new Dictionary<string, List<IChampAvecRegleNomSQLVM>>();
            // Wraps each top-level destination field of the bound object through
            // CreerChampDestinationVM. The tree is then walked so that nested ChampDestinationVM
            // items, not only top-level ones, get initialised.
            List<ChampBaseDestinationBaseVM> champs = ObjetBinded.ChampDestinations.Select(CreerChampDestinationVM).ToList();
            champs.EnumererArbreChamp().OfType<ChampDestinationVM>().ForEach(InitialiserChampDestination);
            // The observable collection is built from the finished list in one step, after
            // initialisation.
            destinationChamps = new ObservableCollectionAddRange<ChampBaseDestinationBaseVM>(champs);
            ChronometreManager.Lancer(this, StringDecoder.GetText(-1034679703));
            // Walks every field of the tree, groups included, to check its rules; a second timer
            // brackets this loop.
            foreach (ChampBaseDestinationBaseVM champ in ChampsDestinations.EnumererArbreChamp())
            {
                // Consolidated models get an extra formula rule on each plain destination field.
                // It is added before Verifier so that it is checked with the others.
                if (champ is ChampDestinationVM champDestinationVM && ObjetBinded is ModeleConso)
                {
                    champDestinationVM.Regles.Add(new RegleFormuleChampSourceModeleConso(champDestinationVM, ObjetBinded));
                }
                RegleHelper.Verifier(champ.Regles);
            }
            // The lookup tables are dropped here, after the rule checks that ran while they
            // existed.
            destinationChampsByName = null;
            regleChampsByName = null;
            regleChampsSqlByName = null;
            ChronometreManager.Arreter(this, StringDecoder.GetText(-1034679703));
            // Notifies once for the whole field collection rather than once per field.
            OnPropertyChanged(ChampsPropertyName);
            SelecteurChamps.SelectionChanged += SelecteurChamps_SelectionChanged;
            // Selection state is refreshed after the selection handler is attached.
            MettreAJourSelectionChamps(true);
            MettreAJourSelectionTables(true);
            tableSelector = new SelecteurMultiple<TableVM>(string.Empty);
            tableSelector.SelectionChanged += SelecteurTables_SelectionChanged;
            foreach (Table table in modele.Tables)
            {
                // Every TableVM shares tableSelector, so table selection is one multi-selection
                // across all tables.
                GetTables().Add(new TableVM(table, this, tableSelector));
                // For a table whose source model is a DW destination, the SQL name configured for
                // that source wins. Example: a configured 'VENTES' and a current NomSQL of
                // 'ventes' compare equal ignoring case, so nothing changes; a configured
                // 'VENTES_2' replaces the name and marks the item modified. A missing
                // configuration or an empty name leaves the table as it is.
                if (table is TableDW tableDW && tableDW.ModeleSource != null && tableDW.ModeleSource.IsDestinationDW)
                {
                    string nomTableSQL = tableDW.ModeleSource.ConfigurationETL?.GetNomTableSQL();
                    if (!string.IsNullOrEmpty(nomTableSQL) && !string.Equals(nomTableSQL, tableDW.NomSQL, StringComparison.OrdinalIgnoreCase))
                    {
                        tableDW.SetNomSQL(nomTableSQL);
                        ItemModeleDataVM.IsModified = true;
                    }
                }
            }
            // Joins and virtual links share this multi-selector.
            jointureSelector = new SelecteurMultiple<JointureVM>(StringDecoder.GetText(-1034679752));
            GetSelecteurJointures().SelectionChanged += SelecteurJointures_SelectionChanged;
            jointures = new ObservableCollection<JointureVM>();
            List<Jointure> jointuresInvalides = new List<Jointure>();
            foreach (Jointure jointure in modele.Jointures)
            {
                // The filter holds the current join so that its EstTable1 and EstTable2 methods
                // can serve as FirstOrDefault predicates.
                JointureFilter jointureFilter = new JointureFilter();
                jointureFilter.Jointure = jointure;
                if (jointure.Champ1 != null && jointure.Champ2 != null)
                {
                    TableVM table1VM = GetTables().FirstOrDefault(jointureFilter.EstTable1);
                    TableVM table2VM = GetTables().FirstOrDefault(jointureFilter.EstTable2);
                    // A join whose fields are set but whose two tables are not both found is left
                    // out of the view without notice and stays in the model.
                    if (table1VM != null && table2VM != null)
                    {
                        Jointures.Add(new JointureVM(jointure, table1VM, table2VM, this, GetSelecteurJointures(), false));
                    }
                }
                else
                {
                    // Joins lacking either field are collected here and removed after the loop,
                    // because removing them inside it would change modele.Jointures while it is
                    // being enumerated.
                    jointuresInvalides.Add(jointure);
                }
            }
            if (jointuresInvalides.Any())
            {
                // One message covers all removed joins, and the item is flagged modified so the
                // repair can be saved.
                Prompt.ShowInformation(Traduction.rs_JointureSupprimedMauvaisChargement);
                ItemModeleDataVM.IsModified = true;
                foreach (Jointure jointureInvalide in jointuresInvalides)
                {
                    modele.RetirerJointure(jointureInvalide);
                }
            }
            liensVirtuels = new ObservableCollection<JointureVM>();
            // Virtual links load like joins, but without the null-field check and without removal:
            // a link with a missing end table is simply skipped. The last JointureVM argument is
            // true here and false for joins.
            foreach (Jointure lienVirtuel in modele.LiensVirtuels)
            {
                LienVirtuelFilter lienFilter = new LienVirtuelFilter();
                lienFilter.Lien = lienVirtuel;
                TableVM table1VM = GetTables().FirstOrDefault(lienFilter.EstTable1);
                TableVM table2VM = GetTables().FirstOrDefault(lienFilter.EstTable2);
                if (table1VM != null && table2VM != null)
                {
                    LiensVirtuels.Add(new JointureVM(lienVirtuel, table1VM, table2VM, this, GetSelecteurJointures(), true));
                }
            }
            champsTransformedList = new ObservableCollection<ChampDestinationVM>();
            // The predicate is stored in a static on first use and reused by later instances. Only
            // ChampDestinationVM items accepted by EstChampTransforme are listed.
            foreach (ChampDestinationVM champTransforme in ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(ChampDestinationFilter.Predicate ??= ChampDestinationFilter.Instance.EstChampTransforme))
            {
                ChampsTransformed.Add(champTransforme);
            }
            // Queries use single selection, unlike tables and joins.
            requeteSelector = new SelecteurUnique<RequeteVM>(string.Empty);
            GetSelecteurRequetes().SelectionChanged += SelecteurRequetes_SelectionChanged;
            // The query collection wraps the model's own query list together with this view model.
            requetes = new MyObservableRequetesCollection(modele.Requetes, this);
            proprieteMultiChamps = new ProprieteMultiChampsVM(this);
            filtreSelector = new SelecteurUnique<IFiltreBaseVM>(string.Empty);
            filtreSelector.SelectionChanged += SelecteurFiltres_SelectionChanged;
            // Two filter managers share one filter selector, so only one filter is selected across
            // both of them. They differ only in isFiltreHaving: false for the first, true
            // for the second.
            filtreGestionData = new FiltreGestionDataDC(modele, this, _UndoRedoManagerData, isFiltreHaving: false, filtreSelector);
            filtreGestionDataSecond = new FiltreGestionDataDC(modele, this, _UndoRedoManagerData, isFiltreHaving: true, filtreSelector);
            // These helpers receive this instance and are created only after fields, tables, joins
            // and filters have been loaded.
            droppableChampManager = new DroppableChampManager(this);
            draggableChampManager = new DraggableChampManager(this);
            sourceChampHandler = new ChampSourceHandler(this);
            zoneHandler = new ZoneHandler(this);
            ChronometreManager.Lancer(this, StringDecoder.GetText(-1034679593));
            // Each plain destination field, nested ones included, is registered; a third timer
            // brackets this loop.
            foreach (ChampDestinationVM champDestination in ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>())
            {
                EnregistrerChampDestination(champDestination);
            }
            ChronometreManager.Arreter(this, StringDecoder.GetText(-1034679593));
            // Model rule checks and the file verification rule are started without being awaited,
            // so the constructor can return before they finish.
            RegleHelper.VerifierAsync(Regles);
            regleVerifier = new FileVerificationRule(this);
            GetRegleVerifier().VerifierAsync();
            // The obsolete-field rule is built from the Modele itself, not from the view models.
            regleChampObsolete = new RegleModeleContientChampObsolete(modele);
            // Closes the timer opened on the constructor's first line, using the same key.
            ChronometreManager.Arreter(this, StringDecoder.GetText(-1034679889));
        }
    }
}
