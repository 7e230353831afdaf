using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using App.Views;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using IxbeRix.RUI.VueModele;
using MyData.RUI.MyPreference;
using MyData.RUI.Vue.Events;
using MyDatabase.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur;
using GalroVik.FW.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model editor's joins, table lists, rule checks and the refreshes that the undo actions ask for.
    /// </summary>
    public partial class ConstructionModeleVM
    {
        private ICommand proprieteJointureLienCommand;

        /// <summary>The bound views read every property again.</summary>
        public void Actualiser(bool isTout)
        {
            OnPropertyChanged(string.Empty);
            if (isTout) CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>The join lists and the join type commands are read again.</summary>
        public void ActualiserJointures()
        {
            OnPropertyChanged(nameof(Jointures));
            OnPropertyChanged(nameof(LiensVirtuels));
            OnPropertyChanged(nameof(AreJointuresSimples));
            OnPropertyChanged(nameof(AreJointuresGauche));
            OnPropertyChanged(nameof(AreJointuresDroite));
            OnPropertyChanged(nameof(AreJointuresTotale));
            CommandManager.InvalidateRequerySuggested();
        }

        public void SupprimerJointureDansBi(JointureVM jointure) => ObjetBinded.RetirerJointure(jointure.ObjetBinded);

        public void SupprimerLienVirtuelDansBi(JointureVM lien) => ObjetBinded.RetirerLienVirtuel(lien.ObjetBinded);

        /// <summary>Joins run on the database only for a model read from tables: a file model has no index to warn about.</summary>
        public bool AfficherAvertissement() => !IsModeleFichier;

        /// <summary>The model is built from the database's tables, not from a file.</summary>
        public bool IsModeTables() => !IsModeleFichier;

        /// <summary>Opens the properties of the given join.</summary>
        public void EncapsulerJointureVM(JointureVM jointure)
        {
            jointureSelector.Deselectionner(null);
            jointureSelector.AjouterSelection(jointure);
            if (ProprieteJointureLienCommand.CanExecute(null)) ProprieteJointureLienCommand.Execute(null);
        }

        /// <summary>Opens the properties window of the one selected join or virtual link.</summary>
        public ICommand ProprieteJointureLienCommand => proprieteJointureLienCommand ??= new DelegateCommand(OuvrirProprieteJointure, () => JointuresVM.Count() == 1);

        private void OuvrirProprieteJointure()
        {
            JointureVM jointure = JointuresVM.First();
            ProprieteJointureDC proprieteJointure = new ProprieteJointureDC(jointure, this, _UndoRedoManagerData, jointure.IsLienVirtuel, IsVerrouilled);
            WindowManager.ShowWindow(new JointurePropertyWindow(proprieteJointure), proprieteJointure, true, true);
        }

        /// <summary>Each join's index rule is checked again.</summary>
        public void TestIndexationJointures()
        {
            foreach (JointureVM jointure in jointures.Concat(liensVirtuels))
                jointure.RegleIndexJointure?.VerifierAsync();
        }

        /// <summary>A destination field's rules, its index's among them, are checked again.</summary>
        public void TestIndexationChamp(ChampBaseDestinationBaseVM champ) => RegleHelper.VerifierAsync(champ.Regles);

        /// <summary>Each query's rules are checked again.</summary>
        public void TestIndexationRequetes()
        {
            foreach (RequeteVM requete in requetes)
                RegleHelper.VerifierAsync(requete.Regles);
        }

        /// <summary>The model's rules, which cover its queries, are checked again.</summary>
        public void TestErreursRequetes() => RegleHelper.VerifierAsync(Regles);

        /// <summary>The tables under their own name: the first use of each table, not its aliases.</summary>
        public IEnumerable<TableVM> TablesNonAlias => tables.Where(t => t.ObjetBinded.Alias == t.ObjetBinded.Nom);

        /// <summary>The tables of a consolidation model, read from other models of the warehouse.</summary>
        public IEnumerable<TableVM> TablesConsos => tables.Where(t => t.ObjetBinded is TableDW);

        public UndoRedoManager GetUndoRedo() => _UndoRedoManagerData;

        public UndoRedoManager UndoStack => _UndoRedoManagerData;

        /// <summary>Whether the model's tables are emptied at its next ETL load.</summary>
        public bool IsReinitialiserETL
        {
            get => ObjetBinded.IsReinitialiserETL;
            set
            {
                ObjetBinded.IsReinitialiserETL = value;
                itemModeleData.IsModified = true;
                OnPropertyChanged(nameof(IsReinitialiserETL));
            }
        }

        /// <summary>The fields' properties can't be edited while the model is locked or is a file model.</summary>
        public bool IsProprietesChampsVerrouilled => IsVerrouilled || IsModeleFichier;

        public void RaiseProprietesChampsVerrouillesPropertyChanged() => OnPropertyChanged(nameof(IsProprietesChampsVerrouilled));

        /// <summary>The tables list and the diagram's links are read again after tables are added or removed.</summary>
        public void Rafraichir()
        {
            OnPropertyChanged(nameof(ListeTablesVM));
            ActualiserJointures();
        }

        /// <summary>The queries' list is read again and the model's rules, which cover its queries, checked again.</summary>
        public void Update()
        {
            OnPropertyChanged(nameof(Requetes));
            TestErreursRequetes();
        }

        /// <summary>The diagram's links between the tables are drawn again.</summary>
        public void RefreshRayons() => ActualiserJointures();

        public void MiseAJourElementsVisuels(bool isTout) => Actualiser(isTout);

        /// <summary>The removal of the given tables, with the joins and fields that read them.</summary>
        internal DeleteTablesAction CreerActionSupprimerTables(List<TableVM> tablesASupprimer) => new DeleteTablesAction(this, tablesASupprimer, null, null);

        /// <summary>
        /// New destination fields go into the group (or the model's list) at the index, through one undo step; the
        /// move flag and the two anchors of a drop are not used for a creation.
        /// </summary>
        internal UndoRedoBase CreerActionAjouterChampDestinationOuGroupe(List<ChampBaseDestinationBaseVM> champs, bool isDeplacement, object ancrage, ChampGroupeDestinationVM groupe, int index, object cible)
            => new AddChampsToGroupAction(champs, groupe, this, index);

        private double zoom = 1;

        /// <summary>The zoom of the mapping view.</summary>
        public double Zoom => zoom;

        /// <summary>The mapping view takes the new zoom; its handlers get the previous and the new one.</summary>
        public void ChangerZoom(double nouveauZoom)
        {
            ZoomChangeEventArgs args = new();
            args.SetPreviousZoom(zoom);
            args.SetNewZoom(nouveauZoom);
            zoom = nouveauZoom;
            OnPropertyChanged(nameof(Zoom));
            zoomChangeHandler?.Invoke(this, args);
        }

        /// <summary>The queries are shown side by side when the user's preference asks for it.</summary>
        public bool IsAfficherMultiRequete => GetPreferenceData()?.IsAffichageMultiRequete == true;

        /// <summary>The user's preferences of the data editor (prompts, display).</summary>
        internal PreferenceData GetPreferenceData() => _ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetConfigurationInterface().Preference as PreferenceData;

        /// <summary>The queries' display follows a change of the preference.</summary>
        public void RefreshChampDansAction()
        {
            OnPropertyChanged(nameof(IsAfficherMultiRequete));
            OnPropertyChanged(nameof(Requetes));
        }

        /// <summary>Tables are added to a model read from the database that isn't locked.</summary>
        public bool EstAutoriseAAjouterTable(Table table) => !IsVerrouilled && !IsModeleFichier;

        /// <summary>The values of a field of one of the model's tables are shown.</summary>
        public void VoirValeurChampsPreview(Champ champ) => tables.FirstOrDefault(table => table.ObjetBinded == champ.Owner)?.VoirValeursDuChamp(champ);

        /// <summary>Nothing stays selected in the editor when the project's selection changes.</summary>
        public void Reinitialiser()
        {
            champSelector.Deselectionner(true);
            tableSelector.Deselectionner(true);
            jointureSelector.Deselectionner(true);
            requeteSelector.Deselectionner(true);
            filtreSelector.Deselectionner(true);
        }

        /// <summary>
        /// Each table of the source becomes a table of the model with the fields that the database describes, at the
        /// given place, as sub-steps of the parent action; a table whose fields can't be read stops the additions.
        /// </summary>
        internal void AjouterTables(List<ItemTable> tablesAAjouter, int? x, int? y, ConnexionBaseDeDonnee connexion, UndoRedoBase parent)
        {
            using RequeteurClientSQL requeteur = new RequeteurClientSQL(_ProjetDataDC.GetSourceProjetClient().Configuration);
            foreach (ItemTable itemTable in tablesAAjouter)
            {
                RetourAvecErreur<List<MetaChamp>> metaChamps = requeteur.GetMetaChamps(itemTable.Nom, true, true, connexion, connexion.BaseDeDonnees.First());
                if (!metaChamps.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(metaChamps);
                    return;
                }
                parent.AddSousAction(new CreateTableAction(itemTable.Nom, itemTable.Nom, metaChamps.Retour, this, tableSelector, x, y));
            }
        }

        /// <summary>The warning that the model uses obsolete fields.</summary>
        internal RegleModeleContientChampObsolete GetRegleChampObsolete() => regleChampObsolete;
    }
}
