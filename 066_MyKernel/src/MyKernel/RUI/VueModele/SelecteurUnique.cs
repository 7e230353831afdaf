/*
 * Holds at most one selected item and keeps each item's IsSelected flag in step with it. Setting
 * SelectedItem clears the old item's flag, sets the new one's, then raises a change notification.
 * Adding an item replaces the current one; removing clears it only if it is the current one.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System.Diagnostics;

namespace MyKernel.RUI.VueModele;

[DebuggerDisplay("SelecteurUnique {_Tag}, Item = {SelectedItem}")]
public sealed class SelecteurUnique<T> : SelecteurBase<T>, ISelecteurUnique where T : class, ISelectable
{
    #region Attributs privés
    private readonly string _tag;
    private T? _selectedItem;
    private static readonly string _selectedItemName = ReflexionHelper<SelecteurUnique<T>>.GetNomMembreAvecAjout(_ => _.SelectedItem);
    #endregion

    #region Constructeur
    public SelecteurUnique(string tag = "")
    {
        _tag = tag;
    }
    #endregion

    #region Propriétés
    public T? SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Reference comparison; assigning the current item again returns early, with no flag
            // writes and no notification.
            if(_selectedItem == value) return;

            // Flags are read before writing, so nothing is written when they already match.
            if (_selectedItem is not null && _selectedItem.IsSelected)
            {
                _selectedItem.IsSelected = false;
            }

            _selectedItem = value;

            if (_selectedItem is not null && !_selectedItem.IsSelected)
            {
                _selectedItem.IsSelected = true;
            }

            OnPropertyChanged(_selectedItemName);
        }
    }
    #endregion

    #region Méthodes
    public override void AjouterSelection(T item)
    {
        SelectedItem = item;
    }

    public override void RetirerSelection(T item)
    {
        if (SelectedItem == item)
        {
            SelectedItem = null;
        }
    }

    protected override void InterneDeselectionner()
    {
        // Only the flag is cleared here; SelectedItem itself is not reset.
        if (SelectedItem is not null)
        {
            SelectedItem.IsSelected = false;
        }
    }

    public override void Deselectionner(ISelectable itemAIgnorer)
    {
        // When the current item is the one to ignore, nothing happens; otherwise the base
        // Deselectionner runs with events on.
        if (SelectedItem != itemAIgnorer)
        {
            Deselectionner();
        }
    }
#endregion

#region Implémentation de ISelecteurUnique
    object? GalroVik.RUI.VueModele.Interface.ISelecteurUnique.SelectedItem => SelectedItem;

    /// <summary>
    /// Example: tag "X" and no selected item gives "X - ".
    /// </summary>
    public override string ToString() => $"{_tag} - {SelectedItem}";
    #endregion
}
