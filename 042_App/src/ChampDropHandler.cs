/*
 * Lets a single dragged field view model be dropped as a copy to create a filter on that field.
 * The untyped entry points check or cast the payload to a list and hand it to the typed overloads,
 * and the drop goes to the filter manager given to the constructor. LastPositionConnue only stores
 * the position it is given, and SetReceveur ignores its argument.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;

   internal sealed partial class ChampDropHandler : IDroppablePreview<IList<IChampModeleVM>>, IDroppablePreview, IConteneurDroppablePosition, IConteneurDroppable, IConteneurDroppable<IList<IChampModeleVM>>
   {
      private FiltreGestionDataDC _FiltreGestion;
      private Point _LastPositionConnue;

      public ChampDropHandler(FiltreGestionDataDC filtreGestion)
      {
         SetFiltreGestion(filtreGestion);
      }

      public DragDropEffects IsAllowDrop(object donnees)
      {
         IList liste = donnees as IList;
         // Only the first element is type-checked before the whole list is cast, so a list that
         // mixes other items with a leading field view model reaches the typed overload.
         if (liste != null && liste.Count > 0 && liste[0] is IChampModeleVM)
            return IsAllowDrop(liste.Cast<IChampModeleVM>().ToList());

         return DragDropEffects.None;
      }

      public DragDropEffects IsAllowDrop(IList<IChampModeleVM> champs)
      {
         // Exactly one field is accepted: an empty list or a list of two or more returns None, so
         // a multi-field drag is refused.
         if (champs.Count == 1)
            return DragDropEffects.Copy;

         return DragDropEffects.None;
      }

      public void Dropper(object donnees, int position, IConteneurDraggable source)
      {
         if (donnees is IList)
            Dropper(((IList)donnees).Cast<IChampModeleVM>().ToList(), position, source);
      }

      public bool IsReceveurGroupe(object donnees)
      {
         return false;
      }

      /// <summary>
      /// Crée un nouveau filtre sur le champ déposé
      /// </summary>
      public void Dropper(IList<IChampModeleVM> champs, int position, IConteneurDraggable source)
      {
         // Only the first field is used, and position and source are ignored; the field's bound
         // object is handed to the filter manager's new-filter command.
         GetFiltreGestion().NouveauFiltre_Execute(((IVueModeleBase<Champ>)champs.First()).ObjetBinded);
      }

      public Point LastPositionConnue
      {
         get { return _LastPositionConnue; }
         set { _LastPositionConnue = value; }
      }

      public void SetReceveur(object receveur)
      {
      }
   }
