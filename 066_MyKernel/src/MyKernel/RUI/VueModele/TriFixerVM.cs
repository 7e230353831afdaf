 /*
  * View model for a fixed sort. It wraps the TriFixer's ValeursTriPersonnalise strings in an
  * observable collection of editable values that share one multi-selector. It also acts as a
  * drag-and-drop container that only reorders those values inside that collection. A drag is
  * accepted for a single value view model or a list of them, and every accepted drop is a Move.
  * Dropper sends a single item or a list to private helpers that work out the target position.
  * GetFileDialogFilter supplies the text-file filter that TriPersonnaliseDC uses for import and
  * export.
  */
 using MyKernel.BI.BI.Classe;
 
 using GalroVik.RUI.VueModele;
 
 using MyKernel.BI.BI.Interface;
 using MyKernel.RUI.Vue.DragAndDropManager;
 using MyKernel.RUI.VueModele.Interface;
 
 using MyTranslation.FW;
 
 using System.Collections;
 using System.Windows;
 using System.Collections.Generic;
 using System.Linq;
 using ICommand = System.Windows.Input.ICommand;
 using GalroVik.RUI.VueModele.Interface;
 
 namespace MyKernel.RUI.VueModele
 {
     public sealed class TriFixerVM
          : TriFixerBaseVM<TriFixer>
          , IConteneurDraggable<ValeurTexteModifiableVM>
     {
         #region Fields
 
         /// <summary>
         /// Created with string.Empty as its argument; it is exposed through Selecteur and shared
         /// by every value in the collection.
         /// </summary>
         private readonly SelecteurMultiple<ValeurTexteModifiableVM>   selecteurMultiValeur;
         private readonly MyObservableValeurTexteCollectionGenerique   valeursTriPersonnalise;
 
         #endregion Fields
 
         #region Constructeur
 
         public TriFixerVM(TriFixer tri)
             : base(tri)
         {
             selecteurMultiValeur    = new SelecteurMultiple<ValeurTexteModifiableVM>(string.Empty);
             // The factory lambda builds a value view model for each string in the business list,
             // and each one is bound to the shared selector.
             valeursTriPersonnalise  = new MyObservableValeurTexteCollectionGenerique(ObjetBinded.ValeursTriPersonnalise, selecteurMultiValeur, (s, sel) => new ValeurTexteModifiableVM(s, sel));
         }
 
         #endregion Constructeur
 
         #region Méthodes
 
         internal static string GetFileDialogFilter()
         {
             // Uses the file-dialog format "description|pattern", so the dialogs list only .txt
             // files under the translated label.
             return $"{Traduction.rs_FichierFixerValeur}|*.txt";
         }
 
         public ISelecteur<ValeurTexteModifiableVM> Selecteur { get => selecteurMultiValeur; }
 
         private MyObservableValeurTexteCollectionGenerique ValeursTriPersonnalise { get => valeursTriPersonnalise; }
 
         public bool IsAllowDrag(object objet)
         {
             if (objet is ValeurTexteModifiableVM vm)
             {
                 return IsAllowDrag(vm);
             }
 
             if (objet is IList liste)
             {
                 // Cast throws InvalidCastException if any element is not a
                 // ValeurTexteModifiableVM. A null element fails the check, and an empty list
                 // returns true, because All on an empty sequence is true.
                 return liste.Cast<ValeurTexteModifiableVM>().All(IsAllowDrag);
             }
 
             return false;
         }
 
         private bool IsAllowDrag(ValeurTexteModifiableVM vm)
         {
             return vm != null;
         }
 
         public void FinaliserDrag()
         {
             // Rien
         }
 
         public DragDropEffects IsAllowDrop(object objet)
         {
             if (objet is ValeurTexteModifiableVM vm)
             {
                 return IsAllowDrop(vm);
             }
 
             // Any IList is accepted for a drop without looking at its elements; Dropper filters
             // them later.
             if (objet is IList)
             {
                 return IsAllowDrop();
             }
 
             return DragDropEffects.None;
         }
 
         public DragDropEffects IsAllowDrop(ValeurTexteModifiableVM objetADropper)
         {
             return DragDropEffects.Move;
         }
 
         private DragDropEffects IsAllowDrop()
         {
             return DragDropEffects.Move;
         }
 
         public void Dropper(object objet, int index, IConteneurDraggable draggable)
         {
             if (objet is ValeurTexteModifiableVM vm)
             {
                 Dropper(vm, index, draggable);
                 return;
             }
 
             if (objet is not IList liste)
             {
                 return;
             }
 
             // OfType drops nulls and any element of another type before the list is reordered.
             Dropper(liste.OfType<ValeurTexteModifiableVM>().ToList(), index);
         }
 
         public bool IsReceveurGroupe(object objet)
         {
             return false;
         }
 
         public void Dropper(ValeurTexteModifiableVM objet, int index, IConteneurDraggable draggable)
         {
             // index is the drop position in the list before the item is removed. When the item
             // sits above that position, removing it shifts the target up by one. Example: in
             // [A,B,C,D], dropping A at 3 gives 2, and remove then insert yields [B,C,A,D].
             // Dropping an item on its own index does nothing.
             int indexReel = ValeursTriPersonnalise.IndexOf(objet);
             if (indexReel < index)
             {
                 index--;
             }
             else if (indexReel == index)
             {
                 return;
             }
 
             ValeursTriPersonnalise.Remove(objet);
             ValeursTriPersonnalise.Insert(index, objet);
         }
 
         private void Dropper(IList<ValeurTexteModifiableVM> liste, int index)
         {
             if (!liste.Any())
             {
                 return;
             }
 
             // Items are placed one after another at index, which then advances, so the dropped
             // items keep their list order. Example: in [A,B,C,D,E], dropping [A,B] at 4 gives
             // [C,D,A,B,E].
             foreach (ValeurTexteModifiableVM item in liste)
             {
                 int indexReel = ValeursTriPersonnalise.IndexOf(item);
                 if (indexReel < index)
                 {
                     index--;
                 }
 
                 // An item already at its target stays where it is, but index still advances for
                 // the next item.
                 if (indexReel != index)
                 {
                     ValeursTriPersonnalise.Remove(item);
                     ValeursTriPersonnalise.Insert(index, item);
                 }
 
                 index++;
             }
         }
 
         #endregion Méthodes
     }
 }
