/*
 * Undoable insertion into a list. Do appends or inserts the element and selects it when it is
 * ISelectable; Undo deselects it and removes it.
 */
using GalroVik.RUI.VueModele.Interface;
using System.Collections.Generic;

namespace MyKernel.RUI.UndoRedo
{
  public class AjouterElement<T> : UndoRedoBase
  {
    #region Fields

    private readonly IList<T> _Liste;
    private readonly T _Element;
    private readonly string _Texte;
    protected readonly int _Index;

    #endregion Fields

    #region Constructeurs

    /// <summary>
    /// An index of -1, the default, means append at the end; any other value is passed to Insert.
    /// </summary>
    public AjouterElement(IList<T> liste, T element, string texte, int index = -1)
    {
      _Liste = liste;
      _Element = element;
      _Texte = texte;
      _Index = index;
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      if (_Index == -1)
      {
        _Liste.Add(_Element);
      }
      else
      {
        _Liste.Insert(_Index, _Element);
      }

      if (_Element is ISelectable selectable)
      {
        selectable.IsSelected = true;
      }
    }

    protected override void InternalUnDo()
    {
      if (_Element is ISelectable selectable)
      {
        selectable.IsSelected = false;
      }
      // Removal is by equality, not by the stored index.
      _Liste.Remove(_Element);
    }

    /// <summary>
    /// An insertion always counts as a change worth recording.
    /// </summary>
    protected override bool InternalIsUtile()
    {
      return true;
    }

    public override string GetLibelle()
    {
      return _Texte;
    }


    # endregion Methods
  }
}
