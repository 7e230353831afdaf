/*
 * Keeps an observable list of selected items for multi-selection, where adding skips items already
 * present. Deselecting does not remove items directly; it sets IsSelected false on each one. It
 * loops over a copy of the list, so the loop still works if clearing IsSelected leads to changes
 * in SelectedItems.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.RUI.VueModele;

[DebuggerDisplay("SelecteurMultiple {_Tag}, Items = {SelectedItems.Count}")]
public sealed class SelecteurMultiple<T> : SelecteurBase<T>, ISelecteurMultiple where T : class, ISelectable
{
    #region Attributs
    private readonly string _tag;
    private readonly ObservableCollection<T> _selectedItems;
    #endregion

    public SelecteurMultiple(string tag = "")
    {
        _selectedItems = new ObservableCollection<T>();
        _tag = tag;
    }

    public ObservableCollection<T> SelectedItems => _selectedItems;

    IList ISelecteurMultiple.SelectedItems => _selectedItems;

    public override void AjouterSelection(T item)
    {
        var newItem = item;

        // Contains uses T's default equality, so an item equal to one already held is not added a
        // second time.
        if (!SelectedItems.Contains(newItem))
        {
            SelectedItems.Add(newItem);
        }
    }

    public override void RetirerSelection(T item)
    {
        // Remove simply returns false when the item is not present.
        SelectedItems.Remove(item);
    }

    protected override void InterneDeselectionner()
    {
        foreach (var selectedItem in SelectedItems.ToList())
        {
            selectedItem.IsSelected = false;
        }
    }

    public override void Deselectionner(ISelectable itemAIgnorer)
    {
        // The != comparison is between references, so only that exact instance is skipped.
        foreach (var selectedItem in SelectedItems.Where(_ => _ != itemAIgnorer).ToList())
        {
            selectedItem.IsSelected = false;
        }
    }
}
