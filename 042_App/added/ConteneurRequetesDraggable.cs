using System.Collections;
using System.Linq;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model's query list, dragged and dropped onto itself: a query dropped at another place moves there (one undo step).
    /// </summary>
    internal sealed class ConteneurRequetesDraggable : IConteneurDraggable<RequeteVM>, IConteneurDroppable
    {
        private readonly ConstructionModeleVM _constructionModele;

        internal ConteneurRequetesDraggable(ConstructionModeleVM constructionModele)
        {
            _constructionModele = constructionModele;
        }

        public ISelecteur<RequeteVM> Selecteur => _constructionModele.GetSelecteurRequetes();

        private static RequeteVM GetRequete(object objet) => objet as RequeteVM ?? (objet as IList)?.OfType<RequeteVM>().FirstOrDefault();

        public bool IsAllowDrag(object objet) => !_constructionModele.IsVerrouilled && GetRequete(objet) != null;

        public void FinaliserDrag()
        {
        }

        public DragDropEffects IsAllowDrop(object objet) =>
            !_constructionModele.IsVerrouilled && GetRequete(objet) is RequeteVM requete && _constructionModele.Requetes.Contains(requete) ? DragDropEffects.Move : DragDropEffects.None;

        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            if (IsAllowDrop(objet) == DragDropEffects.None)
                return;
            RequeteVM requete = GetRequete(objet);
            int ancienIndex = _constructionModele.Requetes.IndexOf(requete);
            int nouvelIndex = index > ancienIndex ? index - 1 : index;
            nouvelIndex = System.Math.Clamp(nouvelIndex, 0, _constructionModele.Requetes.Count - 1);
            if (nouvelIndex != ancienIndex)
                _constructionModele.GetUndoRedo().AjouterEtDo(new MoveRequeteAction(_constructionModele, requete, ancienIndex, nouvelIndex));
        }

        public bool IsReceveurGroupe(object objet) => false;
    }
}
