/*
 * Presents a list of business items as selectable tiles, with a single-selection selector,
 * drag-and-drop reordering and commands that act on the selected tile. Index 0 of Tuiles holds an
 * extra tile built from default(U), so tile positions are offset by _PositionAjout from positions
 * in the backing list. Dropper moves a tile through an undoable operation, and
 * TuilesOnCollectionChanged mirrors each resulting Move into the backing list so both keep the
 * same order. Selection changes are relayed as IsItemSelected notifications.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele;

public sealed class ListeTuileVM<T, U> : ICommands, INotifyPropertyChanged where T : VueModeleBase<U>, INom, ICommands
{
    /// <summary>
    /// Static fields of a generic class are separate for each closed T,U pair, so instance ids
    /// count per pair; the id only makes the selector name distinct.
    /// </summary>
    private static int _InstanceCount;
    private readonly int _InstanceId;

    public readonly UndoRedoManager UndoRedoManager;

    private readonly ObservableCollection<TuileVM<T, U>> _Tuiles;
    private static readonly string IsItemSelectedName;
    private readonly SelecteurUnique<TuileVM<T, U>> _Selector;
    /// <summary>
    /// Number of leading tiles with no backing item; it is 1 once the constructor has inserted the
    /// tile at index 0.
    /// </summary>
    private readonly int _PositionAjout;
    /// <summary>
    /// The caller's list itself, reordered in place on each tile move.
    /// </summary>
    private readonly List<U> _ListResource;
    private readonly ObservableCollection<TypedCommandVM> _Commands = new ObservableCollection<TypedCommandVM>();

    private ICommand _ModifierItemSelectedCommand;
    private ICommand _SupprimerItemSelectedCommand;
    private static readonly string LibelleAjouterName;
    private string _LibelleAjouter = String.Empty;

    public ListeTuileVM(List<U> listBase, Func<U, ISelecteur, TuileVM<T, U>, T> instancierItemVM, UndoRedoManager undoRedoManager)
    {
        _InstanceId = ++_InstanceCount;

        _ListResource = listBase;

        {
            // The selector is created before the tiles are built because the item factory passed
            // to ToListTuileVM reads SelecteurUnique.
            _Selector = new SelecteurUnique<TuileVM<T, U>>("ListeTuileVM_" + _InstanceId);
            _Selector.SelectionChanged += SelecteurUnique_SelectionChanged;
            var _tuiles = ListeTuileVMExtensions.ToListTuileVM(listBase, instancierItemVM, this);

            _Tuiles = new ObservableCollection<TuileVM<T, U>>(_tuiles);

            // The tile at index 0 wraps default(U) and has no counterpart in _ListResource.
            _Tuiles.Insert(0, new TuileVM<T, U>(default, this));
            _PositionAjout++;
        }
        // Subscribed after the insert so the initial tile is not mirrored into the backing list.
        _Tuiles.CollectionChanged += TuilesOnCollectionChanged;

        UndoRedoManager = undoRedoManager;
    }


#pragma warning disable CA1810
    // ReSharper disable once RedundantNameQualifier
    static ListeTuileVM()
#pragma warning restore CA1810
    {
        {
            {
                IsItemSelectedName = ReflexionHelper<ListeTuileVM<T, U>>.GetNomMembreAvecAjout(x => x.IsItemSelected);
            }
        }
        {
            {
                LibelleAjouterName = ReflexionHelper<ListeTuileVM<T, U>>.GetNomMembreAvecAjout(x => x.LibelleAjouter);
            }
        }
    }
    public ObservableCollection<TuileVM<T, U>> Tuiles => _Tuiles;

    public SelecteurUnique<TuileVM<T, U>> SelecteurUnique => _Selector;

    public ISelecteur<TuileVM<T, U>> Selecteur => SelecteurUnique;

    public ObservableCollection<TypedCommandVM> Commands => _Commands;

    /// <summary>
    /// Null when no command of type Ajout has been added to Commands.
    /// </summary>
    public ICommand AjouterCommand => Commands.FirstOrDefault(x => x.TypeCommand == EnumTypeCommand.Ajout)?.Command;

    private void SelecteurUnique_SelectionChanged(object sender, SelectionEventArgs e)
    {

        OnPropertyChanged(IsItemSelectedName);
    }

    public bool IsItemSelected => SelecteurUnique.SelectedItem is not null;





    public ICommand ModifierItemSelectedCommand => _ModifierItemSelectedCommand ??= new DelegateCommand(ModifierItemSelected, PeutModifierItemSelected);

    private void ModifierItemSelected()
    {
        // The tile flagged IsTuileAjout is skipped here even though the command can execute for
        // it, since only a null selection disables the command.
        if (!SelecteurUnique.SelectedItem.IsTuileAjout)
        {
            SelecteurUnique.SelectedItem.ModifierCommand?.Execute(this);
        }
    }

    private bool PeutModifierItemSelected()
    {
        return SelecteurUnique.SelectedItem is not null;
    }

    public ICommand SupprimerItemSelectedCommand => _SupprimerItemSelectedCommand ??= new DelegateCommand(SupprimerItemSelected, PeutSupprimerItemSelected);

    private void SupprimerItemSelected()
    {
        if (!SelecteurUnique.SelectedItem.IsTuileAjout)
        {
            SelecteurUnique.SelectedItem.SupprimerCommand?.Execute(this);
        }
    }

    private bool PeutSupprimerItemSelected()
    {
        return SelecteurUnique.SelectedItem is not null;
    }

    public string LibelleAjouter
    {
        get => _LibelleAjouter;
        set
        {
            _LibelleAjouter = value;
            OnPropertyChanged(LibelleAjouterName);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public void Dropper(TuileVM<T, U> objet, int index)
    {
        var oldIndex = Tuiles.IndexOf(objet);
        // The drop index is shifted down by one and clamped to _PositionAjout, so a tile never
        // lands at index 0: a drop at 4 targets 3, and a drop at 0 or 1 targets 1.
        var newIndex = Math.Max(index - 1, _PositionAjout);

        if (newIndex < 0)
        {
            return;
        }

        var undoRedoPositionObservableCollection =
            new UndoRedoPositionObservableCollection<TuileVM<T, U>>(oldIndex, newIndex,
                Tuiles, objet);

        // Without a manager the move is applied directly and cannot be undone.
        if (UndoRedoManager is null)
        {
            undoRedoPositionObservableCollection.Do();
        }
        else
        {
            UndoRedoManager?.AjouterEtDo(undoRedoPositionObservableCollection);
        }
    }

    private void TuilesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only moves are mirrored; adds, removes and resets leave _ListResource untouched.
        if (e.Action == NotifyCollectionChangedAction.Move)
        {
            // Tile indices minus _PositionAjout give list indices: moving the tile at 3 to 1 takes
            // the item at 2 and reinserts it at 0.
            var items = _ListResource
                .Skip(e.OldStartingIndex - _PositionAjout)
                .ToList();

            items = items.Take(e.OldItems.Count).ToList();

            for (var i = 0; i < e.OldItems.Count; i++)
            {
                // The same index is removed each time because each removal shifts the remaining
                // items down.
                _ListResource.RemoveAt(e.OldStartingIndex - _PositionAjout);
            }

            for (var i = 0; i < items.Count; i++)
            {
                _ListResource.Insert(e.NewStartingIndex + i - _PositionAjout, items[i]);
            }
        }
    }
}
