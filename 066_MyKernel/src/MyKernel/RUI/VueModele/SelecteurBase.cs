/*
 * Base for selection holders that routes untyped ISelectable calls to typed abstract add and
 * remove methods. After each one it raises SelectionChanged, with true for an addition and false
 * for a removal. Deselectionner can switch those events off while it runs, and a finally block
 * restores the flag even if InterneDeselectionner throws.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele;

public abstract class SelecteurBase<T> : VueModeleBase, ISelecteur<T> where T : ISelectable
{
    #region Constructeur
    protected SelecteurBase()
    {
    }
    #endregion

    #region Events
    public event EventHandler<SelectionEventArgs>? SelectionChanged;
    #endregion

    private bool _isSendingEvents = true;

    #region Méthodes
    public abstract void AjouterSelection(T item);

    public void AjouterSelection(ISelectable item)
    {
        // The cast throws InvalidCastException when item is not a T, before any event is raised.
        AjouterSelection((T)item);

        if (_isSendingEvents)
            SelectionChanged?.Invoke(this, new(item, true));
    }

    public abstract void RetirerSelection(T item);

    public void RetirerSelection(ISelectable item)
    {
        RetirerSelection((T)item);

        if (_isSendingEvents)
            SelectionChanged?.Invoke(this, new(item, false));
    }

    public void Deselectionner(bool isEnvoyerEvenements = true)
    {
        // The previous value is saved, so a nested call restores the outer caller's setting, not
        // simply true.
        var initialValue = _isSendingEvents;
        try
        {
            _isSendingEvents = isEnvoyerEvenements;
            InterneDeselectionner();
        }
        finally
        {
            _isSendingEvents = initialValue;
        }
    }

    protected abstract void InterneDeselectionner();
    public abstract void Deselectionner(ISelectable itemAIgnorer);
    #endregion
}
