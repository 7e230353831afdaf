using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The mapping list's drop target: table fields dropped on it become destination fields of the
    /// edited model.
    /// </summary>
    public sealed class DroppableChampManager : IDroppablePreview<IList<ChampBaseTableBaseVM>>
    {
        private readonly ConstructionModeleVM _constructionModele;

        internal DroppableChampManager(ConstructionModeleVM constructionModele)
        {
            _constructionModele = constructionModele;
        }

        public Point LastPositionConnue
        {
            get => _constructionModele.LastPositionConnue;
            set => _constructionModele.LastPositionConnue = value;
        }

        public void SetReceveur(object objet) => _constructionModele.SetReceveur(objet);

        public DragDropEffects IsAllowDrop(object objet) => _constructionModele.IsAllowDrop(objet);

        public void Dropper(object objet, int index, IConteneurDraggable draggable) => _constructionModele.Dropper(objet, index, draggable);

        public bool IsReceveurGroupe(object objet) => _constructionModele.IsReceveurGroupe(objet);

        public DragDropEffects IsAllowDrop(IList<ChampBaseTableBaseVM> objetADropper) => _constructionModele.IsAllowDrop(objetADropper);

        public void Dropper(IList<ChampBaseTableBaseVM> objet, int index, IConteneurDraggable draggable) => _constructionModele.Dropper(objet, index, draggable);

        /// <summary>
        /// Each table field becomes a destination field of the model, at the index (or at the end
        /// with -1) of the list or of the group, through one undo step.
        /// </summary>
        internal void AjouterChampsTable(IList<ChampTableVM> champsTable, int index, ChampGroupeDestinationVM groupe)
        {
            if (champsTable.Count == 0) return;
            List<ChampBaseDestinationBaseVM> champs = champsTable
                .Select(champTable => (ChampBaseDestinationBaseVM)_constructionModele.CreerChampDestinationVM(
                    _constructionModele.CreerChampDepuisTable(champTable.ObjetBinded.Nom, champTable.ObjetBinded.NomSQL, champTable)))
                .ToList();
            _constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new AddChampsToGroupAction(champs, groupe, _constructionModele, index));
        }
    }

    /// <summary>
    /// The destination field list as a drag source: the selected fields are dragged.
    /// </summary>
    public sealed class DraggableChampManager : IConteneurDraggable<ChampBaseDestinationBaseVM>
    {
        private readonly ConstructionModeleVM _constructionModele;

        internal DraggableChampManager(ConstructionModeleVM constructionModele)
        {
            _constructionModele = constructionModele;
        }

        public ISelecteur<ChampBaseDestinationBaseVM> Selecteur => _constructionModele.SelecteurChamps;

        public void FinaliserDrag()
        {
        }

        /// <summary>A locked model's fields are not dragged.</summary>
        public bool IsAllowDrag(object objet) => !_constructionModele.IsVerrouilled && objet is ChampBaseDestinationBaseVM;

        /// <summary>
        /// The fields leave their place and go to the index of the list, or into the group under
        /// the pointer, through one undo step.
        /// </summary>
        internal void DeplacerChamps(IList<ChampBaseDestinationBaseVM> champs, int index, ChampGroupeDestinationVM groupe)
        {
            if (champs.Count == 0) return;
            var modele = _constructionModele.ObjetBinded;
            var retrait = new UndoRedoComposite(champs.Select(champ => (UndoRedoBase)new SupprimerChampDestinationAction(champ, _constructionModele.ChampsDestinations, modele, modele)));
            _constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new GroupDestinationChampsUndo(champs, groupe, _constructionModele, index, retrait));
        }
    }

    /// <summary>
    /// Holds the editor whose source fields it highlights.
    /// </summary>
    public sealed class ChampSourceHandler
    {
        private readonly ConstructionModeleVM _constructionModele;

        internal ChampSourceHandler(ConstructionModeleVM constructionModele)
        {
            _constructionModele = constructionModele;
        }
    }

    /// <summary>
    /// Holds the editor whose mapping zone it follows.
    /// </summary>
    public sealed class ZoneHandler
    {
        private readonly ConstructionModeleVM _constructionModele;

        internal ZoneHandler(ConstructionModeleVM constructionModele)
        {
            _constructionModele = constructionModele;
        }
    }
}
