using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyData.RUI.Vue.Events;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW.MyEnum;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model editor's lists (tables, joins, queries, destination fields), its selectors, its
    /// field creation and the drops of table or destination fields on the field list.
    /// </summary>
    public partial class ConstructionModeleVM
    {
        private object receveur;

        public event EventHandler<ZoomChangeEventArgs> ZoomChange
        {
            add => zoomChangeHandler += value;
            remove => zoomChangeHandler -= value;
        }

        public event EventHandler<ImpressionEventArgs> ImpressionDemanded
        {
            add => impressionHandler += value;
            remove => impressionHandler -= value;
        }

        public ProjetDataDC ProjetDataDC => _ProjetDataDC;

        public bool IsModeleConso => ObjetBinded is ModeleConso;

        public ObservableCollection<TableVM> Tables => tables;

        public ObservableCollection<JointureVM> Jointures => jointures;

        public ObservableCollection<JointureVM> LiensVirtuels => liensVirtuels;

        public MyObservableRequetesCollection Requetes => requetes;

        public ObservableCollection<ChampDestinationVM> ChampsTransformed => champsTransformedList;

        public ObservableCollectionAddRange<ChampBaseDestinationBaseVM> ChampsDestinations => destinationChamps;

        public SelecteurMultiple<ChampBaseDestinationBaseVM> SelecteurChamps => champSelector;

        public SelecteurMultiple<TableVM> SelecteurTables => tableSelector;

        public SelecteurUnique<IFiltreBaseVM> SelecteurFiltres => filtreSelector;

        public ProprieteMultiChampsVM ProprieteMultiChamps => proprieteMultiChamps;

        public FiltreGestionDataDC FiltreGestionWhereData => filtreGestionData;

        public FiltreGestionDataDC FiltreGestionHavingData => filtreGestionDataSecond;

        public DroppableChampManager MyDroppableChampManager => droppableChampManager;

        public DraggableChampManager MyDraggableChampManager => draggableChampManager;

        public ChampSourceHandler SourceChampHandler => sourceChampHandler;

        public ZoneHandler ZoneHandler => zoneHandler;

        /// <summary>The language that formulas of this project are written in.</summary>
        public LangueFormule SelecteurProprieteLangue => new LangueFormule(_ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetLangue());

        public sealed class LangueFormule
        {
            internal LangueFormule(EnumLangue langue) => ObjetBinded = langue;

            public EnumLangue ObjetBinded { get; }
        }

        public ObservableCollection<TableVM> GetTables() => tables;

        public ObservableCollection<TableVM> ListeTablesVM => tables;

        public SelecteurUnique<RequeteVM> SelecteurRequetes => requeteSelector;

        public RequeteVM RequeteSelectionne => requeteSelector.SelectedItem;

        public bool IsModeleFichier => ObjetBinded is ModeleFichier;

        /// <summary>The project tree's item of the model, whose sharing rights the filters check.</summary>
        internal ItemModeleDataVM GetItemProjetDataDC() => itemModeleData;

        internal void NotifyPropertyChanged(string nomPropriete) => OnPropertyChanged(nomPropriete);

        public IEnumerable<TableVM> GetTableVMs() => tables;

        public SelecteurMultiple<JointureVM> GetSelecteurJointures() => jointureSelector;

        public SelecteurUnique<RequeteVM> GetSelecteurRequetes() => requeteSelector;

        internal FileVerificationRule GetRegleVerifier() => regleVerifier;

        /// <summary>
        /// A window of the editor (a field's properties, a join) edits through its own undo
        /// manager, which reports to the project's status bar.
        /// </summary>
        internal UndoRedoManager CreerUndoRedoManager() => new UndoRedoManager(_ProjetDataDC.DataDC);

        #region Fields

        /// <summary>A destination field of the model gets the view model of its kind.</summary>
        internal ChampBaseDestinationBaseVM CreerChampDestinationVM(ChampBase champ)
        {
            if (champ is ChampGroupe groupe)
                return new ChampGroupeDestinationVM(groupe, this, champSelector, ObjetBinded, _ProjetDataDC.ObjetBinded);
            return CreerChampVM((Champ)champ, ObjetBinded, _ProjetDataDC.ObjetBinded);
        }

        /// <summary>The field's view model; a consolidation model makes its own kind.</summary>
        protected virtual ChampDestinationVM CreerChampVM(Champ champ, IGestionnaireChamp gestionnaire, Projet projet)
        {
            return new ChampDestinationVM(champ, this, champSelector, gestionnaire, projet);
        }

        /// <summary>An empty field of the model.</summary>
        protected virtual Champ CreerChamp(IGestionnaireChamp gestionnaire)
        {
            return new Champ(gestionnaire);
        }

        /// <summary>
        /// A destination field made from a table's field: same type, the given names, and the table
        /// field as its source.
        /// </summary>
        protected virtual Champ CreerChamp(string numero, string nom, string nomSql, ChampTableVM champTableVM, bool reserveTableSystem)
        {
            Champ source = champTableVM.ObjetBinded;
            Champ champ = CreerChamp(ObjetBinded);
            champ.Nom = nom;
            champ.NomSQL = nomSql;
            champ.Type = source.Type;
            champ.ChampSource = source;
            return champ;
        }

        internal Champ CreerChampDepuisTable(string nom, string nomSql, ChampTableVM champTableVM) => CreerChamp(null, nom, nomSql, champTableVM, false);

        /// <summary>Names a new field's view model so that the name rules see it.</summary>
        private void InitialiserChampDestination(ChampDestinationVM champ)
        {
            if (!destinationChampsByName.TryGetValue(champ.Nom, out List<ChampBaseDestinationBaseVM> champs))
                destinationChampsByName[champ.Nom] = champs = new List<ChampBaseDestinationBaseVM>();
            champs.Add(champ);
        }

        /// <summary>The transformed fields are listed again from the field tree: the calculated ones.</summary>
        internal void GererListeChampsTransformed()
        {
            champsTransformedList.Clear();
            foreach (ChampDestinationVM champ in destinationChamps.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(ChampDestinationFilter.Instance.EstChampTransforme))
                champsTransformedList.Add(champ);
            RafraichirChampsTransformed();
        }

        /// <summary>The list of transformed fields is shown again after a change.</summary>
        internal void RafraichirChampsTransformed() => OnPropertyChanged(ChampsTransformesPropertyName);

        /// <summary>After fields are added or removed, the model's rules are checked again.</summary>
        internal void SetIsDirty(bool isDirty)
        {
            if (!isDirty) RegleHelper.VerifierAsync(Regles);
        }

        /// <summary>A calculated field joins or leaves the list of transformed fields as its formula changes.</summary>
        internal void EnregistrerChampDestination(ChampDestinationVM champ)
        {
            champ.PropertyChanged += ChampDestination_PropertyChanged;
        }

        private void ChampDestination_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ChampDestinationVM champ = (ChampDestinationVM)sender;
            bool isTransforme = ChampDestinationFilter.Instance.EstChampTransforme(champ);
            if (isTransforme && !champsTransformedList.Contains(champ)) champsTransformedList.Add(champ);
            else if (!isTransforme) champsTransformedList.Remove(champ);
        }

        #endregion

        #region Selection

        private void SelecteurChamps_SelectionChanged(object sender, SelectionEventArgs e) => MettreAJourSelectionChamps(false);

        private void SelecteurTables_SelectionChanged(object sender, SelectionEventArgs e) => MettreAJourSelectionTables(false);

        private void SelecteurJointures_SelectionChanged(object sender, SelectionEventArgs e) => CommandManager.InvalidateRequerySuggested();

        private void SelecteurRequetes_SelectionChanged(object sender, SelectionEventArgs e) => OnPropertyChanged(RequetesPropertyName);

        private void SelecteurFiltres_SelectionChanged(object sender, SelectionEventArgs e) => OnPropertyChanged(FiltresPropertyName);

        /// <summary>The field selection tells the property panel and the commands that read it.</summary>
        private void MettreAJourSelectionChamps(bool isInitialisation)
        {
            OnPropertyChanged(ChampsDestinationsPropertyName);
            if (!isInitialisation) CommandManager.InvalidateRequerySuggested();
        }

        private void MettreAJourSelectionTables(bool isInitialisation)
        {
            OnPropertyChanged(TablesPropertyName);
            if (!isInitialisation) CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Whether the selected fields allow a command: at least one, or exactly one when asked.</summary>
        protected bool BesoinChampsSelectedCanExecute(bool isUnSeul)
        {
            int nombre = champSelector.SelectedItems.Count();
            return !IsVerrouilled && (isUnSeul ? nombre == 1 : nombre > 0);
        }

        protected virtual bool ChangerChampSourceCanExecute() => BesoinChampsSelectedCanExecute(true);

        protected virtual void ChangerChampSourceExecute()
        {
            _ProjetDataDC.ChangerChampSource(champSelector.SelectedItems.OfType<ChampDestinationVM>().First());
        }

        public void UpdateListesFiltres()
        {
            filtreGestionData.UpdateListesFiltresEtVerifier();
            filtreGestionDataSecond.UpdateListesFiltresEtVerifier();
        }

        #endregion

        #region Drop

        public Point LastPositionConnue { get; set; }

        /// <summary>The field under the pointer; a drop on a group puts the fields into it.</summary>
        public void SetReceveur(object objet) => receveur = objet;

        public bool IsReceveurGroupe(object objet) => objet is ChampGroupeDestinationVM;

        public DragDropEffects IsAllowDrop(object objet) => objet switch
        {
            IList<ChampBaseTableBaseVM> champsTable => IsAllowDrop(champsTable),
            IList<ChampBaseDestinationBaseVM> champsDestination => IsAllowDrop(champsDestination),
            _ => DragDropEffects.None,
        };

        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            if (objet is IList<ChampBaseTableBaseVM> champsTable) Dropper(champsTable, index, draggable);
            else if (objet is IList<ChampBaseDestinationBaseVM> champsDestination) Dropper(champsDestination, index, draggable);
        }

        /// <summary>A table's fields are copied into the model, unless it is locked.</summary>
        public DragDropEffects IsAllowDrop(IList<ChampBaseTableBaseVM> objetADropper) =>
            IsVerrouilled || objetADropper.Count == 0 ? DragDropEffects.None : DragDropEffects.Copy;

        /// <summary>The model's own fields are moved inside the list.</summary>
        public DragDropEffects IsAllowDrop(IList<ChampBaseDestinationBaseVM> objetADropper) =>
            IsVerrouilled || objetADropper.Count == 0 ? DragDropEffects.None : DragDropEffects.Move;

        /// <summary>Each table field dropped becomes a destination field at the drop position.</summary>
        public void Dropper(IList<ChampBaseTableBaseVM> objet, int index, IConteneurDraggable draggable)
        {
            droppableChampManager.AjouterChampsTable(objet.OfType<ChampTableVM>().ToList(), index, receveur as ChampGroupeDestinationVM);
            draggable?.FinaliserDrag();
        }

        /// <summary>The dragged destination fields move to the drop position, or into the group under the pointer.</summary>
        public void Dropper(IList<ChampBaseDestinationBaseVM> objet, int index, IConteneurDraggable draggable)
        {
            draggableChampManager.DeplacerChamps(objet, index, receveur as ChampGroupeDestinationVM);
            draggable?.FinaliserDrag();
        }

        #endregion
    }
}
