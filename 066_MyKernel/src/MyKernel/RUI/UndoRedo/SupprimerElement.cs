/*
 * Undoable removal from a list. Do deselects the element and removes it; Undo reinserts it at its
 * former position and selects it again.
 */
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;

namespace MyKernel.RUI.UndoRedo
{
  public class SupprimerElement<T> : UndoRedoBase
  {
    #region Fields

    private readonly IList<T> _Liste;
    private readonly T _Element;
    protected readonly int _IndexElement;
    private readonly string _Texte;

    #endregion Fields

    #region Constructeurs

    public SupprimerElement(IList<T> liste, T element, string texte)
    {
      _Liste = liste;
      _Element = element;
      // The position is captured at construction, before Do runs, so the entry must be built while
      // the element is still in the list.
      _IndexElement = _Liste.IndexOf(_Element);
      _Texte = texte;
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      if (_Element is ISelectable selectable)
      {
        selectable.IsSelected = false;
      }
      // Removal is by equality, not by the stored index.
      _Liste.Remove(_Element);
    }

    protected override void InternalUnDo()
    {
      _Liste.Insert(_IndexElement, _Element);

      if (_Element is ISelectable selectable)
      {
        selectable.IsSelected = true;
      }
    }

    protected override bool InternalIsUtile()
    {
      // A removal always counts as a change worth recording.
      return true;
    }

    public override string GetLibelle()
    {
      return _Texte;
    }

    #endregion Methods
  }
}
