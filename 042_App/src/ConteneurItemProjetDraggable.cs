/*
 * Acts as a drag source container for project item view models, holding the selector it was given
 * and exposing it through Selecteur.
 */
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele.GestionFiltre;
using GalroVik.RUI.VueModele.ValeurFiltre;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Collections;
using MyKernel.RUI.VueModele.Interface;
using System.Linq;
using System;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;
using MyData.RUI.VueModele.ValeurFiltre;
using MyKernel.RUI.VueModele.ValeurFiltre;
using MyData.RUI.VueModele.Interface;


internal sealed partial class ConteneurItemProjetDraggable : IConteneurDraggable<IItemProjetVM<ItemProjetBase>>, IConteneurDraggable
{
   private readonly ISelecteur<IItemProjetVM<ItemProjetBase>> _Selecteur;

   internal ConteneurItemProjetDraggable(ISelecteur<IItemProjetVM<ItemProjetBase>> p_Selecteur)
   {
      this._Selecteur = p_Selecteur;
   }

   public Boolean IsAllowDrag(Object p_SourceData)
   {
      // A list payload is allowed only when every element passes IsItemDeplacable. Cast throws
      // InvalidCastException if an element is not an IItemProjetVM<ItemProjetBase>, and an empty
      // list is allowed because All returns true on no elements.
      if (p_SourceData is IList v_ListSource)
      {
         return v_ListSource.Cast<IItemProjetVM<ItemProjetBase>>().All(IsItemDeplacable);
      }
      else
      {
         // Any other payload, null included, must be a single project item view model that passes
         // the same check.
         return p_SourceData is IItemProjetVM<ItemProjetBase> v_ProjetData && IsItemDeplacable(v_ProjetData);
      }
   }

   public ISelecteur<IItemProjetVM<ItemProjetBase>> Selecteur => _Selecteur;

   public void FinaliserDrag()
   {
   }
}
