/*
 * Undoable addition of a view model to a non-generic list at a given position. Undo removes it
 * again, and the label can include the item's name.
 */
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyKernel.RUI.VueModele;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MyKernel.RUI.UndoRedo
{
  public sealed class Copier<TCible> : UndoRedoBase where TCible : IVueModeleBase
  {
    #region Fields

    private readonly TCible _Cible;
    private readonly IList _ListCible;
    private readonly int _IndexCible;
    private readonly string _LibelleUndoRedo;

    #endregion Fields

    #region Constructeurs

    public Copier(TCible cible, IList listCible, int indexCible, string libelleUndoRedo)
    {
      _Cible = cible;
      _ListCible = listCible;
      _IndexCible = indexCible;
      _LibelleUndoRedo = libelleUndoRedo;
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      // An index of -1 appends.
      if (_IndexCible == -1)
      {
        _ListCible.Add(_Cible);
      }
      else
      {
        // An index past the end also appends. Example: count 3 with index 5 appends; count 3 with
        // index 3 inserts at position 3, which is the same place.
        if (_ListCible.Count < _IndexCible)
        {
          _ListCible.Add(_Cible);
        }
        else
        {
          _ListCible.Insert(_IndexCible, _Cible);
        }
      }
    }

    protected override void InternalUnDo()
    {
      _ListCible.Remove(_Cible);
    }

    protected override bool InternalIsUtile()
    {
      return true;
    }

    public override string GetLibelle()
    {
      // The label is used as a format with the item's name only when it contains the translated
      // name text, compared without regard to case, and the target implements INom.
      if (_LibelleUndoRedo.Contains(MyTranslation.FW.Traduction.ks_Nom, StringComparison.OrdinalIgnoreCase) && _Cible is INom rvm)
      {
        return string.Format(_LibelleUndoRedo, rvm.Nom);
      }

      return _LibelleUndoRedo;
    }

    #endregion Methods
  }
}
