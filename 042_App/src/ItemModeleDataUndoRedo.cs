/*
 * Groups one DefaultDestinationUndo for each model item found under a connection item. This step's
 * own Do and UnDo are empty, so all the work is done by those sub-actions, added in enumeration
 * order.
 */
using System.Linq;
using App.Views;
using MyData.RUI.VueModele;

internal sealed class ItemModeleDataUndoRedo : MyKernel.RUI.UndoRedo.UndoRedoBase
{
   public ItemModeleDataUndoRedo(ConnexionItemVM connexionItemVM)
   {
      // OfType skips items that are not ItemModeleDataVM; if none match, no sub-action is added.
      foreach (ItemModeleDataVM itemModele in ItemProjetHelper2.EnumererItems(connexionItemVM).OfType<ItemModeleDataVM>())
      {
         AddSousAction(new DefaultDestinationUndo(itemModele));
      }
   }

   #region Methods

   protected override void InternalDo()
   {
   }

   protected override void InternalUnDo()
   {
   }

   //*******************************************************************
   protected override bool InternalIsUtile()
   {
      return false;
   }

   //*******************************************************************
   public override string GetLibelle()
   {
      return string.Empty;
   }

   #endregion Methods
}
