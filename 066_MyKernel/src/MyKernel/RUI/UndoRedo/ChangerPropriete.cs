/*
 * Undoable change of one property on a view model, applied through a setter delegate with the
 * stored old or new value. Consecutive changes to the same object through the same setter can
 * merge into one entry when the flag allows it.
 */
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MyKernel.RUI.UndoRedo
{
  public class ChangerPropriete<T, U> : UndoRedoBase where T : class, IVueModeleBase
  {
    #region Fields

    private readonly T _Objet;

    private readonly Action<T, U> _SetPropriete;
    private readonly U _OldValue;
    private readonly bool _IsFusionnable;
    private U _NewValue;
    private string _Texte;

    #endregion Fields

    #region Constructeurs

    public ChangerPropriete(T objet, Action<T, U> setPropriete, U oldValue, U newValue, string texte, bool isFusionnable = false)
    {
      _Objet = objet;
      _SetPropriete = setPropriete;
      _OldValue = oldValue;
      _NewValue = newValue;
      _Texte = texte;
      _IsFusionnable = isFusionnable;
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      _SetPropriete.Invoke(_Objet, _NewValue);
    }

    protected override void InternalUnDo()
    {
      _SetPropriete.Invoke(_Objet, _OldValue);
    }

    public override string GetLibelle()
    {
      return _Texte;
    }

    /// <summary>
    /// For list values, a change counts when the counts differ or when an element of the new list
    /// is missing from the old one. Example: old [a, b] and new [b, a] count as no change. When
    /// both values are null, it is no change.
    /// </summary>
    protected override bool InternalIsUtile()
    {
      if (_OldValue is IList old && _NewValue is IList New)
      {
        if (old.Count != New.Count)
        {
          return true;
        }
        else
        {
          foreach (var item in New)
          {
            if (!old.Contains(item))
            {
              return true;
            }
          }
          return false;
        }
      }
      else if (_OldValue is not null)
      {
        return !_OldValue.Equals(_NewValue);
      }

      return _NewValue is not null;
    }

    /// <summary>
    /// Merging needs the flag on this entry, the same object reference and an equal setter
    /// delegate; the incoming entry's flag is not checked.
    /// </summary>
    public override bool IsFusionnable(UndoRedoBase undoredo)
    {
      if (_IsFusionnable && undoredo is ChangerPropriete<T, U> undo)
      {
        return _IsFusionnable && ReferenceEquals(_Objet, undo._Objet) && _SetPropriete.Equals(undo._SetPropriete);
      }
      return false;
    }

    /// <summary>
    /// The entry keeps its own old value and takes the newer value and label. Example: typing "a"
    /// then "ab" leaves old "" and new "ab", so one undo goes back to "".
    /// </summary>
    public override void Fusionner(UndoRedoBase undoredo)
    {
      if (undoredo is ChangerPropriete<T, U> undo)
      {
        _NewValue = undo._NewValue;
        _Texte = undo.GetLibelle();
      }
      base.Fusionner(undoredo);
    }

    #endregion Methods
  }
}
