/*
 * Decides the drag-and-drop behaviour of the project view model. Dragged lists are checked item by
 * item, and a hierarchy goes to CanDragHierarchie. Drops are only accepted as lists, which are
 * filtered to project items and passed to typed overloads of IsAllowDrop and Dropper.
 */
using App.Views;
using MyData.BI.Classe;
using MyData.BI.MyEnum;
using MyData.RUI.Vue.FluentUI;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.BI.Donnee.CData.Interface;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.System;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;
using System.Linq;
using System.ServiceModel;
using System.Windows;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>
    {
        #region Propriete service
        /// <summary>
        /// Per-item drag rule. Null is refused. A model item is refused if its commercial licence
        /// is invalid or it depends on itself. A connection is refused if any descendant model
        /// fails those tests, and a folder if any descendant model depends on itself. Any other
        /// item passes when it is unlocked or the logged-in user has public rights.
        /// </summary>
        private bool OnHierarchieSelectionChanged(IItemProjetVM<ItemProjetBase> e)
        {
            switch (e)
            {
                case null:
                case ItemModeleDataVM modele when modele.ItemExtensionVM.IsLicenceCommercialeInvalide || modele.IsAutoDependance():
                case ConnexionItemVM connexion when ItemProjetHelper2.GetDescendants(connexion).OfType<ItemModeleDataVM>().Any(p => p.ItemExtensionVM.IsLicenceCommercialeInvalide || p.IsAutoDependance()):
                case DossierPresenter dossier when ItemProjetHelper2.GetDescendants(dossier).OfType<ItemModeleDataVM>().Any(p => p.IsAutoDependance()):
                    return false;
                default:
                    return !((IPartageVM)e).IsVerrouilled || DroitChecker.IsDroitPublic(((IPartageVM)e).DroitUtilisateurLogued);
            }
        }
        public bool IsAllowDrag(object objet)
        {
            // Elements that are not project items are dropped by OfType, and an empty list passes
            // because All is true on no elements.
            if (objet is IList liste)
                return liste.OfType<IItemProjetVM<ItemProjetBase>>().All(OnHierarchieSelectionChanged);
            else if (objet is HierarchieVM hierarchie)
                return CanDragHierarchie(hierarchie);
            // Anything that is neither a list nor a hierarchy cannot be dragged.
            return false;
        }
        public DragDropEffects IsAllowDrop(object objet)
        {
            return objet is IList liste ? IsAllowDrop(liste.OfType<IItemProjetVM<ItemProjetBase>>().ToList()) : DragDropEffects.None;
        }

        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            // Dropper checks IsAllowDrop again, so it does nothing when the drop effect is None.
            if (IsAllowDrop(objet) == DragDropEffects.None) return;
            if (objet is IList liste)
                Dropper(liste.OfType<IItemProjetVM<ItemProjetBase>>().ToList(), index, draggable);
        }

        /// <summary>
        /// Only folder view models can receive a group.
        /// </summary>
        public bool IsReceveurGroupe(object objet) => objet is IDossierVM;
        #endregion
    }
}
