/*
 * Undoable removal of a condition from a construction group. Do removes the condition from both
 * the view-model list and the bound object's conditions. Undo reinserts both at the position
 * captured at construction. Each direction refreshes the condition header and rechecks the rules
 * of the group and its diffusion.
 */
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele;
using MyTranslation.FW;

#region Undo
internal sealed class SupprimerConditionUndoRedo : UndoRedoBase
{
  private readonly ConstructionDiffusionVM _GroupeDiffusion;
  private readonly ConditionMessengerVM _ConditionMessengerVM;
  private readonly int _Position;

  internal SupprimerConditionUndoRedo(ConstructionDiffusionVM groupeDiffusion, ConditionMessengerVM conditionMessengerVM)
  {
    _GroupeDiffusion = groupeDiffusion;
    _ConditionMessengerVM = conditionMessengerVM;
    _Position = _GroupeDiffusion.ConditionsVM.IndexOf(_ConditionMessengerVM);
  }

  protected override void InternalDo()
  {
    _GroupeDiffusion.ConditionsVM.Remove(_ConditionMessengerVM);
    _GroupeDiffusion.ObjetBinded.Conditions.Remove(_ConditionMessengerVM.ObjetBinded);
    _GroupeDiffusion.NotifierHeaderCondition();
    RegleHelper.Verifier(_GroupeDiffusion.Regles);
    RegleHelper.Verifier(_GroupeDiffusion.DiffusionVM.Regles);
  }

  protected override void InternalUnDo()
  {
    _GroupeDiffusion.ConditionsVM.Insert(_Position, _ConditionMessengerVM);
    // The view-model index is reused for the bound list, so both lists must keep conditions in the
    // same order.
    _GroupeDiffusion.ObjetBinded.Conditions.Insert(_Position, _ConditionMessengerVM.ObjetBinded);
    _GroupeDiffusion.NotifierHeaderCondition();
    RegleHelper.Verifier(_GroupeDiffusion.Regles);
    RegleHelper.Verifier(_GroupeDiffusion.DiffusionVM.Regles);
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return Traduction.rs_Supprimer;
  }
}
#endregion
