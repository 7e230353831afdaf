/*
 * Explorer tree node for one database of a connection, whose children are table items. The
 * constructor loads the tables right away. For datawarehouse connections, opening the node starts
 * a background refresh until a refresh or sync has set _avertirTablesNonAChargee. The refresh runs
 * the table lookup on a worker, then on completion reports errors or rebuilds the children through
 * ChargerTables. SyncChildren does the same lookup and rebuild on the calling thread.
 */
using System.Linq;
using System.ComponentModel;

using MyCore.FW.Helper;

using MyData.RUI.VueModele.Interface;

using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

using MyKernel.RUI.VueModele;

using MyTranslation.FW;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    internal sealed class DatabaseExplorerItem : SelectedBaseVM<BaseDeDonnee>, IExplorerFolder, IItemExplorateur, IMyGroupeVM
    {
        private readonly ConnexionBaseDeDonnee _connexionBaseDeDonnee;

        private readonly ConnexionNodeVM _connexionNodeVM;

        private readonly VisualisationRecordVM _visualisationRecordVM;

        private readonly GalroVik.RUI.VueModele.Interface.ISelecteur _selecteur;

        private readonly Boolean _isConnexionDatawarehouse;

        /// <summary>
        /// False at construction and set true by each refresh or sync; nothing here resets it, so
        /// opening the node triggers at most one automatic refresh.
        /// </summary>
        private Boolean _avertirTablesNonAChargee;

        private readonly String _nom;

        internal ConnexionNodeVM GetParentNode() => this._connexionNodeVM;
        #region Implementation IItemExplorateur

        private System.Collections.ObjectModel.ObservableCollection<IItemExplorateur> _enfants;

        /// <summary>
        /// Permet de récupérer ou de définir la liste d'enfants, vue à travers la vue modèle.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IItemExplorateur> Enfants
        {
            get => this._enfants;
            set => this._enfants = value;
        }

        /// <summary>
        /// Charge de manière différée un enfant en fonction de <see cref="_enfants" />
        /// </summary>
        /// <value>Vrai s'il est ouvert, sinon faux.</value>
        public override Boolean IsOuvert
        {
            get => base.IsOuvert;
            set
            {
                base.IsOuvert = value;
                // This also runs when the node is closed, because the value is not checked; only
                // the flag limits it.
                if (this._isConnexionDatawarehouse && !this._avertirTablesNonAChargee)
                {
                    this.RafraichirListeTables();
                }
            }
        }

        #region IMyComposite

        /// <summary>
        /// The parent in the composite is the connection node that created this item.
        /// </summary>
        IMyGroupe? IMyComposite.Parent => this.GetParentNode();

        #endregion IMyComposite
        #endregion implementation IItemExplorateur

        /// <summary>
        /// Permet de récupérer le nom.
        /// </summary>
        /// <value>Le nom.</value>
        public String Nom
        {
            get => this._nom;
        }

        private System.Windows.Input.ICommand? _rafraichirListeTablesCommand;

        /// <summary>
        /// Permet de récupérer la commande RafraichirListeTablesCommand.
        /// </summary>
        public System.Windows.Input.ICommand RafraichirListeTablesCommand
        {
            get => this._rafraichirListeTablesCommand ??= new DelegateCommand(this.RafraichirListeTables);
        }

        private void RafraichirListeTables()
        {
            // Set before the worker starts, so the IsOpen setter will not queue a second refresh.
            this._avertirTablesNonAChargee = true;

            // Reset in the completion handler on every path, including errors.
            this._visualisationRecordVM.IsLoading = true;

            // Both handlers are overloads of RafraichirListeTables, and each event's delegate type
            // selects the right one.
            System.ComponentModel.BackgroundWorker workerSave = new GalroVik.RUI.VueModele.AbortableBackgroundWorker(this._visualisationRecordVM.WorkerManager, Traduction.rs_MiseAJourListeTables, false, true);
            workerSave.DoWork += this.RafraichirListeTables;
            workerSave.RunWorkerCompleted += this.RafraichirListeTables;
            workerSave.RunWorkerAsync();
        }

        private void RafraichirListeTables(object? sender, DoWorkEventArgs args)
        {
            // Runs on the worker thread; the result is handed to the completion handler through
            // args.Result.
            MyException.FW.Interface.IRetourAvecErreur retour = ItemTableCaches.RetournerTablesDeLaConnexion(this._connexionBaseDeDonnee, this._visualisationRecordVM.GetWindowManagerVM().Configuration, true);
            args.Result = retour;
        }

        private void RafraichirListeTables(object? sender, RunWorkerCompletedEventArgs args)
        {
            this._visualisationRecordVM.IsLoading = false;
            // An exception thrown in DoWork arrives here; it is logged and shown, and the current
            // children are left unchanged.
            if (args.Error is not null)
            {
                GalroVik.FW.Helper.Journal.EcrireException(args.Error, null);
                GalroVik.FW.Classe.Prompt.ShowException(args.Error);
                return;
            }

            // A failed result is shown and the tree is kept; success, or a result of another type,
            // goes on to reload.
            if (args.Result is MyException.FW.Interface.IRetourAvecErreur retour && !retour.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                return;
            }

            this.ChargerTables();
        }

        /// <summary>
        /// Permet de synchroniser les tables de la connexion.
        /// </summary>
        public void SyncChildren()
        {
            this._avertirTablesNonAChargee = true;
            // Same lookup as the background refresh, but done on the calling thread before
            // reloading.
            MyException.FW.Interface.IRetourAvecErreur retour = ItemTableCaches.RetournerTablesDeLaConnexion(this._connexionBaseDeDonnee, this._visualisationRecordVM.GetWindowManagerVM().Configuration, true);
            if (!retour.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                return;
            }

            this.ChargerTables();
        }

        private void ChargerTables()
        {
            // Children are cleared first, so if loading the connection fails below, the node is
            // left empty.
            this.Enfants.Clear();

            System.Collections.Generic.List<ItemTable> toutesLesTables = this._connexionBaseDeDonnee.GetTables(true);
            System.Collections.Generic.List<ItemTable> tablesTable = new System.Collections.Generic.List<ItemTable>();
            MyKernel.BI.Securite.Classe.Utilisateur utilisateur = this._visualisationRecordVM.GetWindowManagerVM().UtilisateurLogged;
            // si l'utilisateur n'est pas admin, modifier la liste pour enlever de l'arbre toutes les tables et vues auxquels il n'a pas accès
            if (this._connexionBaseDeDonnee.IsDatawarehouse && !((PersistanceProjetBase)this._visualisationRecordVM.GetWindowManagerVM().PersistanceProjet).Projet.GestionUtilisateurs.IsUtilisateurAdmin(utilisateur))
            {
                if (!((PersistanceProjetBase)this._visualisationRecordVM.GetWindowManagerVM().PersistanceProjet).GetPersistance().ChargerConnexion(this._connexionBaseDeDonnee, true, false).IsOperationReussie)
                {
                    return;
                }

                Projet projet = ((PersistanceProjetBase)this._visualisationRecordVM.GetWindowManagerVM().PersistanceProjet).Projet;
                //Récupérer la liste des modèles
                System.Collections.Generic.IEnumerable<Modele> tousLesModeles = ItemProjetHelper.EnumererArbreModele(projet);
                foreach (Modele modele in tousLesModeles)
                {
                    // Only models whose right for this user is other than Aucun contribute a
                    // table.
                    if (DroitChecker.GetDroit(modele.Droit, utilisateur, projet) != MyKernel.BI.BI.MyEnum.EnumDroit.Aucun)
                    {
                        // A table is matched to a model by the model's ETL table name, case-insensitively;
                        // the first match wins, and models without a matching table are skipped.
                        ItemTable? table = toutesLesTables.FirstOrDefault(x => string.Equals(x.Nom, modele.ConfigurationETL?.GetNomTableSQL(), System.StringComparison.OrdinalIgnoreCase));
                        if (table is not null)
                        {
                            tablesTable.Add(table);
                        }

                    }
                }
            }
            else
            {
                tablesTable = toutesLesTables;
            }

            // Distinct drops a table added twice when two models map to it; the tables are then
            // sorted by name and wrapped with this node as parent and the shared selector.
            System.Collections.Generic.List<TableItemViewModel> tables = tablesTable.Distinct().OrderBy(x => x.Nom).Select(x => new TableItemViewModel(x, this, this._selecteur)).ToList();
            if (tables.Count > 0)
            {
                this.Enfants.AddRange(tables);
            }
        }

        internal void ExpandIfSelected()
        {
            if (this.IsSelected)
            {
                // An empty node is refreshed before it opens; the refresh sets the flag, so
                // opening it does not start a second refresh.
                if (this.Enfants == null || !this.Enfants.Any())
                {
                    this.RafraichirListeTables();
                }
                this._visualisationRecordVM.CacherAutresSelecteurs();
                this.IsOuvert = true;
            }
        }

        public System.Collections.IList Liste => this.Enfants;

        /// <summary>
        /// Retourne vrai si la recherche est bonne. Sinon, retourne faux.
        /// </summary>
        public Boolean IsMatchRecherche(String recherche, Boolean pasVerifierParent = false)
        {
            // The match is a case-insensitive substring of the displayed name.
            return this.Nom.Contains(recherche, System.StringComparison.OrdinalIgnoreCase);
        }

        internal DatabaseExplorerItem(ConnexionNodeVM connexionNodeVM, BaseDeDonnee baseDeDonnee, VisualisationRecordVM visualisationRecordVM, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) : base(baseDeDonnee, selecteur)
        {
            this._connexionNodeVM = connexionNodeVM;
            this._connexionBaseDeDonnee = connexionNodeVM.ObjetBinded;
            this._visualisationRecordVM = visualisationRecordVM;
            this._selecteur = selecteur;
            // A consolidation connection shows the database's own name, and any other connection
            // shows the connection name.
            this._nom = this._connexionBaseDeDonnee.IsConsolidationDeConnexion ? this.ObjetBinded.Nom : this._connexionBaseDeDonnee.Nom;

            this._isConnexionDatawarehouse = this._connexionBaseDeDonnee.IsDatawarehouse;
            this._avertirTablesNonAChargee = false;

            // Created before ChargerTables, which clears and fills it.
            this.Enfants = new System.Collections.ObjectModel.ObservableCollection<IItemExplorateur>();
            this.ChargerTables();
        }
    }
}
