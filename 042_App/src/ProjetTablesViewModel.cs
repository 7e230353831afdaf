/*
 * View model for choosing project items and database table names, written as a partial class. It
 * keeps two multi-selectors, one over project items and one over table names, and clears both
 * whenever a search text changes. Table names are filtered through a collection view whose filter
 * is replaced on each new search text. Commands are built lazily and reused. RafraichirTablesAsync
 * is serialized by a one-slot semaphore: it refreshes every model item in the displayed tree,
 * rebuilds both table lists and then notifies that ListeAAfficher changed.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

internal sealed partial class ProjetTablesViewModel : VueModeleBaseDC, IProjectItemPicker, IConteneurDraggable<NomTablesAvecInfosVM>, IConteneurDraggable
    {
    /// <summary>
    /// Background worker created with the waiting manager from ProjetData.DataDC and the table-list
    /// update message; its DoWork and RunWorkerCompleted handlers are attached in the constructor.
    /// </summary>
    private readonly AbortableBackgroundWorker m_worker;
    /// <summary>
    /// Selector for table names, shared by the standard and custom lists; it is cleared whenever
    /// either list is replaced and by NettoyeSelection, and is exposed through Selecteur.
    /// </summary>
    private readonly SelecteurMultiple<NomTablesAvecInfosVM> m_selecteurNomTables;
    private readonly ConteneurItemProjetDraggable m_conteneurItemProjetDraggable;
    private readonly ProjetDataDC m_projetData;
    private ObservableCollection<NomTablesAvecInfosVM> m_nomTables;
    /// <summary>
    /// Property-name strings are computed once per type and passed to OnPropertyChanged by the
    /// matching members.
    /// </summary>
    private static readonly string s_proprieteNomTables = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.NomTables);
    /// <summary>
    /// Default view over the NomTables collection assigned in the constructor;
    /// TexteRechercheNomTables replaces its Filter.
    /// </summary>
    private ICollectionView m_vueNomTables;
    private ObservableCollection<NomTablesAvecInfosVM> m_nomTablesPersonnalisees;
    private static readonly string s_proprieteNomTablesPersonnalisees = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.NomTablesPersonnalisees);
    private string m_newTablePerso;
    private static readonly string s_proprieteNewTablePerso = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.NewTablePerso);
    /// <summary>
    /// The caret index and the selection length have plain setters with no change notification, so
    /// they carry values into the view model but never push updates back to the view.
    /// </summary>
    private int m_newTablePersoCaretIndex;
    private int m_newTablePersoSelectionLength;
    private bool m_isCalculNewTablePersoEnCours;
    private bool m_isVoirListeTable;
    private static readonly string s_proprieteIsVoirListeTable = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsVoirListeTable);
    private bool m_isTablesDuDataWarehouse;
    private static readonly string s_proprieteIsTablesDuDataWarehouse = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsTablesDuDataWarehouse);
    private static readonly string s_proprieteTexteRechercheNomTables = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.TexteRechercheNomTables);
    private string m_texteRechercheNomTables;
    private readonly ObservableCollection<string> m_variablesDisponibles;
    private static readonly string s_proprieteIsAnyVariable = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsAnyVariable);
    private string m_selectedVariable;
    private static readonly string s_proprieteSelectedVariable = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.SelectedVariable);
    private bool m_isInsertionVariableVisible;
    private static readonly string s_proprieteIsInsertionVariableVisible = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsInsertionVariableVisible);
    private static readonly string s_proprieteIsVoirListeTablesUtile = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsVoirListeTablesUtile);
    private bool m_isRafraichirInfoPossible;
    private static readonly string s_proprieteIsRafraichirInfoPossible = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsRafraichirInfoPossible);
    private bool m_isTablesPersosVisible;
    private static readonly string s_proprieteIsTablesPersosVisible = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsTablesPersosVisible);
    private static readonly string s_proprieteLibelleTablesPersosButton = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.LibelleTablesPersosButton);
    private ICommand m_rafraichirTablesCommand;
    private bool m_isRafraichissementEnAttente;
    private bool m_isRafraichissementTablesEnCours;
    private static readonly string s_proprieteIsRafraichissementTablesEnCours = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.IsRafraichissementTablesEnCours);
    private ICommand m_rafraichirInfosCommand;
    private ICommand m_addNewTablePersoCommand;
    private ICommand m_ajouterCleVariable;
    private ICommand m_isInsertionVariableVisibleCommand;
    private ICommand m_supprimerTablePersoCommand;
    private ICommand m_ajouterCommand;
    private ICommand m_okCommand;
    private ICommand m_switchTablesPersosVisibilityCommand;
    /// <summary>
    /// Full project item list; TexteRechercheItemProjet runs its search on this list as well as on
    /// the displayed list.
    /// </summary>
    private MyObservableItemProjetCollection m_listeItemsProjet;
    private static readonly string s_proprieteListeAAfficher = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.ListeAAfficher);
    private MyObservableItemProjetCollection m_listeAAfficher;
    private readonly SelecteurMultiple<IItemProjetVM<ItemProjetBase>> m_selecteurItemProjet;
    private static readonly string s_proprieteSelectedItemProjet = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.SelectedItemProjet);
    private static readonly string s_proprieteTexteRechercheItemProjet = ReflexionHelper<ProjetTablesViewModel>.GetNomMembreAvecAjout(x => x.TexteRechercheItemProjet);
    private string m_texteRechercheItemProjet;
    private readonly ObservableCollection<IItemProjetVM> m_itemsProjetFiltredAffiched;
    private ICommand m_clearRechercheCommand;
    /// <summary>
    /// Initial and maximum count of 1, so only one table refresh can run at a time; further callers
    /// wait in RafraichirTablesAsync.
    /// </summary>
    private readonly SemaphoreSlim m_semaphoreRafraichissement = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Order matters: the table selector must exist before NomTables is assigned, because that
    /// setter deselects through it. The item selector must also exist before the draggable
    /// container is built on it.
    /// </summary>
    internal ProjetTablesViewModel(ProjetDataDC projetData, bool isVoirListeTable)
        {
        m_projetData = projetData;
        m_isVoirListeTable = isVoirListeTable;
        m_selecteurItemProjet = new SelecteurMultiple<IItemProjetVM<ItemProjetBase>>(StringDecoder.GetText(-1034649970));
        SelecteurItemProjet.SelectionChanged += SelecteurItemProjet_SelectionChanged;
        m_itemsProjetFiltredAffiched = new ObservableCollection<IItemProjetVM>();
        // The meaning of the two boolean flags is defined by AbortableBackgroundWorker.
        m_worker = new AbortableBackgroundWorker(projetData.DataDC.GetGestionnaireAttente(), Traduction.rs_MiseAJourListeTables, false, true);
        m_worker.DoWork += Worker_DoWork;
        m_worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        m_selecteurNomTables = new SelecteurMultiple<NomTablesAvecInfosVM>(string.Empty);
        // Goes through the setter, so it depends on m_selecteurNomTables created on the line
        // above.
        NomTables = new ObservableCollection<NomTablesAvecInfosVM>();
        // Taken after NomTables is set, so the view wraps this exact collection instance.
        m_vueNomTables = CollectionViewSource.GetDefaultView(NomTables);
        m_nomTablesPersonnalisees = new ObservableCollection<NomTablesAvecInfosVM>();
        m_variablesDisponibles = new ObservableCollection<string>();
        m_conteneurItemProjetDraggable = new ConteneurItemProjetDraggable(SelecteurItemProjet);
        }

    public ProjetDataDC ProjetData
        {
        get { return m_projetData; }
        }

    public ObservableCollection<NomTablesAvecInfosVM> NomTables
        {
        get { return m_nomTables; }
        // The selection is cleared before the list is swapped, so no item from the old list stays
        // selected.
        private set
            {
            m_selecteurNomTables.Deselectionner(true);
            m_nomTables = value;
            OnPropertyChanged(s_proprieteNomTables);
            }
        }

    public ObservableCollection<NomTablesAvecInfosVM> NomTablesPersonnalisees
        {
        get { return m_nomTablesPersonnalisees; }
        // Same rule as NomTables: the shared table selector is emptied before the custom list is
        // replaced.
        private set
            {
            m_selecteurNomTables.Deselectionner(true);
            m_nomTablesPersonnalisees = value;
            OnPropertyChanged(s_proprieteNomTablesPersonnalisees);
            }
        }

    public string NewTablePerso
        {
        get { return m_newTablePerso; }
        set
            {
            m_newTablePerso = value;
            OnPropertyChanged(s_proprieteNewTablePerso);
            }
        }

    /// <summary>
    /// Written by the view; no notification is raised, since the view model only reads the value.
    /// </summary>
    public int NewTablePersoCaretIndex
        {
        get { return m_newTablePersoCaretIndex; }
        set { m_newTablePersoCaretIndex = value; }
        }

    public int NewTablePersoSelectionLength
        {
        get { return m_newTablePersoSelectionLength; }
        set { m_newTablePersoSelectionLength = value; }
        }

    public bool IsCalculNewTablePersoEnCours
        {
        get { return m_isCalculNewTablePersoEnCours; }
        // Private setter with no notification, so bindings never see changes to this flag.
        private set { m_isCalculNewTablePersoEnCours = value; }
        }

    public bool IsVoirListeTable
        {
        get { return m_isVoirListeTable; }
        set
            {
            m_isVoirListeTable = value;
            OnPropertyChanged(s_proprieteIsVoirListeTable);
            }
        }

    public bool IsTablesDuDataWarehouse
        {
        get { return m_isTablesDuDataWarehouse; }
        set
            {
            m_isTablesDuDataWarehouse = value;
            OnPropertyChanged(s_proprieteIsTablesDuDataWarehouse);
            }
        }

    public string TexteRechercheNomTables
        {
        get { return m_texteRechercheNomTables; }
        set
            {
            // The text is copied into a local variable so the filter closure keeps this exact
            // value; a later search installs a new closure instead of mutating this one.
            string texteRecherche = value;
            // Selections are cleared first so items hidden by the new filter cannot stay selected.
            NettoyeSelection();
            m_texteRechercheNomTables = texteRecherche;
            // Assigning Filter makes the collection view re-evaluate every item with
            // IsNomTableCorrespondant.
            m_vueNomTables.Filter = item => IsNomTableCorrespondant(item, texteRecherche);
            OnPropertyChanged(s_proprieteTexteRechercheNomTables);
            }
        }

    public ObservableCollection<string> VariablesDisponibles
        {
        get { return m_variablesDisponibles; }
        }

    public bool IsAnyVariable
        {
        // False both when the collection is null and when it is empty.
        get { return VariablesDisponibles != null && VariablesDisponibles.Any(); }
        }

    public string SelectedVariable
        {
        get { return m_selectedVariable; }
        set
            {
            m_selectedVariable = value;
            OnPropertyChanged(s_proprieteSelectedVariable);
            }
        }

    public bool IsInsertionVariableVisible
        {
        get { return m_isInsertionVariableVisible; }
        set
            {
            m_isInsertionVariableVisible = value;
            OnPropertyChanged(s_proprieteIsInsertionVariableVisible);
            }
        }

    public bool IsVoirListeTablesUtile
        {
        get
            {
            // Evaluated left to right with short-circuiting: no selected item gives false without
            // the cast, and GetConnexionSelectionnee is only called once the selected item is a
            // Connexion.
            return ProjetData.SelectedItemProjet != null
                && ((IItemProjetVM)ProjetData.SelectedItemProjet).ItemProjetType == EnumItemProjetType.Connexion
                && GetConnexionSelectionnee() != null;
            }
        }

    public bool IsRafraichirInfoPossible
        {
        get { return m_isRafraichirInfoPossible; }
        set
            {
            m_isRafraichirInfoPossible = value;
            OnPropertyChanged(s_proprieteIsRafraichirInfoPossible);
            }
        }

    public bool IsTablesPersosVisible
        {
        get { return m_isTablesPersosVisible; }
        set
            {
            m_isTablesPersosVisible = value;
            OnPropertyChanged(s_proprieteIsTablesPersosVisible);
            // The button label is derived from this flag, so its change is raised together with
            // the flag's.
            OnPropertyChanged(s_proprieteLibelleTablesPersosButton);
            }
        }

    public string LibelleTablesPersosButton
        {
        get
            {
            // Hidden custom tables give rs_SaisirNomTable; visible ones give
            // rs_VoirLaListeDesTables.
            if (!IsTablesPersosVisible)
                return Traduction.rs_SaisirNomTable;

            return Traduction.rs_VoirLaListeDesTables;
            }
        }

    public ICommand RafraichirTablesCommand
        {
        // Built on first access and cached, so every binding receives the same command instance.
        get { return m_rafraichirTablesCommand ?? (m_rafraichirTablesCommand = new DelegateCommand(RafraichirTables)); }
        }

    public bool IsRafraichissementTablesEnCours
        {
        get { return m_isRafraichissementTablesEnCours; }
        set
            {
            m_isRafraichissementTablesEnCours = value;
            OnPropertyChanged(s_proprieteIsRafraichissementTablesEnCours);
            }
        }

    public ICommand RafraichirInfosCommand
        {
        get { return m_rafraichirInfosCommand ?? (m_rafraichirInfosCommand = new DelegateCommand(RafraichirInfos)); }
        }

    public ICommand AddNewTablePersoCommand
        {
        // The command takes a string parameter and is gated by CanAddNewTablePerso.
        get { return m_addNewTablePersoCommand ?? (m_addNewTablePersoCommand = new DelegateCommand<string>(AddNewTablePerso, CanAddNewTablePerso, false)); }
        }

    public ICommand AjouterCleVariable
        {
        get { return m_ajouterCleVariable ?? (m_ajouterCleVariable = new DelegateCommand<string>(AjouterVariable, CanAjouterVariable, false)); }
        }

    public ICommand IsInsertionVariableVisibleCommand
        {
        get { return m_isInsertionVariableVisibleCommand ?? (m_isInsertionVariableVisibleCommand = new DelegateCommand(SwitchInsertionVariableVisible, CanSwitchInsertionVariableVisible)); }
        }

    public ICommand SupprimerTablePersoCommand
        {
        // The parameter is the custom table entry to remove, checked by CanSupprimerTablePerso.
        get { return m_supprimerTablePersoCommand ?? (m_supprimerTablePersoCommand = new DelegateCommand<NomTablesAvecInfosVM>(SupprimerTablePerso, CanSupprimerTablePerso, false)); }
        }

    public ICommand AjouterCommand
        {
        get { return m_ajouterCommand ?? (m_ajouterCommand = new DelegateCommand(Ajouter, CanAjouter)); }
        }

    public ICommand OkCommand
        {
        get { return m_okCommand ?? (m_okCommand = new DelegateCommand(Ok, CanOk)); }
        }

    public ICommand SwitchTablesPersosVisibilityCommand
        {
        get { return m_switchTablesPersosVisibilityCommand ?? (m_switchTablesPersosVisibilityCommand = new DelegateCommand(SwitchTablesPersosVisibility, CanSwitchTablesPersosVisibility)); }
        }

    /// <summary>
    /// Empties both selectors; both search setters call it before applying their text.
    /// </summary>
    public void NettoyeSelection()
        {
        SelecteurItemProjet.Deselectionner(true);
        m_selecteurNomTables.Deselectionner(true);
        }

    public MyObservableItemProjetCollection ListeAAfficher
        {
        get { return m_listeAAfficher; }
        // No notification here; RafraichirTablesAsync raises the change for this property after a
        // refresh.
        private set { m_listeAAfficher = value; }
        }

    /// <summary>
    /// Exposes the table-name selector through the selector interface.
    /// </summary>
    public GalroVik.RUI.VueModele.Interface.ISelecteur<NomTablesAvecInfosVM> Selecteur => m_selecteurNomTables;

    public SelecteurMultiple<IItemProjetVM<ItemProjetBase>> SelecteurItemProjet
        {
        get { return m_selecteurItemProjet; }
        }

    public IItemProjetVM<ItemProjetBase> SelectedItemProjet
        {
        get
            {
            // Only a single selection yields an item: with 0 or 2 selected items the result is
            // null.
            if (SelecteurItemProjet.SelectedItems.Count != 1)
                return null;

            return SelecteurItemProjet.SelectedItems[0];
            }
        }

    public string TexteRechercheItemProjet
        {
        get { return m_texteRechercheItemProjet; }
        set
            {
            // The selection is cleared before searching, as with the table-name search.
            NettoyeSelection();
            m_texteRechercheItemProjet = value;
            // The search runs on both the full and the displayed lists; null-conditional access
            // skips a list that is not set, and OfType keeps only elements that support searching.
            m_listeItemsProjet?.OfType<IElementArborscentRecherchable>().Rechercher(m_texteRechercheItemProjet);
            ListeAAfficher?.OfType<IElementArborscentRecherchable>().Rechercher(m_texteRechercheItemProjet);
            OnPropertyChanged(s_proprieteTexteRechercheItemProjet);
            }
        }

    public ObservableCollection<IItemProjetVM> ItemsProjetFiltredAffiched
        {
        get { return m_itemsProjetFiltredAffiched; }
        }

    public ICommand ClearRechercheCommand
        {
        get { return m_clearRechercheCommand ?? (m_clearRechercheCommand = new DelegateCommand(ClearRecherche)); }
        }

    public bool IsAfficherArbreItemsProjet
        {
        // Constant value: the project item tree is always shown.
        get { return true; }
        }

    public bool IsAfficherModelesInvalides
        {
        // Constant value: invalid models are never shown.
        get { return false; }
        }

    public bool IsAllowDrag(object donnees)
        {
        IList liste = donnees as IList;
        // A value that is not an IList makes the null-conditional yield null, which fails the type
        // test, so the drag is refused; otherwise IsTablesDraggables decides for the whole list.
        return liste?[0] is NomTablesAvecInfosVM && IsTablesDraggables(liste.Cast<NomTablesAvecInfosVM>().ToList());
        }

    public void FinaliserDrag()
        {
        }

    private async Task RafraichirTablesAsync()
        {
        // Waits without blocking a thread; a second caller resumes only after Release in the
        // finally block.
        await m_semaphoreRafraichissement.WaitAsync();
        try
            {
            // The inner try reports failures to the user; the outer finally resets the busy flag
            // and releases the semaphore even if reporting itself throws.
            try
                {
                // Set after the semaphore is acquired, so only the running refresh toggles it.
                IsRafraichissementTablesEnCours = true;
                while (ProjetData.AreModelesLoading && !ProjetData.IsChargementModeleTermined)
                    {
                    }
                // Refreshes every ItemModeleDataVM found anywhere in the displayed tree before the
                // table-name lists are rebuilt from the updated items.
                EnumerableHelper.ForEach(ItemProjetHelper2.ObtenirTousLesItems(ListeAAfficher).OfType<ItemModeleDataVM>(), RafraichirItemModele);
                MettreAJourNomTables();
                // The custom list is rebuilt after the standard one.
                MettreAJourNomTablesPersonnalisees();
                // ListeAAfficher's setter raises nothing, so bindings are told here that the
                // displayed list changed.
                OnPropertyChanged(s_proprieteListeAAfficher);
                }
            catch (Exception ex)
                {
                // The exception is shown rather than rethrown, so the awaiting caller completes
                // normally.
                Prompt.ShowException(ex, true, null);
                }
            }
        finally
            {
            // Cleared before release, so the next queued refresh sets it again from false.
            IsRafraichissementTablesEnCours = false;
            m_semaphoreRafraichissement.Release();
            }
        }
    }
