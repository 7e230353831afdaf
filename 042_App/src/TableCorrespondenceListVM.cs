/*
 * Lists the correspondence tables of the selected project for editing. Each table is wrapped in a
 * TableCorrespondanceVM whose rule joins this view model's rules. The list is shown through the
 * default collection view, sorted by name and filtered again whenever the search text changes.
 * Valider saves the selected table through the local persistence on a background task. While
 * _lockSelected is set, the selection cannot move and a new save is refused.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyData.BI.Persistance.Classe;
using MyData.BI.Service.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;

internal sealed partial class TableCorrespondenceListVM : ProprieteVueModeleIsValideBaseDC, ITableCorrespondanceDC
{
    #region Variable
    private readonly ProjetDataDC _projetDataDC;
    private readonly PersistanceMySystemClientLectureEcriture _persistanceLocal;
    private readonly ICollectionView _collectionViewListeTable;
    private readonly List<UndoRedoBase> _listeUndoRedoAutonome;

    private string _texteRechercheElement;
    private static readonly string TexteRechercheElementName = ReflexionHelper<TableCorrespondenceListVM>.GetNomMembreAvecAjout(x => x.TexteRechercheElement);

    private ObservableCollection<TableCorrespondanceVM> _tablesDeCorrespondance;
    private static readonly string TablesDeCorrespondanceName = ReflexionHelper<TableCorrespondenceListVM>.GetNomMembreAvecAjout(x => x.TablesDeCorrespondance);

    private TableCorrespondanceVM _selectedTable;
    private static readonly string SelectedTableName = ReflexionHelper<TableCorrespondenceListVM>.GetNomMembreAvecAjout(x => x.SelectedTable);

    private ICommand _ajouterCommand;
    private ICommand _supprimerCommand;
    private ICommand _lancerRenommerCommand;
    private ICommand _renommerCommand;
    private ICommand _collerCommand;

    private ICommand _validerCommand;
    private ICommand _annulerCommand;

    private bool _lockSelected;
    #endregion

    #region Constructor
    internal TableCorrespondenceListVM(DataDC dataDC)
    {
        _projetDataDC = dataDC.SelectedProjetData;

        TablesDeCorrespondance = new ObservableCollection<TableCorrespondanceVM>();
        foreach (TableCorrespondance tableCorrespondance in ((Projet)_projetDataDC.ObjetBinded).TablesCorrespondance)
        {
            TableCorrespondanceVM tableCorrespondanceVM = new(this, tableCorrespondance);
            // Adding each table's rule to Regles makes this view model's validity depend on every
            // table.
            Regles.Add(tableCorrespondanceVM.RegleTableDeCorrespondance);
            TablesDeCorrespondance.Add(tableCorrespondanceVM);
        }

        // GetDefaultView returns the same view for the same collection, so controls bound to
        // TablesDeCorrespondance get this sort and filter.
        _collectionViewListeTable = CollectionViewSource.GetDefaultView(TablesDeCorrespondance);
        _collectionViewListeTable.SortDescriptions.Add(new(TableCorrespondanceVM.NomName, ListSortDirection.Ascending));
        // An item is shown only when RechargerCollectionViewSource returns true for it, and the
        // filter is reapplied on each Refresh.
        _collectionViewListeTable.Filter += RechargerCollectionViewSource;

        // Both casts throw InvalidCastException unless the project's persistence is of these
        // types.
        _persistanceLocal = (PersistanceMySystemClientLectureEcriture)((PersistanceProjetBase)_projetDataDC.GetProjet().PersistanceProjet).GetPersistance();
        _listeUndoRedoAutonome = new();
    }
    #endregion

    #region Public
    public string TexteRechercheElement
    {
        get { return _texteRechercheElement; }
        set
        {
            _texteRechercheElement = value;
            OnPropertyChanged(TexteRechercheElementName);
            // Refresh reapplies the filter and sort, so the visible list follows each change to
            // the search text.
            _collectionViewListeTable.Refresh();
        }
    }

    public ObservableCollection<TableCorrespondanceVM> TablesDeCorrespondance
    {
        get { return _tablesDeCorrespondance; }
        set
        {
            _tablesDeCorrespondance = value;
            OnPropertyChanged(TablesDeCorrespondanceName);
        }
    }

    public TableCorrespondanceVM SelectedTable
    {
        get { return _selectedTable; }
        set
        {
            // The new value is stored first, so SelectedTable already returns the new table when
            // LancerRenommer is called; a null value, or any value while a save holds
            // _lockSelected, puts the old table back. No change notification is raised here.
            TableCorrespondanceVM old = _selectedTable;
            _selectedTable = value;
            if (value != null && _lockSelected == false)
                LancerRenommer();
            else
                _selectedTable = old;
        }
    }
    #endregion

    #region Command
    public ICommand AjouterCommand
    {
        get
        {
            _ajouterCommand ??= new DelegateCommand(AjouterTable);
            return _ajouterCommand;
        }
    }

    public ICommand SupprimerCommand
    {
        get
        {
            _supprimerCommand ??= new DelegateCommand<TableCorrespondanceVM>(SupprimerTable, CanSupprimerTable);
            return _supprimerCommand;
        }
    }

    public ICommand LancerRenommerCommand
    {
        get
        {
            _lancerRenommerCommand ??= new DelegateCommand<TableCorrespondanceVM>(LancerRenommerTable, CanLancerRenommerTable);
            return _lancerRenommerCommand;
        }
    }

    public ICommand RenommerCommand
    {
        get
        {
            _renommerCommand ??= new DelegateCommand<TableCorrespondanceVM>(RenommerTable);
            return _renommerCommand;
        }
    }

    public ICommand CollerCommand
    {
        get
        {
            _collerCommand ??= new DelegateCommand(Coller, CanColler);
            return _collerCommand;
        }
    }

    public ICommand ValiderCommand
    {
        get
        {
            _validerCommand ??= new DelegateCommand(Valider, CanValider);
            return _validerCommand;
        }
    }

    public ICommand AnnulerCommand
    {
        get
        {
            _annulerCommand ??= new DelegateCommand(Annuler);
            return _annulerCommand;
        }
    }
    #endregion

    #region Method
    private async void Valider()
    {
        // While a save is already running, a second call returns at once.
        if (_lockSelected)
            return;

        try
        {
            WindowHelper.SetCursorWait();

            // Locking before the await freezes SelectedTable, which the background save reads.
            _lockSelected = true;

            IRetourAvecErreur retourSauvegarde = RetourAvecErreur.OperationReussie;
            // The save runs on a thread-pool thread; its result is written to the captured local
            // and read after the await, which resumes on the calling context.
            await Task.Run(() =>
            {
                retourSauvegarde = _persistanceLocal.AjouterTableCorrespondance(SelectedTable.TableDeCorrespondance);
            });
            // If _lockSelected was cleared while the save ran, the result is dropped with no
            // message and no reset of the table.
            if (!_lockSelected)
                return;
            if (!retourSauvegarde.IsOperationReussie)
            {
                // On failure the error is shown and InitialiserValeurs is skipped.
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourSauvegarde, string.Empty);
                return;
            }

            // Success reinitialises the table's values; the notification is raised here because
            // the SelectedTable setter raises none.
            SelectedTable.InitialiserValeurs();
            OnPropertyChanged(SelectedTableName);
        }
        finally
        {
            // The finally block runs on every return and on exceptions, so the cursor and the lock
            // are always reset.
            WindowHelper.SetCursorNull();
            _lockSelected = false;
        }
    }
    #endregion
}
