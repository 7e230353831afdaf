/*
 * Undoable deletion of a field or group from a tree of view models. The constructor records the
 * list that holds the item and its position. For a field, it also records the other fields whose
 * formulas use it. Do rewrites those formulas, deselects the item, removes it from the tree and
 * from the model. Undo adds it back to the model and the tree at the recorded position, then
 * restores the formulas.
 */
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
  public abstract class SupprimerChampBase<C, G, L> : UndoRedoBase
      where C : class, IMyComposite<C, G, L>, ISelectable, IVueModeleBase<ChampBase>, INom
      where G : class, IMyGroupe<C, G, L>
      where L : class, IReadOnlyList<C>, IList<C>
  {
    #region Fields

    /// <summary>
    /// The parent's child list, or the main tree for an item without a parent.
    /// </summary>
    private readonly L? _EnfantDuParent;
    private readonly L _ArbrePrincipal;
    private readonly IChampOwner _GenerateurIdentifiant;
    private readonly C _ChampASupprimer;
    private readonly IModeleEtTableDW? _Modele;
    /// <summary>
    /// Filled only for field view models; it stays null for groups, and Do and Undo read it only
    /// inside the same field check.
    /// </summary>
    private List<Champ>? _ListChampUtilsantChampASupprimer;
    private readonly int _IndexAvantDelete = -1;

    #endregion Fields

    #region Constructeurs

    protected SupprimerChampBase(C champASupprimer, L arbrePrincipal, IChampOwner generateurIdentifiant, IModeleEtTableDW? modele)
    {
      _GenerateurIdentifiant = generateurIdentifiant;
      _ChampASupprimer = champASupprimer;
      _ArbrePrincipal = arbrePrincipal;
      // The position is captured here, before any removal, so Undo can reinsert at the same place.
      _EnfantDuParent = _ChampASupprimer.Parent is not null ? _ChampASupprimer.Parent.Liste : _ArbrePrincipal;
      _Modele = modele;

      if (_EnfantDuParent is not null)
      {
        _IndexAvantDelete = _EnfantDuParent.IndexOf(_ChampASupprimer);
      }

      if (_ChampASupprimer is IChampVM champ)
      {
        TrouverListChampUtilsantChampASupprimer(champ);
      }
    }

    /// <summary>
    /// Retrouver les champs sql utilisants le champ sql à supprimer
    /// </summary>
    private void TrouverListChampUtilsantChampASupprimer(IChampVM champ)
    {
      // Every other field in the tree is asked which fields it uses, and matches are made by
      // identifier. Example: if C = A + B, deleting A records C. The list is fixed at
      // construction.
      _ListChampUtilsantChampASupprimer = new List<Champ>();
      var champListe = _ArbrePrincipal.EnumererArbre<C, G, L>().OfType<IChampVM>();
      foreach (var item in champListe)
      {
        if (item != _ChampASupprimer)
        {
          var champUtilise = new List<Champ>();
          item.ObjetBinded.RemplirChampUtilise(champUtilise, _GenerateurIdentifiant, true);
          if (champUtilise.Any(x => x.Identifiant == champ.ObjetBinded.Identifiant))
          {
            _ListChampUtilsantChampASupprimer.Add(item.ObjetBinded);
          }
        }
      }
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      if (_ChampASupprimer is IChampVM champASupprimerSql)
      {
        foreach (var item in _ListChampUtilsantChampASupprimer!)
        {
          // A transformed field, or one whose source field is found in the model, is replaced in
          // the dependent formulas. Otherwise the reference is replaced by an empty value.
          if (champASupprimerSql.ObjetBinded.IsTransformed)
          {
            item.RemplacerDansFormule(champASupprimerSql.ObjetBinded);
          }
          else
          {
            Champ? champOrigine = null;
            if (champASupprimerSql.ObjetBinded.ChampSource is not null)
            {
              champOrigine = (_Modele as IChampOwner)?.GetChampByIdentifiant<Champ>(champASupprimerSql.ObjetBinded.ChampSource.Identifiant);
            }
            if (champOrigine is not null)
            {
              item.RemplacerDansFormule(champASupprimerSql.ObjetBinded);
            }
            else
            {
              item.RemplacerParVideDansFormule(champASupprimerSql.ObjetBinded);
            }
          }
        }
      }

      // The item is deselected before it leaves the list.
      _ChampASupprimer.IsSelected = false;
      _EnfantDuParent!.Remove(_ChampASupprimer);

      // Removal from the tree comes first, then removal from the model; Undo reverses this order.
      _Modele?.RetirerChampBase(_ChampASupprimer.ObjetBinded);
    }

    protected override void InternalUnDo()
    {
      // The model gets the field back under its own parent at the recorded index.
      _Modele?.AjouterChampBase(_ChampASupprimer.ObjetBinded, _ChampASupprimer.ObjetBinded.Parent, _IndexAvantDelete);

      _EnfantDuParent!.Insert(_IndexAvantDelete, _ChampASupprimer);
      _ChampASupprimer.IsSelected = true;

      if (_ChampASupprimer is IChampVM c)
      {
        foreach (var item in _ListChampUtilsantChampASupprimer!)
        {
          // Formulas are restored only after the field is back in the model and the tree.
          item.RetablirDansFormule(c.ObjetBinded);
        }
      }
    }

    /// <summary>
    /// The deletion counts only when the identifier still resolves through the generator and the
    /// item is still in its list.
    /// </summary>
    protected override bool InternalIsUtile()
    {
      return _ChampASupprimer != null && _GenerateurIdentifiant.GetChampByIdentifiant<ChampBase>(_ChampASupprimer.ObjetBinded.Identifiant) != null && _EnfantDuParent!.Contains(_ChampASupprimer);
    }

    /// <summary>
    /// Field view models get the field message; everything else gets the group message.
    /// </summary>
    public override string GetLibelle()
    {
      if (_ChampASupprimer is IChampVM)
      {
        return string.Format(Traduction.rs_SupprimerChamp, _ChampASupprimer.Nom);
      }

      return string.Format(Traduction.rs_SupprimerGroupe, _ChampASupprimer.Nom);
    }

    #endregion Methods
  }
}
