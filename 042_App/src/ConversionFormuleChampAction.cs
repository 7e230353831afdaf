/*
 * Undoably converts a calculated field's formula to another field type. The source type is read
 * from the formula when the action is built, so undo converts back to that type. Do and undo both
 * call ConvertisseurFormuleVM in VISU execution mode. Only when it reports success do they refresh
 * the formula properties and the field display properties of the multi-field view model.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;


internal sealed class ConversionFormuleChampAction : UndoRedoBase
{
   private readonly MyKernel.BI.BI.Interface.IGestionnaireChamp _Modele;
   private readonly ProprieteMultiChampsVM ProprieteVM;
   private readonly IProprieteChampCalculedVM<MyKernel.BI.BI.Classe.Champ> _Formule;
   private readonly EnumChamp _TypeCible;
   private readonly EnumChamp _TypeSource;

   internal ConversionFormuleChampAction(IProprieteChampCalculedVM<MyKernel.BI.BI.Classe.Champ> formule, EnumChamp type,
                               MyKernel.BI.BI.Interface.IGestionnaireChamp modele, ProprieteMultiChampsVM p_ProprieteMultiChampsVM)
   {
      this._Formule = formule;
      this._TypeCible = type;
      this._TypeSource = TypeComposeChampVMHelper.ConvertTypeToBI(formule.Type);
      this._Modele = modele;
      this.ProprieteVM = p_ProprieteMultiChampsVM;
   }

   protected override void InternalDo()
   {
      // On failure the view model is not refreshed, and the action still returns normally.
      if (!ConvertisseurFormuleVM.ChangerFormuleEnFonctionType(_Formule, _TypeCible, _Modele, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.VISU).IsOperationReussie)
      {
         return;
      }

      this.ProprieteVM.RefreshFormuleProperties();

      this.ProprieteVM.RaiseChampDisplayProperties();
   }

   protected override void InternalUnDo()
   {
      if (!ConvertisseurFormuleVM.ChangerFormuleEnFonctionType(_Formule, _TypeSource, _Modele, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.VISU).IsOperationReussie)
      {
         return;
      }

      this.ProprieteVM.RefreshFormuleProperties();

      this.ProprieteVM.RaiseChampDisplayProperties();
   }

   protected override bool InternalIsUtile()
   {
      // When the target equals the formula's type at construction, the action reports itself as
      // not useful, since converting would change nothing.
      return _TypeSource != _TypeCible;
   }

   public override string GetLibelle()
   {
      return Traduction.rs_ConversionFormuleChamp;
   }
}
