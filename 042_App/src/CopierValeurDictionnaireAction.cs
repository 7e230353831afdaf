using MyData.BI.Classe;
using MyData.BI.MyEnum;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;


/// <summary>
/// Undo step that copies a saved dictionary value into the project dictionary entry under _Key.
/// </summary>
internal sealed class CopierValeurDictionnaireAction<T> : UndoRedoBase, IActionUpdatable<T>
{
   private readonly string _Key;
   private readonly EnumTypeModifictation _TypeModification;
   private readonly ProjetDataDC _ProjetDataVM;

   private readonly ValeurDictionnaire _OldContent;
   private readonly ValeurDictionnaire _NewContent;

   protected override void InternalDo()
   {
      // The entry for _Key must already exist, because the indexer is read and not assigned. Copy
      // writes into the existing object, so anything holding a reference to it sees the new value.
      _ProjetDataVM.ObjetBinded.Dictionnaire[_Key].Copy(_NewContent, CopyArgs.Defaut);
   }

   protected override void InternalUnDo()
   {
      _ProjetDataVM.ObjetBinded.Dictionnaire[_Key].Copy(_OldContent, CopyArgs.Defaut);
   }

   protected override bool InternalIsUtile()
   {
      return true;
   }

   public override string GetLibelle()
   {
      // This step has no label of its own.
      return string.Empty;
   }
}
