/*
 * Undoably replaces one property of a project dictionary entry. The constructor takes two separate
 * copies of the entry under the key. One is kept as the undo state; the other is edited by
 * UpdateValue and written back by Do, while undo writes the untouched copy back. Since the class
 * implements IActionUpdatable<T>, UpdateValue may run again after construction, and each call
 * overwrites the same property on the new copy.
 */
using MyData.BI.Classe;
using MyData.BI.MyEnum;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;


internal sealed class CopierValeurDictionnaireAction<T> : UndoRedoBase, IActionUpdatable<T>
{
   private readonly string _Key;
   private readonly EnumTypeModifictation _TypeModification;
   private readonly ProjetDataDC _ProjetDataVM;

   private readonly ValeurDictionnaire _OldContent;
   private readonly ValeurDictionnaire _NewContent;

   internal CopierValeurDictionnaireAction(string key, EnumTypeModifictation typeModification, T valeur, ProjetDataDC projetDataVM)
   {
      _Key = key;
      _TypeModification = typeModification;
      _ProjetDataVM = projetDataVM;
      ValeurDictionnaire valeurCourante = projetDataVM.ObjetBinded.Dictionnaire[key];
      _OldContent = new ValeurDictionnaire();
      _OldContent.Copy(valeurCourante, CopyArgs.Defaut);
      _NewContent = new ValeurDictionnaire();
      _NewContent.Copy(valeurCourante, CopyArgs.Defaut);
      UpdateValue(valeur);
   }

   /// <summary>
   /// Sets the property that the modification kind names on the copy that Do applies.
   /// </summary>
   public void UpdateValue(T t)
   {
      // T must match the property for the modification kind, for example string for Libelle. A
      // mismatch throws InvalidCastException from the cast through object, and a kind not listed
      // leaves the new copy unchanged.
      switch (_TypeModification)
      {
         case EnumTypeModifictation.Libelle: _NewContent.Libelle = (string)(object)t; break;
         case EnumTypeModifictation.Qualification: _NewContent.Qualification = (MyKernel.BI.BI.MyEnum.EnumQualification)(object)t; break;
         case EnumTypeModifictation.Description: _NewContent.Description = (string)(object)t; break;
         case EnumTypeModifictation.Masque: _NewContent.Masque = (MyKernel.BI.BI.Classe.MasqueAffichage)(object)t; break;
         case EnumTypeModifictation.Type: _NewContent.Type = (MyKernel.BI.BI.MyEnum.EnumChamp)(object)t; break;
      }
   }

   protected override void InternalDo()
   {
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
      return string.Empty;
   }
}
