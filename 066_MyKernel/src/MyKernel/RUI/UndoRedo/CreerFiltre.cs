/*
 * Undoable creation of a filter inside a filter group view model. Do adds the filter at the index,
 * reports it to the impact callback as a Modification, then refreshes the filter count. Undo
 * reports a Suppression while the filter is still in the group, removes it, then refreshes the
 * count. Both callbacks are optional.
 */
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.UndoRedo
{
  public sealed class CreerFiltre : UndoRedoBase
  {
    #region Fields

    private readonly FiltreGroupeVM _Parent;
    private readonly int _Index;
    private readonly string _NomChamp;
    private readonly Action? _UpdateNbreFiltres;
    private readonly Action<FiltreBase, EnumActionDeMiseAJour>? _UpdateImpactEtDependance;
    private readonly MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<FiltreBase> _NouveauFiltre;

    #endregion Fields

    #region Constructeurs

    public CreerFiltre(MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<FiltreBase> nouveauFiltre, FiltreGroupeVM parent,
      int index, string nomChamp, Action? updateNbreFiltres,
      Action<FiltreBase, EnumActionDeMiseAJour>? updateImpactEtDependance = null)
    {
      _NouveauFiltre = nouveauFiltre;
      _Parent = parent;
      _Index = index;
      _NomChamp = nomChamp;
      _UpdateNbreFiltres = updateNbreFiltres;
      _UpdateImpactEtDependance = updateImpactEtDependance;
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      _Parent.AjouterFiltre(_NouveauFiltre, _Index);
      _UpdateImpactEtDependance?.Invoke(_NouveauFiltre.ObjetBinded, EnumActionDeMiseAJour.Modification);
      _UpdateNbreFiltres?.Invoke();
    }

    protected override void InternalUnDo()
    {
      // Notification comes before removal so the callback still sees the filter in its group.
      _UpdateImpactEtDependance?.Invoke(_NouveauFiltre.ObjetBinded, EnumActionDeMiseAJour.Suppression);
      _Parent.RemoveFiltre(_NouveauFiltre);
      _UpdateNbreFiltres?.Invoke();
    }

    protected override bool InternalIsUtile()
    {
      return true;
    }

    /// <summary>
    /// The label names the field the filter applies to.
    /// </summary>
    public override string GetLibelle()
    {
      return string.Format(Traduction.rs_NouveauFiltre0, _NomChamp);
    }

    #endregion Methods
  }
}
