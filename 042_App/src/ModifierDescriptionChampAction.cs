/*
 * Updatable undo action for a model field's description text. The string base class reaches the
 * field only through SetPropriete and GetPropriete. GetActionModifierProprieteChampData builds
 * another action of this same type from the given field, values and flags.
 */
using MyData.BI.MyEnum;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class ModifierDescriptionChampAction : UpdatableValueAction<string>
{
   public ModifierDescriptionChampAction(IChampModeleVM p_Champ, string p_NewValeur, string p_OldValeur, string p_DzProp, ConstructionModeleVM p_Item, bool p_IsReverseXml) : base(p_Champ, p_NewValeur, p_OldValeur, p_DzProp, p_Item)
   {
      GestionDW(p_IsReverseXml, true);
   }

   protected override void SetPropriete(string p_NewValeur)
   {
      this._Champ.Description = p_NewValeur;
   }

   protected override string GetPropriete()
   {
      return this._Champ.Description;
   }

   protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM p_Champ, string p_NewValeur, string p_OldValeur, string p_DzProp, ConstructionModeleVM p_Item, bool p_IsReverseXml)
   {
      return new ModifierDescriptionChampAction(p_Champ, p_NewValeur, p_OldValeur, p_DzProp, p_Item, p_IsReverseXml);
   }
}
