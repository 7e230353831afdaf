/*
 * Undoable action that opens a model in the project. Do clears the multiple selection, selects the
 * data warehouse or sources tab to match the model, makes the model the project's open model and
 * expands its parents; Undo clears the selection again and restores the previous model and its
 * tab. Consecutive opens of different models merge into one action that keeps the first action's
 * previous model and the latest opened model, so a single undo goes back to where the series
 * started.
 */
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

   internal sealed class OpenModeleUndo : UndoRedoBase
   {
      private readonly ProjetDataDC _Projet;
      private readonly ItemModeleDataVM _ModelePrecedent;
      private readonly SelecteurMultiple<IItemProjetVM<ItemProjetBase>> _Selecteur;
      private ItemModeleDataVM _ModeleOuvert;

      public OpenModeleUndo(ItemModeleDataVM modeleOuvert, ItemModeleDataVM modelePrecedent, SelecteurMultiple<IItemProjetVM<ItemProjetBase>> selecteur, ProjetDataDC projet)
      {
         _ModeleOuvert    = modeleOuvert;
         _ModelePrecedent = modelePrecedent;
         _Projet          = projet;
         _Selecteur       = selecteur;
      }

      /// <summary>
      /// Ouvre le modèle
      /// </summary>
      protected override void InternalDo()
      {
         _Selecteur.Deselectionner(true);

         if (_ModeleOuvert.IsModeleDatawarehouse)
            _Projet.IsOngletDatawareHouseSelected = true;
         else
            _Projet.IsOngletSourcesSelected = true;

         // Reopening the model already open only reselects it and leaves ModeleOuvert on the
         // project untouched.
         if (_ModeleOuvert == _ModelePrecedent)
         {
            _ModeleOuvert.IsSelected = true;
         }
         else
         {
            if (_ModelePrecedent != null)
               _ModelePrecedent.IsSelected = false;

            _Projet.ModeleOuvert     = _ModeleOuvert;
            _ModeleOuvert.IsSelected = true;
         }

         // Expands parents of the project's current open model, which after the else branch is the
         // newly opened one.
         CompositeVMHelper.OuvrirTousLesParents((IMyCompositeVM)_Projet.ModeleOuvert);
      }

      /// <summary>
      /// Revient au modèle précédent
      /// </summary>
      protected override void InternalUnDo()
      {
         _Selecteur.Deselectionner(true);

         // With no previous model, the tab selection is left as it is.
         if (_ModelePrecedent != null && _ModelePrecedent.IsModeleDatawarehouse)
            _Projet.IsOngletDatawareHouseSelected = true;
         else if (_ModelePrecedent != null)
            _Projet.IsOngletSourcesSelected = true;

         // When both references are the same model, undo only reselects it and changes nothing
         // else.
         if (_ModeleOuvert == _ModelePrecedent)
         {
            _ModeleOuvert.IsSelected = true;
            return;
         }

         // With no previous model the project's open model becomes null.
         _ModeleOuvert.IsSelected    = false;
         _Projet.ModeleOuvert        = _ModelePrecedent;
         if (_ModelePrecedent != null)
            _ModelePrecedent.IsSelected = true;
      }

      protected override bool InternalIsUtile()
      {
         // Always kept in the undo history.
         return true;
      }

      public override bool IsFusionnable(UndoRedoBase action)
      {
         OpenModeleUndo autre = action as OpenModeleUndo;
         // Example: an action opening B from A followed by one opening C from B reports true; any
         // other case defers to the base rule.
         if (autre != null && autre._ModeleOuvert != _ModeleOuvert)
            return true;

         return base.IsFusionnable(action);
      }

      public override void Fusionner(UndoRedoBase action)
      {
         OpenModeleUndo autre = action as OpenModeleUndo;
         // Only the opened model is taken from the other action; the previous model stays this
         // action's, so after merging the example above undo returns to A.
         if (autre != null)
            _ModeleOuvert = autre._ModeleOuvert;
      }

      public override string GetLibelle()
      {
         return Traduction.rs_OuvertureModele;
      }
   }
