using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// The file's destination fields are put in order by dragging them in their list: the selected fields are dragged
    /// and dropped back at the index where they land, unless the configuration is locked.
    /// </summary>
    public abstract partial class ConfigurationFichierBaseVM : IDroppablePreview<ChampBaseLocalBaseVM>, IConteneurDraggable<ChampBaseLocalBaseVM>
    {
        public Point LastPositionConnue { get; set; }

        public ISelecteur<ChampBaseLocalBaseVM> Selecteur => _SelecteurChampDestination;

        public bool IsAllowDrag(object objet) => !IsVerrouilled && GetChampsDeplaces(objet).Any();

        public void FinaliserDrag() { }

        public void SetReceveur(object objet) { }

        public bool IsReceveurGroupe(object objet) => false;

        public DragDropEffects IsAllowDrop(object objet) =>
            !IsVerrouilled && GetChampsDeplaces(objet).Any() ? DragDropEffects.Move : DragDropEffects.None;

        public DragDropEffects IsAllowDrop(ChampBaseLocalBaseVM objetADropper) => IsAllowDrop((object)objetADropper);

        /// <summary>
        /// The dragged fields keep their order and take the drop's place.
        /// </summary>
        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            foreach (var champ in GetChampsDeplaces(objet))
            {
                int ancienIndex = ChampsDestinations.IndexOf(champ);
                int nouvelIndex = Math.Min(ancienIndex < index ? index - 1 : index, ChampsDestinations.Count - 1);
                ChampsDestinations.Move(ancienIndex, nouvelIndex);
                index = nouvelIndex + 1;
            }
        }

        public void Dropper(ChampBaseLocalBaseVM objet, int index, IConteneurDraggable draggable) => Dropper((object)objet, index, draggable);

        /// <summary>
        /// The dragged fields (one, or the selection's list) that are in the destination list.
        /// </summary>
        private List<ChampBaseLocalBaseVM> GetChampsDeplaces(object objet) =>
            (objet is IList liste ? liste.OfType<ChampBaseLocalBaseVM>() : new[] { objet as ChampBaseLocalBaseVM })
            .Where(champ => champ != null && ChampsDestinations.Contains(champ)).ToList();
    }
}
