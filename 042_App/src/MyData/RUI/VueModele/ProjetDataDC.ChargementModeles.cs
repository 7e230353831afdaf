/*
 * Loads every model of the project tree through an orchestrator, keeps the progress counters and
 * the loading label up to date as tasks start, and then gathers the failed results into one
 * warning shown on the UI thread. ChargerModelesAsync builds the work; ChargerModele() awaits it
 * (or an already started load) and sorts the results by kind, while ChargerModele(item) loads one
 * model and maps a failure to a loading error. The rest of the class holds view-model state for
 * the tabs, the mapping area, the publication and lock messages, the modification flags and the
 * current selection. Many setters raise property changes for other properties whose getters derive
 * from them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Classe;
using MyDatabase.Interface;
using IxbeRix.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Interface;
using GalroVik.FW.Interface.VueModele;
using GalroVik.FW.Win.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Comparer;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEventArgsClass;
using MyKernel.BI.BI.MyEventArgsClass.Serialisable;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Service.Persistance.Classe.Messages.ReponseProxyClass;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using Newtonsoft.Json;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC
    {
        /// <summary>
        ///  Renvoie Task de la liste de retours d'erreurs OU LEVE UNE EXCEPTION
        /// </summary>
        private Task<System.Collections.Generic.List<MyException.FW.Interface.IRetourAvecErreur>> ChargerModelesAsync()
        {
            // The flag is raised before any work is queued, so the ETL state and bindings see
            // loading first.
            AreModelesLoading = true;
            // The LINQ chain is deferred: each model is paired with a closure that calls
            // ChargerModele(m) only when the orchestrator runs it, not while this sequence is
            // built.
            System.Collections.Generic.IEnumerable<(
                    ItemModeleDataVM Model,
                    Func<IRetourAvecErreur> GetRetour)> items =

            ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>()
            .Select(m => (m, new Func<IRetourAvecErreur>(() => ChargerModele(m))));

            // The orchestrator is kept in a field because orchestratrorModele_LancerTache reads
            // its finished and pending task lists to compute progress.
            orchestratorModeles = new MyCore.FW.Classe.Orchestrator<ItemModeleDataVM, MyException.FW.Interface.IRetourAvecErreur>(items, 2);

            // The handler is attached before Fini is awaited, so progress updates can be seen
            // while the tasks run.
            orchestratorModeles.LancerTache += orchestratrorModele_LancerTache;

            GalroVik.FW.Diagnostics.ChronometreManager.Lancer(this, nameof(ProjetDataDC));

            // When Fini completes, its results are copied into a list. Reading t.Result on a
            // faulted task throws an AggregateException, which is how an exception reaches the
            // caller instead of a result list.
            return orchestratorModeles
                .Fini()
                .ContinueWith(t =>
            {
                return t.Result.ToList();
            })

            ;
        }

        /// <summary>
        /// Sets each model's right for the logged user and its visibility. A model stays visible
        /// only if that right is not Aucun and the licence allows it to be shown.
        /// </summary>
        private void ChargerModelesCyritiaETMiseAJourModelesObsoletes()
        {
            foreach (ItemModeleDataVM obj in ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>())
            {
                obj.DroitUtilisateurLogued = DroitChecker.GetDroitUtilisateurLogue(obj.Droit, GetSourceProjetClient(), ObjetBinded);
                obj.IsVisible = obj.DroitUtilisateurLogued != MyKernel.BI.BI.MyEnum.EnumDroit.Aucun;
                // The licence check is combined with &=, so a model already hidden by its rights
                // stays hidden whatever the licence says.
                obj.IsVisible &= IsVisibleModeleSuivantLicence(obj);
            }
        }

        /// <summary>
        /// Le nb total de modeles
        /// </summary>
        private int getChargement_nombreModeleTotal()
        {
            return compteurModeles;
        }

        private void setChargement_nombreModeleTotal(int value)
        {
            compteurModeles = value;
        }


        /// <summary>
        /// Le nb total de modeles charges
        /// </summary>
        private int getChargement_nombreModeleCharges()
        {
            return compteurChargement;
        }

        private void setChargement_nombreModeleCharges(int value)
        {
            compteurChargement = value;
        }


        /// <summary>
        /// Runs when the orchestrator starts a task and recomputes progress from its lists. For
        /// example, with 3 finished and 5 pending, loaded becomes 3 and total 3 + 5 = 8, and the
        /// label is formatted with 3 then 8.
        /// </summary>
        private void orchestratrorModele_LancerTache(object sender, MyCore.FW.Classe.OrchestratorEventArgs<ItemModeleDataVM , MyException.FW.Interface.IRetourAvecErreur> e)
        {
            setChargement_nombreModeleCharges(orchestratorModeles.GetTachesTermined().Count);
            // This must come after the loaded count is set, since the total is pending plus that
            // loaded count.
            setChargement_nombreModeleTotal(orchestratorModeles.GetTachesATraiter().Count + getChargement_nombreModeleCharges());

            // executionETL may be absent. In that case only the label is updated.
            if (executionETL is not null)
            {
                executionETL.UpdateNombreModeles(getChargement_nombreModeleTotal(), getChargement_nombreModeleCharges());
            }

            // Format arguments are passed as loaded count first and total second.
            LibelleChargementModeles = string.Format(MyTranslation.FW.Traduction.rs_ChargementModelesEnCours, getChargement_nombreModeleCharges(), getChargement_nombreModeleTotal());
        }

        public string LibelleChargementModeles
        {
            get
            {
                return libelleChargementModeles;
            }
            set
            {
                libelleChargementModeles = value;
                // LibelleChargementModelesPropertyName holds the property name raised for this label.
                OnPropertyChanged(LibelleChargementModelesPropertyName);
            }
        }

        /// <summary>
        /// Resets the loading of every model in the tree, so the project's loading reads each
        /// again.
        /// </summary>
        private void ReinitialiserChargementModelesDatawarehouse()
        {
            // Console markers around the loop show when the reset starts and ends.
            GalroVik.FW.Diagnostics.ConsoleHelper.WriteLine("ReinitialiserChargementModelesDatawarehouse");
            foreach (ItemModeleDataVM item in ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>())
            {
                // Each model in the project tree is reset, whether or not it finished loading.
                item.ReinitialiserChargement();

            }
            GalroVik.FW.Diagnostics.ConsoleHelper.WriteLine("FIN ReinitialiserChargementModelesDatawarehouse");
        }

        public bool IsChargementModeleTermined
        {
            get
            {
                return estCharge;
            }
            private set
            {
                estCharge = value;
            }
        }

        /// <summary>
        /// Awaits the stored loading task, or starts a new load when none is stored. It then sorts
        /// the results into failed network access, failed model loading, illegal licence and model
        /// no longer visible. If any failure is found, one warning is built and shown.
        /// </summary>
        private async Task ChargerModele()
        {
            // Await rethrows an exception raised while loading, so no sorting or warning happens
            // in that case.
            System.Collections.Generic.List<MyException.FW.Interface.IRetourAvecErreur> ret = await (this.tacheChargementModeles ?? this.ChargerModelesAsync());

            // Network and loading results are kept only when IsOperationReussie is false. Licence
            // and visibility results are kept when HasRetour is true.
            System.Collections.Generic.List<IRetourAvecErreur> lsHasNetwork = ret.OfType<RetourAvecAccesAuReseau>().Where(r =>!r.IsOperationReussie).ToList<IRetourAvecErreur>();

            System.Collections.Generic.List<IRetourAvecErreur> lsLoadingError = ret.OfType<RetourAvecErreurModeleLoading>().Where(r => !r.IsOperationReussie).ToList<IRetourAvecErreur>();

            System.Collections.Generic.List<IRetourAvecErreur> illegalLicences = ret.OfType<RetourIllegalLicence>().Where(r => r.HasRetour).ToList<IRetourAvecErreur>();


            System.Collections.Generic.List<IRetourAvecErreur> lsModelNotVisibles = ret.OfType<RetourAvecErreurModelInvisible>().Where(r => r.HasRetour).ToList<IRetourAvecErreur>();

            System.Collections.Generic.IEnumerable<IRetourAvecErreur> tousAvecErreurs = lsHasNetwork.Concat(lsLoadingError).Concat(lsModelNotVisibles);

            if (tousAvecErreurs.Any())
            {
                // Each category that has entries adds one translated line followed by a newline.
                // For example, a network failure plus a loading error gives a two-line message.
                string message = string.Empty;

                if (lsHasNetwork.Any())
                {
                    message += MyTranslation.FW.Traduction.rs_SansAccesReseauLeModeleDataRENeSeChargePas + System.Environment.NewLine;
                }

                if (lsLoadingError.Any())
                {
                    message += MyTranslation.FW.Traduction.rs_ErreurDeChargementDuModele + System.Environment.NewLine;
                }

                if (lsModelNotVisibles.Any())
                {
                    message += MyTranslation.FW.Traduction.rs_LeModelenEstPlusAccessibleVerifierEtSyncHostRelancerLeCalcul + System.Environment.NewLine;
                }

                if (illegalLicences.Any())
                {
                    message += string.Format(MyTranslation.FW.Traduction.rs_ErreurDeLicencePourLeModele, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Data, true)) + System.Environment.NewLine;
                }

                // The warning is queued through the dispatcher helper at ContextIdle priority, so
                // it runs on the UI thread after higher-priority work instead of inside this
                // continuation.
                MyAppDispatcherHelper.BeginInvoquer(() => GalroVik.FW.Classe.Prompt.ShowWarning(message), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Loads one model with its connection and returns either a success or the failure wrapped
        /// as a loading error.
        /// </summary>
        private MyException.FW.Interface.IRetourAvecErreur ChargerModele(ItemModeleDataVM e)
        {
            string cleagrandi = string.Empty;
            string nomagrandi = string.Empty;
            bool isin = false;
            // The Inside settings are read before the load and written back after a successful
            // one. A model that is not Inside gets false and empty strings.
            if (e.ItemExtensionVM.IsInside)
            {
                isin = true;
                cleagrandi = e.ItemExtensionVM.CleEditeurInside;
                nomagrandi = e.ItemExtensionVM.NomEditeurInside;
            }
            MyException.FW.Interface.IRetourAvecErreur ret = this.GetSourceProjetClient().ChargerModeleEtConnexion(e.ObjetBinded, false);

            // On failure the failing result is returned as a loading error. The Inside settings
            // are not reapplied and the icon is not refreshed.
            if (!ret.IsOperationReussie)
            {
                return new RetourAvecErreurModeleLoading(ret);
            }


            e.ObjetBinded.InfoExtension.SetProprietesInside(isin, cleagrandi, nomagrandi);
            // The icon refresh is queued on the UI dispatcher at ContextIdle priority because this
            // method runs inside an orchestrator task.
            GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(e.MettreAJourIconeModele, System.Windows.Threading.DispatcherPriority.ContextIdle);

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// An item that implements IItemExtensionVM is visible only if the logged licence
        /// authorises its extension; with no logged licence the result is false. Any other item
        /// keeps its current IsVisible, which in the caller is the value just derived from its
        /// rights.
        /// </summary>
        private bool IsVisibleModeleSuivantLicence(GalroVik.RUI.VueModele.Interface.ISelectable m)
        {
            if (m is MyKernel.RUI.VueModele.Interface.IItemExtensionVM iec)
            {
                return GetSourceProjetClient().LicenceLogged?.IsAutoriserAfficherElement(iec.ItemExtensionVM) ?? false;
            }
            return m.IsVisible;
        }

        /// <summary>
        /// The status text is stored on the owning DataDC, not on this project.
        /// </summary>
        internal void SetStatusMessage(string message)
        {
            this.DataDC.StatusMessage = message;
        }

        public string Identifiant
        {
            get
            {
                return this.ObjetBinded.Identifiant;
            }
        }

        public DataDC DataDC
        {
            get
            {
                return dataDC;
            }
        }

        internal MyKernel.BI.BI.Classe.SourceProjetClient GetSourceProjetClient()
        {
            return sourceProjetClient;
        }

        internal MyKernel.RUI.UndoRedo.UndoRedoManager GetUndoRedoManager()
        {
            return undoRedoManager;
        }

        internal ProjetTablesViewModel GetProjetTables()
        {
            return projetTables;
        }

        internal ProjetTablesViewModel GetProjetTablesBis()
        {
            return projetTablesConnecteur;
        }

        internal MyKernel.RUI.Vue.DragAndDropManager.IDroppablePreview GetDroppablePreview()
        {
            return dropPreview;
        }

        internal MyKernel.RUI.VueModele.SelecteurMultiple<MyData.RUI.VueModele.Interface.IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase>> GetSelecteurItemsProjet()
        {
            return itemsSelector;
        }

        internal MyIdentity.BI.MyEnum.EnumEditionProduit GetEdition()
        {
            // Reads the edition from the account info of the project persistence.
            // LibelleMappingVide and IsMasqueMappingVisible use it to decide which models are
            // allowed.
            return GetSourceProjetClient().PersistanceProjet.InfoCompte.Edition;
        }

        #region properties

        public MyKernel.BI.BI.MyEnum.EnumDroit DroitUtilisateurLogued
        {
            get
            {
                return droit;
            }
            set
            {
                droit = value;
            }
        }

        public IxbeRix.RUI.Classe.VerrouillageProjet VerrouillageProjet
        {
            get
            {
                return verrouillageProjet;
            }
        }

        /// <summary>
        /// Add and remove do not use a lock. Each reads the current delegate, builds the combined
        /// or reduced one, and stores it with CompareExchange only if the field still holds what
        /// was read; otherwise it retries with the newer value.
        /// </summary>
        public event EventHandler OnModelesLoadingEnded
        {
            add
            {
                EventHandler initialHandler = this.chargementHandler;
                EventHandler newHandler;
                do
                {
                    newHandler = initialHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(newHandler, value);
                    // CompareExchange returns the value that was in the field. If another thread
                    // changed it in between, that value differs from newHandler and the loop runs
                    // again.
                    initialHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.chargementHandler, value2, newHandler);
                }
                while ((object)initialHandler != (object)newHandler);
            }
            remove
            {
                EventHandler initialHandler = this.chargementHandler;
                EventHandler newHandler;
                do
                {
                    newHandler = initialHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(newHandler, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.chargementHandler, value2, newHandler);
                }
                while ((object)initialHandler != (object)newHandler);
            }
        }

        /// <summary>
        /// The setter stores the flag, forwards it to executionETL when one exists, and then raises
        /// the change.
        /// </summary>
        public bool AreModelesLoading
        {
            get
            {
                return areModelesLoading;
            }
            // The external state (executionETL) is updated before the property change is raised.
            set
            {
                areModelesLoading = value;
                if (executionETL is not null)
                {
                    executionETL.UpdateModeleLoadingState(areModelesLoading);
                }
                OnPropertyChanged(AreModelesLoadingPropertyName);
            }
        }

        public ConstructionModeleVM? ConstructionModele
        {
            get
            {
                return constructionModeleCache;
            }
            set
            {
                constructionModeleCache = value;
                OnPropertyChanged(ConstructionModelePropertyName);
            }
        }

        public ListeSourceProjet ListeSourceItemsProjet
        {
            get
            {
                return listeSourceItemsProjet;
            }

            private set
            {
                listeSourceItemsProjet = value;
                OnPropertyChanged(ListeSourceItemsProjetPropertyName);
            }
        }

        #region ItemProjet Shorcut

        internal System.Collections.ObjectModel.ObservableCollection<IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase>> GetSelectedItemsProjet()
        {
            return this.GetSelecteurItemsProjet().SelectedItems;
        }

        /// <summary>
        /// Returns an item only when exactly one item is selected. With no selection or with two or
        /// more selected items, it returns null.
        /// </summary>
        public IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase> SelectedItemProjet
        {
            get
            {
                if (this.GetSelectedItemsProjet().Count != 1)
                {
                    return null;
                }
                return this.GetSelectedItemsProjet()[0];
            }
        }

        public MyObservableDossierHierarchieCollectionBase DossiersPublied
        {
            get
            {
                return dossiersPublied;
            }
            private set
            {
                dossiersPublied = value;
                this.OnPropertyChanged(DossiersPubliedPropertyName);
            }
        }

        /// <summary>
        /// The setter filters the published folder tree with the new text before raising the
        /// change, so the tree is filtered by the time bindings refresh.
        /// </summary>
        public string TexteRechercheModelePublied
        {
            get
            {
                return texteRechercheModelePublied;
            }
            set
            {
                texteRechercheModelePublied = value;
                GalroVik.RUI.Helper.TreeViewHelper.Rechercher(this.DossiersPublied, value, false);
                OnPropertyChanged(TexteRechercheModelePubliedPropertyName);
            }
        }
        #endregion
        /// <summary>
        ///  important !!!!
        /// </summary>
        public HierarchieVM SelectedHierarchie
        {
            // Returns null when the selector's item is not a HierarchieVM.
            get { return this.hierarchieSelector.SelectedItem as HierarchieVM; }
        }

        /// <summary>
        /// When the publication tab is shown while a single model is selected, the selection moves
        /// to the published hierarchy whose model is selected. Its parent folder is opened first.
        /// </summary>
        public bool IsAfficherOngletPublication
        {
            get
            {
                return this.isAfficherOngletPublication;
              }
            set
            {
                this.isAfficherOngletPublication = value;
                OnPropertyChanged(IsAfficherOngletPublicationPropertyName);

                if (value)
                {
                    HierarchieVM hmodele = null;
                    if (this.SelectedItemProjet is not null && this.SelectedItemProjet.ItemProjetType == MyKernel.BI.BI.MyEnum.EnumItemProjetType.Modele) 
                    {
                        // The hierarchy is looked up while the model is still selected;
                        // Deselectionner runs only after that lookup.
                        HierarchieVM hierarchieSelectionnee = DossiersPublied.EnumererHierarchies().FirstOrDefault(e => e.Modele?.IsSelected == true);
                        this.GetSelecteurItemsProjet().Deselectionner(true);
                        if (hierarchieSelectionnee is not null)
                        {
                            hierarchieSelectionnee.GetParent().IsOuvert = true;
                            hmodele = hierarchieSelectionnee;
                        }
                    }
                    if (hmodele != null)
                    {
                        // The hierarchy is selected last, after the project selection has been
                        // cleared.
                        hmodele.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works only when the value changes. It clears the project selection, reselects the
        /// current model when the tab becomes active, and clears the hierarchy selection before
        /// notifying.
        /// </summary>
        public bool IsOngletSourcesSelected
        {
            get
            {
                return this.isOngletSourcesSelected;
            }
            set
            {
                if (this.isOngletSourcesSelected != value)
                {
                    this.GetSelecteurItemsProjet().Deselectionner(true);
                    this.isOngletSourcesSelected = value;
                    if (value)
                    {
                        // When the tab becomes selected, the model open in the editor is reselected
                        // if there is one.
                        ItemModeleDataVM m = this.currentModele;
                        if (m is not null)
                        {
                            m.IsSelected = true;
                        }
                    }

                    this.hierarchieSelector.Deselectionner(true);
                    this.OnPropertyChanged(IsOngletSourcesSelectedPropertyName);
                }
            }
        }

        /// <summary>
        /// Same steps as the sources tab, except the field is set before the project selection is
        /// cleared.
        /// </summary>
        public bool IsOngletDatawareHouseSelected
        {
            get
            {
                return this.isOngletDatawareHouseSelected;
            }
            set
            {
                if (this.isOngletDatawareHouseSelected != value)
                {
                    this.isOngletDatawareHouseSelected = value;
                    this.GetSelecteurItemsProjet().Deselectionner(true);
                    if (value)
                    {
                        ItemModeleDataVM m = this.currentModele;
                        if (m is not null)
                        {
                            m.IsSelected = true;
                        }
                    }

                    this.hierarchieSelector.Deselectionner(true);
                    this.OnPropertyChanged(IsOngletDatawareHouseSelectedPropertyName);
                }
            }
        }

        public bool IsPublicationVerrouilled
        {
            get
            {
                return this.isPublicationVerrouilled;
            }
            private set
            {
                this.isPublicationVerrouilled = value;
                this.OnPropertyChanged(IsPublicationVerrouilledPropertyName);
            }



        }
        
        public string ToolTipCadenatPublication
        {
            get
            {
                return this.toolTipCadenatPublication;
            }
            private set
            {
                this.toolTipCadenatPublication = value;
                this.OnPropertyChanged(ToolTipCadenatPublicationPropertyName);
            }
        }

        #region IsModified
        internal bool IsModifiedMappingColonnes()
        {
            return this.VerrouillageProjet.IsPublicationModified;
        }
        internal bool IsModifiedModelesAudite()
        {
            return this.areConnexionsRespectees;
        }
        internal void SetIsModifiedModelesAudite(bool value)
        {
            this.areConnexionsRespectees = value;
        }
        internal bool IsModifiedTablesCorrespondance()
        {
            return this.areNommagesMappingCorrects;
        }
        internal void SetIsModifiedTablesCorrespondance(bool value)
        {
            this.areNommagesMappingCorrects = value;
        }

        internal bool IsModifiedConnexions()
        {
            return this.areRegleNComplexitesMappingRespectees;
        }
        internal void SetIsModifiedConnexions(bool value)
        {
            this.areRegleNComplexitesMappingRespectees = value;
        }

        /// <summary>
        /// True if any of the four flags is set, if any item in the project tree is modified, or if
        /// any correspondence table is modified. For example, with all flags false, no modified
        /// item and one modified table, the result is true. The checks stop at the first one that
        /// is true.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if (!this.IsModifiedConnexions() && !this.IsModifiedMappingColonnes() && !this.IsModifiedModelesAudite() && !this.IsModifiedTablesCorrespondance())
                {
                    if (MyKernel.BI.BI.Helper.ItemProjetHelper.EnumererArbreItemProjet(this.ObjetBinded.Liste).Any(e => e.IsModified) == false)
                    {
                        return this.ObjetBinded.TablesCorrespondance.Any(e => e.IsModified);
                    }
                }
                return true;
            }
            set
            {
                // The property is read-only in practice: any assignment throws.
                throw new MyCore.FW.Classe.InterneException("Propriété non implémentée");
            }
        }
        #endregion


        public bool IsVerrouilled
        {
            get
            {
                return this.ObjetBinded.IsVerrouilled;
            }
        }

        internal bool IsModificationTablesCorrespondanceVerrouillee()
        {
            return this.isModificationTablesCorrespondanceVerrouillee;
        }
        internal void SetIsModificationTablesCorrespondanceVerrouillee(bool value)
        {
            this.isModificationTablesCorrespondanceVerrouillee = value;
        }


        public MyKernel.BI.BI.Classe.Droit Droit
        {
            get
            {
                return ObjetBinded.Droit;
            }
        }

        public MyKernel.BI.BI.MyEnum.EnumDroit AccesPublic
        {
            get
            {
                return accesPublic;
            }
            set
            {
                accesPublic = value;
                this.OnPropertyChanged(AccesPublicPropertyName);
            }
        }

        /// <summary>
        /// Copies the public access from the project's rights through the setter, so the change is
        /// raised.
        /// </summary>
        public void MettreAJourAccesPublic()
        {
            this.AccesPublic = this.ObjetBinded.Droit.AccesPublic;
        }
        #region Interface ISyncroBase
        internal bool IsVerrouilleProgrammationTransverse()
        {
            return this.isMessageCorrespondanceVerrouilled;
        }
        private void SetAutoriserModificationPlanificationTransverse(bool value)
        {
            this.isMessageCorrespondanceVerrouilled = value;
        }
        /// <summary>
        /// Sets the transverse lock flag and its message. The token is read only when locking, to
        /// name the user holding it, so it is not used when value is false.
        /// </summary>
        private void SetAcceptationVerrouillageTransverse(bool value, MyKernel.BI.Classe.Jeton jeton)
        {
            this.SetAutoriserModificationPlanificationTransverse(value);
            if (value)
            {
                this.MessageCorrespondanceVerrouilled = string.Format(MyTranslation.FW.Traduction.rs_CorresPeutPasEtreModifieeCarUtiliseParX, jeton.NomUtilisateur);
            }
            else
            {
                this.MessageCorrespondanceVerrouilled = string.Empty;
            }
        }

        public string MessageCorrespondanceVerrouilled
        {
            get
            {
                return messageCorrespondanceVerrouilled;
            }
            private set
            {
                messageCorrespondanceVerrouilled = value;
                OnPropertyChanged(MessageCorrespondanceVerrouilledPropertyName);
            }
        }

        /// <summary>
        /// When locking, the message names the token's user. When unlocking, any loaded ETL
        /// programs and programmations are cleared and their loaded flags are reset to false before
        /// the message is emptied. The token is not read in that case.
        /// </summary>
        private void SetIsModificationGestionETLVerrouillee(bool value, MyKernel.BI.Classe.Jeton jeton)
        {
            this.isMessageGestionETLVerrouilled = value;
            if (value)
            {
                this.MessageGestionETLVerrouilled = string.Format(MyTranslation.FW.Traduction.rs_GestionETLPeutPasEtreModifieeCarUtiliseParX, jeton.NomUtilisateur);
            }
            else
            {
                if (this.ObjetBinded.IsProgrammationsETLsCharged)
                {
                    this.ObjetBinded.IsProgrammationsETLsCharged = false;
                    this.ObjetBinded.ProgrammesETLs.Clear();
                }
                if (this.ObjetBinded.IsProgrammationsCharged)
                {
                    this.ObjetBinded.IsProgrammationsCharged = false;
                    this.ObjetBinded.Programmations.Clear();
                }
                    this.MessageGestionETLVerrouilled = string.Empty;

            }
        }

        public string MessageGestionETLVerrouilled
        {
            get
            {
                return messageGestionETLVerrouilled;
            }
            private set
            {
                messageGestionETLVerrouilled = value;
                OnPropertyChanged(MessageGestionETLVerrouilledPropertyName);
            }
        }

        public MyKernel.BI.BI.MyEnum.EnumItemProjetType ItemProjetType
        {
            get
            {
                return this.ObjetBinded.ItemProjetType;
            }
        }

        #endregion

        public void SetNom(string nom)
        {
            this.Nom = nom;
        }
        #endregion

        #region Interface IDragableObject

        public bool IsShowModification
        {
            get
            {
                return isShowModification;
            }
            set
            {
                isShowModification = value;
            }
        }

        public bool IsShowWarnings
        {
            get
            {
                return isShowWarnings;
            }
            set
            {
                isShowWarnings = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
            }
        }

        /// <summary>
        /// Always enabled; assignments are ignored.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        public string ToolTipSiActivie
        {
            get
            {
                return toolTipSiActivie;
            }
            set
            {
                toolTipSiActivie = value;
            }
        }

        /// <summary>
        /// Raises changes for the widths and for the table-list flag too, because their getters
        /// depend on this value.
        /// </summary>
        public bool IsAfficherMapping
        {
            get
            {
                return this.isMappingAffiche;
            }
            set
            {
                this.isMappingAffiche = value;

                this.OnPropertyChanged(IsAfficherMappingPropertyName);
                this.OnPropertyChanged(MinWidthZoneChampsDestinationPropertyName);
                this.OnPropertyChanged(WidthZoneChampsDestinationPropertyName);
                this.OnPropertyChanged(IsListeTableEnabledPropertyName);
            }
        }

        /// <summary>
        /// The stored value is combined with IsAfficherMapping, so the list is disabled whenever
        /// the mapping is hidden.
        /// </summary>
        public bool IsListeTableEnabled
        {
            get
            {
                return this.isListeTableEnabled && this.IsAfficherMapping;
            }
            set
            {
                this.isListeTableEnabled = value;
                OnPropertyChanged(IsListeTableEnabledPropertyName);
            }
        }


        public bool IsAfficherDocumentation
        {
            get
            {
                return isAfficherDocumentation;
            }
            set
            {
                isAfficherDocumentation = value;
                this.OnPropertyChanged(IsAfficherDocumentationPropertyName);
            }
        }


        /// <summary>
        /// Returns zero while the mapping is hidden. The setter keeps a width only while the
        /// mapping is shown, so the last width shown comes back when the mapping is displayed
        /// again. A change is raised in both cases.
        /// </summary>
        public System.Windows.GridLength WidthZoneChampsDestination
        {
            get
            {
                if (this.IsAfficherMapping)
                {
                    return widthZoneChampsDestination;
                }
                else
                {
                    return new GridLength(0);
                }
            }

            set
            {
                if (this.IsAfficherMapping)
                {
                    widthZoneChampsDestination = value;
                }
                this.OnPropertyChanged(WidthZoneChampsDestinationPropertyName);
            }
        }


        /// <summary>
        /// Minimum width is 30 while the mapping is shown and 0 otherwise, matching the zero width
        /// used when hidden.
        /// </summary>
        public double MinWidthZoneChampsDestination
        {
            get
            {
                if (this.IsAfficherMapping)
                {
                    return 30;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Besides its own change, the setter refreshes the command states and raises
        /// isAfficherMapping on the owning DataDC.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                this.isLoading = value;
                this.NotifierEtatCommandes();
                this.OnPropertyChanged(IsLoadingPropertyName);
                GalroVik.RUI.VueModele.VueModeleBase.OnPropertyChanged(this.DataDC, MyData.RUI.VueModele.DataDC.isAfficherMappingPropertyName);
            }
        }

        /// <summary>
        /// Gives the text shown in place of the mapping. It checks the same conditions in the same
        /// order as IsMasqueMappingVisible: loading, no single selection, a non-model selection, an
        /// invalid commercial licence, and then what the edition allows. Otherwise it returns an
        /// empty string.
        /// </summary>
        public string LibelleMappingVide
        {
            get
            {
                if (isLoading)
                {
                    return MyTranslation.FW.Traduction.rs_ChargementEnCours;
                }
                if (this.SelectedItemProjet == null)
                {
                    return MyTranslation.FW.Traduction.rs_AucunModeleNEstSelectionned;
                }
                if (this.SelectedItemProjet is not null && this.SelectedItemProjet.ItemProjetType != MyKernel.BI.BI.MyEnum.EnumItemProjetType.Modele)
                {
                    return MyTranslation.FW.Traduction.rs_AucunModeleNEstSelectionned;
                }
                // If the selected model item is not an ItemModeleDataVM, the model of the selected
                // hierarchy is used instead; both may yield null, and then the empty string is
                // returned.
                ItemModeleDataVM mdc = this.SelectedItemProjet as ItemModeleDataVM ?? SelectedHierarchie?.Modele;

                if (mdc is not null)
                {
                    if (mdc.ItemExtensionVM.IsLicenceCommercialeInvalide)
                    {
                        return mdc.ItemExtensionVM.MessageLicenceCommercialeInvalide;
                    }
                    else
                    {
                        // An edition that does not allow non-serialised models blocks any model
                        // without a commercial licence.
                        if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(this.GetEdition()) && !mdc.ObjetBinded.InfoExtension.IsLicenceCommerciale)
                        {
                            return MyTranslation.FW.Traduction.rs_ModelesNonSerializedNonUtilisablesEditionStarter;
                        }
                        // An edition that does not allow web-service models blocks models of type
                        // WebService or WebServiceClient.
                        if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesWebService(this.GetEdition()) && mdc.ObjetBinded.GetTypeModele().IsIn(MyKernel.BI.BI.MyEnum.EnumTypeModele.WebService,MyKernel.BI.BI.MyEnum.EnumTypeModele.WebServiceClient))
                        {
                            return MyTranslation.FW.Traduction.rs_ModelesWebServiceNonUtilisablesEditionStarter;
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The mask is shown for each case where LibelleMappingVide gives a message, so the mask
        /// and its text follow the same rules.
        /// </summary>
        public bool IsMasqueMappingVisible
        {
            get
            {
                if (isLoading)
                {
                    return true;
                }
                if (this.SelectedItemProjet == null)
                {
                    return true;
                }
                if (this.SelectedItemProjet is not null && this.SelectedItemProjet.ItemProjetType != MyKernel.BI.BI.MyEnum.EnumItemProjetType.Modele)
                {
                    return true;
                }
                ItemModeleDataVM mdc = this.SelectedItemProjet as ItemModeleDataVM ?? SelectedHierarchie?.Modele ;

                if (mdc is not null)
                {
                    if (mdc.ItemExtensionVM.IsLicenceCommercialeInvalide)
                    {
                        return true;
                    }
                    else
                    {
                        if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(this.GetEdition()) && !mdc.ObjetBinded.InfoExtension.IsLicenceCommerciale)
                        {
                            return true;
                        }
                        if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesWebService(this.GetEdition()) && mdc.ObjetBinded.GetTypeModele().IsIn(MyKernel.BI.BI.MyEnum.EnumTypeModele.WebService, MyKernel.BI.BI.MyEnum.EnumTypeModele.WebServiceClient))
                        {
                            return true;
                        }
                    }
                }

                return false;
                   
            }
        }

        public bool IsProprietesChampsOuvert
        {
            get
            {
                return isProprietesChampsOuvert;
            }
            set
            {
                this.isProprietesChampsOuvert = value;
                // When the properties panel opens, undo items are recorded for the fields selected
                // at that moment.
                if (value)
                {
                    // With no ConstructionModele, the null-conditional operator skips the whole
                    // call, including the argument that reads the field selection.
                    this.ConstructionModele?.ProprieteMultiChamps.AddChampUndoItems(this.ConstructionModele.SelecteurChamps.SelectedItems.ToList<ChampBaseDestinationBaseVM>());

                }
                OnPropertyChanged(IsProprietesChampsOuvertPropertyName);
            }
        }

                /// <summary>
                /// True only when all selected items share one parent database connection and that
                /// connection is flagged IsConnexionAS400PasOleDB. An empty selection gives a
                /// distinct count of 0 and returns false. Items under two different connections
                /// give 2 and also return false.
                /// </summary>
                public bool IsBaseAS400Selected
        {
            get
            {
                bool isSelected = false;
                // An item with no bound object contributes null, which counts as one distinct
                // value of its own.
                if (this.GetSelectedItemsProjet().Select(o => o.ObjetBinded?.GetConnexionBaseDeDonneeParent()).Distinct().Count() == 1 )
                {
                    foreach (IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase> item in this.GetSelectedItemsProjet())
                    {
                        // All items share the same connection here, so each non-null lookup
                        // assigns the same flag.
                        MyKernel.BI.BI.Classe.ConnexionBaseDeDonnee cnx = item?.ObjetBinded.GetConnexionBaseDeDonneeParent();
                        if (cnx is not null)
                        {
                            isSelected = cnx.IsConnexionAS400PasOleDB;
                        }
                    }
                }
                return isSelected;
            }
        }
        #endregion
    }
}
