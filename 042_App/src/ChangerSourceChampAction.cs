/*
 * Records, as one undoable step, a change of the source field that a destination field view model
 * is bound to. The constructor takes a snapshot of the current source. Through the multi-field
 * property view model, it also builds a type-change sub-action that converts the destination to
 * the new source's type, and attaches it only when one is returned. Do and undo both call
 * ChangeChampSource with the new or the old source, then raise the same simple-property
 * notification on the project data.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed partial class ChangerSourceChampAction : UndoRedoBase
{
   private readonly ConstructionModeleVM _ConstruireModeleVM;
   private readonly ChampDestinationVM _ChampDestinationVM;
   private readonly MyKernel.BI.BI.Classe.Champ _NewSource;
   private readonly MyKernel.BI.BI.Classe.Champ _OldSource;

   public ChangerSourceChampAction(ConstructionModeleVM p_ConstruireModeleVM, ChampDestinationVM p_ChampDestinationVM,
      MyKernel.BI.BI.Classe.Champ p_NewSource)
   {
      this._ConstruireModeleVM = p_ConstruireModeleVM;
      this._ChampDestinationVM = p_ChampDestinationVM;
      _NewSource = p_NewSource;
      // Read before anything changes, so undo can put back the source the destination had when the
      // action was built.
      _OldSource = p_ChampDestinationVM.ObjetBinded.ChampSource;

      var actionConversion = p_ConstruireModeleVM.ProprieteMultiChamps.CreateTypeChangeUndo(
               new System.Collections.Generic.List<ChampDestinationVM>() { _ChampDestinationVM },
               MyKernel.RUI.VueModele.Helper.TypeComposeChampVMHelper.ConvertTypeToVM(_NewSource.Type, _NewSource.ReferentielLocalisation),
               _ChampDestinationVM.Type,
               false,
               true,
               null);

      // A null result means no type conversion was produced, so the action then changes only the
      // source.
      if (actionConversion != null)
      {
         this.AddSousAction(actionConversion);
      }
   }

   protected override void InternalDo()
   {
      ChangeChampSource(_NewSource);

      _ConstruireModeleVM.ItemModeleDataVM.ProjetDataDC
                                          .BeforeSimplePropertyChanged(_ConstruireModeleVM.ItemModeleDataVM,
                                                                       _ChampDestinationVM.ObjetBinded,
                                                                       MyKernel.BI.BI.MyEnum.EnumActionDeMiseAJour.CONVERTION_FORMULE_CHAMP_RAPIDE);
   }

   protected override void InternalUnDo()
   {
      ChangeChampSource(_OldSource);

      _ConstruireModeleVM.ItemModeleDataVM.ProjetDataDC
                                          .BeforeSimplePropertyChanged(_ConstruireModeleVM.ItemModeleDataVM,
                                                                       _ChampDestinationVM.ObjetBinded,
                                                                       MyKernel.BI.BI.MyEnum.EnumActionDeMiseAJour.CONVERTION_FORMULE_CHAMP_RAPIDE);
   }

   protected override bool InternalIsUtile()
   {
      return true;
   }

   public override string GetLibelle()
   {
      return string.Format(Traduction.rs_ChangerSourceDuChamp, _ChampDestinationVM.Nom);
   }
}
