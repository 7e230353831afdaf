using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyException.FW.Classe;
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
        /// with -1) of the list or of the group; one undo step holds them all.
        /// </summary>
        internal void AjouterChampsTable(IList<ChampTableVM> champsTable, int index, ChampGroupeDestinationVM groupe)
        {
            if (champsTable.Count == 0) return;
            var actions = new List<UndoRedoBase>();
            var modele = _constructionModele.ObjetBinded;
            foreach (ChampTableVM champTable in champsTable)
            {
                Champ source = champTable.ObjetBinded;
                Champ champ = _constructionModele.CreerChampDepuisTable(source.Nom, source.NomSQL, champTable);
                int position = index < 0 ? -1 : index++;
                actions.Add(new UndoRedoGenerique<bool>(false, true, isAjoute =>
                {
                    if (isAjoute) modele.AjouterChampBase(champ, groupe?.ObjetBinded, position);
                    else modele.RetirerChampBase(champ);
                    _constructionModele.RechargerChampsDestinations();
                    return RetourAvecErreur.OperationReussie;
                }));
            }
            _constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new UndoRedoComposite(actions));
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
        /// Moves the fields in the model to the index, or into the group under the pointer; one
        /// undo step puts them back where they were.
        /// </summary>
        internal void DeplacerChamps(IList<ChampBaseDestinationBaseVM> champs, int index, ChampGroupeDestinationVM groupe)
        {
            if (champs.Count == 0) return;
            var modele = _constructionModele.ObjetBinded;
            List<ChampBase> avant = modele.ChampDestinations.ToList();
            List<ChampBase> deplaces = champs.Select(c => c.ObjetBinded).ToList();
            var actions = new List<UndoRedoBase>
            {
                new UndoRedoGenerique<bool>(false, true, isDeplace =>
                {
                    if (isDeplace)
                    {
                        int position = index;
                        foreach (ChampBase champ in deplaces)
                        {
                            modele.RetirerChampBase(champ);
                            modele.AjouterChampBase(champ, groupe?.ObjetBinded, position < 0 ? -1 : position++);
                        }
                    }
                    else
                    {
                        foreach (ChampBase champ in deplaces) modele.RetirerChampBase(champ);
                        foreach (ChampBase champ in deplaces) modele.AjouterChampBase(champ, null, avant.IndexOf(champ));
                    }
                    _constructionModele.RechargerChampsDestinations();
                    return RetourAvecErreur.OperationReussie;
                }),
            };
            _constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new UndoRedoComposite(actions));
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
