using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.MyEnum;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.MyModule;
using MyKernel.BI.MyModule.MyInterne;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RPC.Client;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MyKernel.BI.MyManager.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ManagerConfigurationBuilderVM : ManagerConfigurationBuilderPageVM
    {
        #region Champs privés

        private readonly ManagerProjetBuilder manager;
        private readonly MyObservableServeurLocalCollection serveurLocalCollection;

        /// <summary>
        /// Property names are resolved once through the expression and reused for change
        /// notifications.
        /// </summary>
        private static readonly string modelesRecentsPropertyName = ReflexionHelper<ManagerConfigurationBuilderVM>.GetNomMembreAvecAjout(vm => vm.ModelesRecents);

        private ObservableCollection<ModeleRecentVM> modelesRecents;

        private static readonly string hasModeleRecentPropertyName = ReflexionHelper<ManagerConfigurationBuilderVM>.GetNomMembreAvecAjout(m => m.HasModeleRecent);

        private bool isChargementSources;
        private static readonly string isChargementSourcesPropertyName = ReflexionHelper<ManagerConfigurationBuilderVM>.GetNomMembreAvecAjout(m => m.IsChargementSources);

        #endregion

        internal ManagerConfigurationBuilderVM(BuilderBaseDC bd, ManagerProjetBuilder managerBuilder, UndoRedoManager undoRedoManager)
            : base(bd, managerBuilder, undoRedoManager)
        {
            this.manager = managerBuilder;
            ModelesRecents = new ObservableCollection<ModeleRecentVM>();

            serveurLocalCollection = new MyObservableServeurLocalCollection(managerBuilder.ServeursLocals, this, this.SelecteurSource);
            AffecterSourcesLocale(false);
            ConstruireListeModelesRecents();
        }

        #region Propriétés IHM

        /// <summary>
        /// Obtient la lisre des serveur local.
        /// </summary>
        public MyObservableServeurLocalCollection ServeurLocal => serveurLocalCollection;

        /// <summary>
        /// Gets the ModelesRecents.
        /// </summary>
        public ObservableCollection<ModeleRecentVM> ModelesRecents
        {
            get => modelesRecents;
            private set => modelesRecents = value;
        }

        /// <summary>
        /// Indique si la liste des modèles récents n'est pas vide
        /// </summary>
        public bool HasModeleRecent => ModelesRecents.Count > 0;

        /// <summary>
        /// Indique si le système est en train de charger les sources.
        /// </summary>
        public bool IsChargementSources
        {
            get => isChargementSources;
            set { isChargementSources = value; OnPropertyChanged(isChargementSourcesPropertyName); }
        }

        /// <summary>
        /// Base-class sources first, then every local source of both local servers.
        /// </summary>
        public override IEnumerable<ISourceVM<SourceBase>> AllSources
        {
            get
            {
                foreach (ISourceVM<SourceBase> source in base.AllSources)
                    yield return source;

                foreach (ServeurLocalVM serveur in ServeurLocal)
                    foreach (SourceLocaleVM sourceLocale in serveur.Sources)
                        yield return sourceLocale;
            }
        }

        protected override IEnumerable<ISelectableProjetSourceVM> AllServers
        {
            get
            {
                foreach (ISelectableProjetSourceVM projetSource in base.AllServers)
                    yield return projetSource;

                foreach (ServeurLocalVM serveur in ServeurLocal)
                    yield return serveur;
            }
        }
        #endregion
        #region Méthodes privées

        protected override void AffecterSourcesLocale(bool isUniquementInstanceEnCours)
        {
            // Machine-wide sources are reloaded only for a full refresh. A current-instance
            // refresh leaves them as they are.
            if (!isUniquementInstanceEnCours)
                ChargerSourcesLocales();

            // The current-instance list is always rebuilt before the base class assigns its
            // sources.
            RemplirSourcesInstanceEnCours();
            base.AffecterSourcesLocale(isUniquementInstanceEnCours);
        }

        /// <summary>
        /// Affecter les sources locales
        /// </summary>
        private void ChargerSourcesLocales()
        {
            ServeurLocalVM serveurLocalVM = ServeurLocal.FirstOrDefault(s => s.EstServeurLocal);
            if (serveurLocalVM != null)
            {
                // Existing VMs are cleared before the manager reloads, so sources removed from
                // disk disappear from the list.
                serveurLocalVM.Sources.Clear();
                manager.ChargerServerLocal();
                foreach (SourceLocale sourceLocale in manager.ServeurSourcesLocales.SourceLocales)
                {
                    SourceLocaleVM sourceLocaleVM = new SourceLocaleVM(sourceLocale, this, SelecteurSource);
                    serveurLocalVM.Sources.Add(sourceLocaleVM);
                }
            }
        }

        /// <summary>
        /// Affecter les sources locales pour le rapport courant (lié au contexte)
        /// </summary>
        private void RemplirSourcesInstanceEnCours()
        {
            List<SourceLocale> listSourceLocaleTotal = new List<SourceLocale>();
            listSourceLocaleTotal.AddRange(manager.ServeurInstanceEnCours.SourceLocales);

            // Source VMs are rebuilt below, so the previous selection is remembered by persistence
            // name and reselected afterward. Only a current-instance source is remembered, because
            // only that list is rebuilt here.
            string nomSouceFichierPersistanceSelectionePrecedemment = null;
            SourceLocale sourceSelectionnePrecedemment = this.BuilderBaseDC?.ReportVM?.SelectedSourceBaseVM?.ObjetBinded as SourceLocale;

            if (sourceSelectionnePrecedemment != null && sourceSelectionnePrecedemment.IsInstanceEnCours())
                nomSouceFichierPersistanceSelectionePrecedemment = this.BuilderBaseDC?.ReportVM?.SelectedSourceBaseVM?.ObjetBinded.NomFichierPersistance;

            // The server whose EstServeurLocal is false holds the current instance's sources. The
            // other one holds the machine-wide sources loaded in ChargerSourcesLocales.
            ServeurLocalVM currentLocalServeur = ServeurLocal.FirstOrDefault(s => !s.EstServeurLocal);
            currentLocalServeur?.Sources.Clear();

            foreach (SourceLocale sourceLocale in listSourceLocaleTotal)
            {
                SourceLocaleVM sourceLocaleVM = new SourceLocaleVM(sourceLocale, this, SelecteurSource);
                currentLocalServeur?.Sources.Add(sourceLocaleVM);
            }

            // When the previously selected source no longer exists after reloading, nothing is
            // selected.
            if (!string.IsNullOrEmpty(nomSouceFichierPersistanceSelectionePrecedemment))
            {
                SourceLocaleVM selectedSource = currentLocalServeur?.Sources.FirstOrDefault(s => s.ObjetBinded.NomFichierPersistance == nomSouceFichierPersistanceSelectionePrecedemment);

                if (selectedSource != null)
                    selectedSource.IsSelected = true;
            }
        }

        protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
        {
            ItemsMenuAjoutSource.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.ServeurProjet, ConnexionServeurProjetCommand));
            ItemsMenuAjoutSource.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.SourceLocale, new DelegateCommand(AjouterNouvelleSource)));
            ItemsMenuAjoutSource.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.SourceExcelInstanceEnCours, new DelegateCommand(AjouterSourceDepuisInstanceExcel)));
            ItemsMenuAjoutSource.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.ImporterSource, new DelegateCommand(ImporterSourceLocale)));
        }

        public override bool SelectionnerSourceProjet(SourceProjetClientVM sourceProjet, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null)
        {
            // Rights are checked only when a user is logged on the project. Viewer access checks
            // the viewer option, and any other access checks the developer option.
            if (sourceProjet.ObjetBinded.UtilisateurLogged != null)
                if (!sourceProjet.ObjetBinded.GetProjet().GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(isAuthorizedForViewer ? EnumProduitsOptions.BuilderVisualisation : EnumProduitsOptions.BuilderCreation, sourceProjet.ObjetBinded.UtilisateurLogged))
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(isAuthorizedForViewer ? Traduction.rs_LUtilisateurXNaPasLesDroitsVisualisationDeRapport : Traduction.rs_LUtilisateurXNaPasLesDroitsCreationRapport, sourceProjet.ObjetBinded.UtilisateurLogged.NomUtilisateur), string.Empty));

                    return false;
                }

            return base.SelectionnerSourceProjet(sourceProjet, isAuthorizedForViewer, actionAvantOuvertureFenetre);
        }

        /// <summary>
        /// Verification si une source peut être editer.
        /// </summary>
        /// <param name="sourceBase">La source</param>
        /// <returns>TRUE si possible, FALSE sinon.</returns>
        internal override bool IsSourceSelectable(SourceBase sourceBase, bool isConnexionSafe)
        {
            //Tente de charger la source
            if (!ChargerSource2(sourceBase, false))
                return false;

            if (sourceBase is SourceLocale source)
            {
                //On interdit l'edition de ce type de source en freemium
                if (Editeur.IsEditeurFreemium && source.Configuration.TypeStructure == EnumStructure.Saisie)
                {
                    FreemiumHelper.PrevenirFreemium(Traduction.rs_ModificationDonneesSourceNonDisponibleVersionFreemium);
                    return false;
                }

                // The model complement must load before the wizard opens, since the wizard edits
                // it.
                IRetourAvecErreur retourAvecErreur = manager.ChargerComplementModele(source.ComplementModele, source);
                if (!retourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                    return false;
                }

                ChampMaskEditorVM dataContext = new ChampMaskEditorVM(BuilderBaseDC.ReportVM, manager, source, ObtenirLangueFormule(), false);

                // Changes are applied only when the wizard is confirmed. Cancelling leaves the
                // source as it was loaded.
                if (WindowManager.ShowWindow(new ConfigExcelWindow(dataContext), dataContext))
                {
                    AppliquerAssistantSourceLocale(dataContext, source, false, isConnexionSafe);
                    return true;
                }

                return false;
            }

            // Sources that are not local sources are never editable here, even after loading
            // succeeds.
            return false;
        }

        /// <summary>
        /// Supprimer une source locale en demandant la confirmation
        /// </summary>
        /// <param name="sourceLocaleVM">Le ViewModel de la source locale</param>
        internal bool SupprimerSource(SourceLocaleVM sourceLocaleVM)
        {
            if (Prompt.ShowMessage(Traduction.rs_VoulezVousSupprimerLaSource, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon, Traduction.rs_Confirmation) == EnumDialogResult.Oui)
            {
                foreach (ServeurLocalVM itemServeur in ServeurLocal)
                {
                    // The VM is removed from every server because a local source can belong to
                    // either the machine server or the current-instance server.
                    itemServeur.Sources.Remove(sourceLocaleVM);
                }

                manager.SupprimerSourceLocale(sourceLocaleVM.ObjetBinded);
                NettoyerModelesRecentsOrphelins();
                // The selection is cleared because it may point at the deleted source.
                BuilderBaseDC.ReportVM.SelectedSourceBaseVM = null;
                RaiseSourcesListsLibelles();
            }

            // Returns true whether or not the user confirmed the deletion.
            return true;
        }

        /// <summary>
        /// Vérifie si les modèles recents sont toujours valides et supprime ceux qui sont invalides
        /// </summary>
        private void NettoyerModelesRecentsOrphelins()
        {
            //On recupere les modeles recents depuis la preference
            List<ModeleRecent> modelesRecents = ((PreferenceBuilder)manager.Preference).ModelesRecents;

            bool isSupprMRecentEffectue = false;
            //Pour chaque modele recent on regarde qu'il existe une source correspondante dans la liste des sources
            foreach (ModeleRecent modeleRecent in modelesRecents.ToList())
            {
                // A recent model stays only if some source, whether a base or a local one, still
                // has its server and name.
                ISourceVM<SourceBase> sourceVM = AllSources.FirstOrDefault(source => string.Equals(source.NomServeur, modeleRecent.NomServeur, StringComparison.OrdinalIgnoreCase) && source.Nom == modeleRecent.NomConfiguration);

                //Si aucune source correspondante, on supprime le model recent
                if (sourceVM == null)
                {
                    isSupprMRecentEffectue = true;
                    modelesRecents.Remove(modeleRecent);
                }
            }

            //Si on a supprimé des modèles recents, on enregistre à nouveau la preference
            if (isSupprMRecentEffectue)
                manager.EnregistrerPreference();

            ConstruireListeModelesRecents();
        }

        /// <summary>
        /// Modifier une source en fonction du view model de l'assistant
        /// </summary>
        /// <param name="dataContext">L'assistant</param>
        /// <param name="source">La source à modifier</param>
        /// <param name="isNouvelleSource">Il s'agit d'une nouvelle source</param>
        /// <param name="isConnexionSafe">Indique si la sélection de la source dans l'affichage doit être évitée</param>
        private void AppliquerAssistantSourceLocale(AssistantSourceLocaleDC dataContext, SourceLocale source, bool isNouvelleSource, bool isConnexionSafe)
        {
            try
            {
                WindowHelper.SetCursorWait();
                // Capture the name and persistence name before any change; they are passed to
                // MettreAJourReferencesModele as the old values to replace.
                string nouveauNom = source.Nom;
                string nouveauNomPersistance = source.NomFichierPersistance;

                // Compute the rename flag before SetNom below; once the name has been overwritten
                // the comparison would always be false. A new source is never a rename.
                bool isRenommage = !isNouvelleSource && source.Nom != dataContext.ConfigurationVM.Nom;

                if (isNouvelleSource || isRenommage)
                    // Mise à jours du nom de la source locale si elle est nouvelle ou si son nom à changé
                    source.SetNom(dataContext.ConfigurationVM.Nom);

                if (isNouvelleSource)
                {
                    // Mise à jours du nom de la source locale si elle est nouvelle
                    source.NomFichierPersistance = $"{dataContext.ConfigurationVM.Nom}_{Guid.NewGuid().ToString()}";
                }

                // Mise à jours du modèle de la source locale
                source.ModeleFichier.ChangerConfiguration(dataContext.ConfigurationVM.ModeleFichier, true);
                // The configuration is changed first, then the model and the configuration are
                // copied from the wizard. Keep this order so the source ends up with exactly the
                // wizard's model and configuration.
                source.ModeleFichier.Copy(dataContext.ConfigurationVM.ModeleFichier, CopyArgs.Defaut);
                source.Configuration.Copy(dataContext.ConfigurationVM.ModeleFichier.Configuration, CopyArgs.Defaut);

                // The copy above brought in the wizard model's name, so the model is renamed back
                // to the source name for new or renamed sources.
                if (isNouvelleSource || isRenommage)
                    // Mise à jours du nom du nom de la source de modèle local avec le nom de la source locale
                    source.ModeleFichier.Nom = dataContext.ConfigurationVM.Nom;

                // References are rewritten only after the model has been copied, because the loop
                // walks the copied model's fields.
                if (isRenommage)
                    MettreAJourReferencesModele(dataContext, source, nouveauNom, nouveauNomPersistance);

                // New sources go to the current-instance server or to the machine server depending
                // on IsInstanceEnCours. The Contains checks keep a source from being added twice
                // to the model or shown twice in the list.
                if (isNouvelleSource)
                {
                    if (source.IsInstanceEnCours())
                    {
                        if (!manager.ServeurInstanceEnCours.SourceLocales.Contains(source))
                        {
                            // Ajout de la source au server
                            manager.ServeurInstanceEnCours.SourceLocales.Add(source);

                            SourceLocaleVM newSourceLocaleVM = new SourceLocaleVM(source, this, this.SelecteurSource);
                            ServeurLocal.FirstOrDefault(servLocVM => !servLocVM.EstServeurLocal)?.Sources.Add(newSourceLocaleVM);
                        }
                    }
                    else
                    {
                        if (!manager.ServeurSourcesLocales.SourceLocales.Contains(source))
                        {
                            // Ajout de la source au server
                            manager.ServeurSourcesLocales.SourceLocales.Add(source);

                            SourceLocaleVM newSourceLocaleVM = new SourceLocaleVM(source, this, this.SelecteurSource);
                            ServeurLocal.FirstOrDefault(servLocVM => servLocVM.EstServeurLocal)?.Sources.Add(newSourceLocaleVM);
                        }
                    }
                    RaiseSourcesListsLibelles();
                }
                else
                {
                    // Rafraichissement du type boolaine du champs
                    MettreAJourProvider(source.Nom);
                }

                // Enregistrement de la source
                IRetourAvecErreur retourAvecErreur = manager.EnregistrerSourceLocale(source);

                if (!retourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                    // This return inside the try skips the selection at the end. The finally block
                    // still restores the cursor.
                    return;
                }

                // Enregistrement du complément de modèle
                retourAvecErreur = manager.EnregistrerComplementModele(source, source.ComplementModele, source.IsInstanceEnCours());

                if (!retourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                    return;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }

            // This is reached only when both saves succeed or after a caught exception. A failed
            // save returns earlier.
            if (!isConnexionSafe)
                SelectionnerSourceDansReport(source);
        }

        /// <summary>
        /// Lorsque que le nom d'un modèle est modifié les liens vers les complements modèles vers les champs doivent être modifiés.
        /// </summary>
        /// <param name="dataContext">L'assistant</param>
        /// <param name="source">La source à modifier</param>
        /// <param name="ancienNom">L'ancien nom du modèle</param>
        /// <param name="ancienFichierPersistance">L'ancien nom de persistance du modèle</param>
        private void MettreAJourReferencesModele(AssistantSourceLocaleDC dataContext, SourceLocale source, string ancienNom, string ancienFichierPersistance)
        {
            // Remplace dans le model les références sur tout les complés
            foreach (ChampBase itemChamp in source.ModeleFichier.ChampDestinations)
            {
                if (itemChamp is Champ champ)
                    champ.TexteFormule.RemplacerNomModelePourModeleFichier(ancienNom, dataContext.ConfigurationVM.Nom);
            }

            //Met a jour le nom de persistance de la source
            source.NomFichierPersistance = RemplacerNomIgnorerCasse(source.NomFichierPersistance, ancienNom, dataContext.ConfigurationVM.Nom);

            //Supprimer l'ancien dossier
            manager.SupprimerDossierComplementModele(ancienFichierPersistance);

            //Mise a jour des modèles récents
            this.BuilderBaseDC.ManagerConfigurationVM.RenameRecentModel(ancienNom, dataContext.ConfigurationVM.Nom);
        }

        /// <summary>
        /// Retoure le nouveau nom de persistance
        /// </summary>
        /// <param name="nomFichierPersistance"></param>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <returns></returns>
        private string RemplacerNomIgnorerCasse(string nomFichierPersistance, string ancienNom, string nouveauNom)
        {
            string result = nomFichierPersistance;

            // When the old name does not occur in the persistence name, it is returned unchanged.
            if (nomFichierPersistance.Contains(ancienNom, StringComparison.OrdinalIgnoreCase))
                result = nomFichierPersistance.Remplacer(ancienNom, nouveauNom, StringComparison.OrdinalIgnoreCase);

            return result;
        }

        /// <summary>
        /// Met a jour l'UI du builder pour afficher la source
        /// </summary>
        /// <param name="source"></param>
        private void SelectionnerSourceDansReport(SourceLocale source)
        {
            //On la sélectionne
            this.BuilderBaseDC.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueSources;

            ISourceVM<SourceBase> sourceVM = AllSources.GetByNomOrDefault(source.NomFichierPersistance, s => s.ObjetBinded.NomFichierPersistance);

            if (sourceVM != null)
            {
                this.BuilderBaseDC.ReportVM.SelectedSourceBaseUndoRedo = sourceVM;

                this.BuilderBaseDC.ReportVM.CreerReportExecute();

                this.BuilderBaseDC.ReportVM.RaiseSourceRelatedPropertiesChanged();
            }
        }
        
        /// <summary>
        /// Exporter une source locale.
        /// </summary>
        /// <param name="source">La source à exporter.</param>
        internal void ExporterSourceLocale(SourceLocale source)
        {
            try
            {
                WindowHelper.SetCursorWait();
                bool isExporterFichier = false;
                bool isInstanceEnCours = false;
                string nomFichierAEnvoyerInstanceEnCours = null;

                // For a text file, or for Excel not from the current instance, the user chooses
                // whether to include the file. A current-instance workbook is always included,
                // because its data exists only in the open workbook.
                if (source.Configuration.StructureFichier is StructureTexte)
                {
                    //Si fichier texte on propose d'exporter le fichier source en plus de la configuration
                    isExporterFichier = Prompt.ShowQuestion(Traduction.rs_VoulezVousExporterLeFichierSourceEnPlusConfiguration) == EnumDialogResult.Oui;
                    nomFichierAEnvoyerInstanceEnCours = (source.Configuration.AccesFichier as AccesLocal)?.CheminFichier.GetPath();
                }
                else if (source.Configuration.StructureFichier is StructureExcel structureExcel)
                {
                    // Si fihcier excel de l'instance en cours
                    isInstanceEnCours = structureExcel.IsInstanceEnCours;

                    if (isInstanceEnCours)
                    {
                        isExporterFichier = true;
                        using RetourAvecErreurDisposable<TableurBase> tbl = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Figer, true, false);
                        if (!tbl.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(tbl);
                            return;
                        }

                        string tempName = tbl.Retour.NomClasseur;
                        // The open workbook is saved as a copy under the temp folder with the
                        // workbook's name, so the export can send a file on disk.
                        nomFichierAEnvoyerInstanceEnCours = PathHelper.Combiner(PathHelper.GetDossierTemporaire(), tempName);

                        // Names with no extension get the module extension. For example, a
                        // workbook named "Book1" becomes "Book1" plus that extension.
                        if (!PathHelper.HasExtension(tempName))
                            nomFichierAEnvoyerInstanceEnCours += PathHelper.MyModuleExtension;

                        tbl.Retour.EnregistrerCopieSous(nomFichierAEnvoyerInstanceEnCours);
                    }
                    else
                    {
                        //Si l'excel n'est pas celui de l'instance en cours on propose d'exporter le fichier source
                        isExporterFichier = Prompt.ShowQuestion(Traduction.rs_VoulezVousExporterLeFichierSourceEnPlusConfiguration) == EnumDialogResult.Oui;
                        nomFichierAEnvoyerInstanceEnCours = (source.Configuration.AccesFichier as AccesLocal)?.CheminFichier.GetPath();
                    }
                }

                // Cancelling the save dialog exits before any export. The finally block still
                // restores the cursor.
                if (Prompt.ShowSaveFileDialog(Traduction.rs_ChoixFichier, source.Nom, PathHelper.MyModuleExtensionWithoutDot, Constante.FiltreExportMySystem, false, out string nomFichier) != EnumDialogResult.Ok)
                    return;

                IRetourAvecErreur retour = manager.ExporterSource(source, source.NomFichierPersistance, nomFichier, isExporterFichier, nomFichierAEnvoyerInstanceEnCours, isInstanceEnCours);

                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                    return;
                }

                Prompt.ShowInformation(string.Format(Traduction.rs_ExportOk, nomFichier));
                return;
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Importer une source locale.
        /// </summary>
        private void ImporterSourceLocale()
        {
            // Import is not available in the freemium edition and returns before the builder is
            // locked.
            if (Editeur.IsEditeurFreemium)
            {
                FreemiumHelper.PrevenirFreemium();
                return;
            }

            // The builder stays locked while the dialog and the import run. Every path below
            // unlocks it again, including a failed import.
            SetBuilderLocked(true);

            //Choix d'un fichier
            if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, PathHelper.MyModuleExtensionWithoutDot, Constante.FiltreExportMySystem, true, out string nomFichier) == EnumDialogResult.Ok)
            {
                RetourAvecErreur<SourceLocale> resultat = manager.ImporterSource(nomFichier);

                if (!resultat.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultat);
                    SetBuilderLocked(false);
                    return;
                }

                SourceLocaleVM vm = new SourceLocaleVM(resultat.Retour, this, SelecteurSource);
                // Imported sources always go to the machine-wide server, never to the current
                // instance.
                ServeurLocal.FirstOrDefault(servLocVM => servLocVM.EstServeurLocal)?.Sources.Add(vm);

                manager.EnregistrerSourceLocale(resultat.Retour);
                RaiseSourcesListsLibelles();
            }

            SetBuilderLocked(false);
        }

        protected override void PostActualisationServeurProjet(ServeurProjetVM serveurVM)
        {
            base.PostActualisationServeurProjet(serveurVM);

            //Réinitialise sa selection au niveau des rapport car on REFRESH les rapports qui appartiennent aux serveurs rafraichis
            this.BuilderBaseDC.ReportVM.SelectedModelePubliedVM = null;
            this.BuilderBaseDC.ReportVM.SelectedDossierPublied = null;
            this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM = null;
        }

        /// <summary>
        /// Retourne la langue effective à utilisée pour la formule
        /// </summary>
        private EnumLangue ObtenirLangueFormule() => manager.GetLangueEffectivePourFormule();

        /// <summary>
        /// Actualise la source tableur
        /// </summary>
        /// <param name="isUniquementInstanceEnCours">Uniquement l'installe en cours</param>
        internal async Task ChargerSourcesAsync(bool isUniquementInstanceEnCours, TableurBase tableur)
        {
            // The loading flag is reset in finally, so the indicator never stays on after an
            // exception.
            IsChargementSources = true;

            try
            {
                // Reading the spreadsheet runs on a worker thread. After the await, the lists are
                // rebuilt on the calling context.
                IRetourAvecErreur retourAvecErreur = await Task.Run<IRetourAvecErreur>(() =>
                {
                    return manager.ChargerSourceInstanceEnCours(tableur, true);
                });

                if (!retourAvecErreur.IsOperationReussie)
                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                else
                    AffecterSourcesLocale(isUniquementInstanceEnCours);
            }
            finally
            {
                IsChargementSources = false;
            }
        }

        #region Source excel de l'instance en cours

        /// <summary>
        /// Chargement de la source
        /// </summary>
        /// <param name="sourceBase">La source à charger</param>
        /// <param name="isConnexionSafe">Mode de connexion transmis au chargement</param>
        /// <returns>TRUE si le chargement a réussi, FALSE sinon.</returns>
        internal bool ChargerSource2(SourceBase sourceBase, bool isConnexionSafe)
        {
            // Déconnecte la source si c'est une source projet
            DeconnecterSourceProjet(sourceBase);

            RetourAvecListErreur retour = manager.ChargerSource(sourceBase, isConnexionSafe);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Déconnecte la source projet du serveur et de MySystem.
        /// </summary>
        /// <param name="source">Le modèle de référence</param>
        private void DeconnecterSourceProjet(SourceBase source)
        {
            if (source is SourceProjetBuilder sourceBuilder)
            {
                // On se déconnecte du projet
                sourceBuilder.Deconnecter(true);

                // On se deconnecte de mysystem
                sourceBuilder.DeconnecterUtilisateurMySystem();

                // Si le projet etait le projet de la source selectionner alors on reset l'UI
                if (this.BuilderBaseDC?.ReportVM?.SelectedSourceBaseVM != null &&
                    source == this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM.ObjetBinded)
                {
                    ReinitialiserVueSources();
                }
            }
        }

        #endregion

        /// <summary>
        /// Cette méthode permet de construire la liste des modèles récents
        /// </summary>
        protected override void ConstruireListeModelesRecents()
        {
            // Replaces the collection instead of clearing it. The setter raises no notification,
            // so both change events below are raised explicitly.
            ModelesRecents = new ObservableCollection<ModeleRecentVM>();

            // With no preferences loaded, the list stays empty.
            if (manager.Preference != null)
                foreach (ModeleRecent item in ((PreferenceBuilder)manager.Preference).ModelesRecents)
                {
                    ModelesRecents.Add(new ModeleRecentVM(item, this.BuilderBaseDC));
                }

            OnPropertyChanged(modelesRecentsPropertyName);
            OnPropertyChanged(hasModeleRecentPropertyName);
        }

        /// <summary>
        /// Gères la suppression d'un modèle récent.
        /// </summary>
        /// <param name="modeleRecent"></param>
        internal override void OnRecentModelAdded(ModeleRecent modeleRecent)
        {
            // On supprime le modèle recent de la preference
            ((PreferenceBuilder)manager.Preference).ModelesRecents.Remove(modeleRecent);
            manager.EnregistrerPreference();

            // On supprime dans la liste des modèle recent du builder
            ObservableCollectionHelper.Remove(ModelesRecents, modele => modele.ObjetBinded == modeleRecent);

            OnPropertyChanged(hasModeleRecentPropertyName);
        }

        /// <summary>
        /// Crée une source Locale
        /// </summary>
        private void AjouterNouvelleSource()
        {
            IsMenuAjoutSourceChecked = false;

            // A brand-new source has nothing to load, so its complement is marked as already
            // loaded before the wizard opens.
            SourceLocale source = new SourceLocale(new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), NomHelper.NouveauNom(AllSources, Traduction.rs_MaSource, false)) { ComplementModele = { IsCharged = true } };
            ChampMaskEditorVM dataContext = new ChampMaskEditorVM(BuilderBaseDC.ReportVM, manager, source, ObtenirLangueFormule(), true);

            if (WindowManager.ShowWindow(new ConfigExcelWindow(dataContext), dataContext))
            {
                AppliquerAssistantSourceLocale(dataContext, source, true, false);
            }
        }

        private void AjouterSourceDepuisInstanceExcel()
        {
            IsMenuAjoutSourceChecked = false;

            bool hasChart = false;

            // Yes means the source is bound to the current workbook (hasChart), No means a
            // standalone Excel source, and Cancel creates nothing.
            EnumDialogResult resultDialog = Prompt.ShowMessage(Traduction.rs_SouhaitezVousAjouterSourceFromClasseurExcelEnCours, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNonAnnuler, Traduction.rs_AjouterSourceExcelInstanceEnCours);

            if (resultDialog == EnumDialogResult.Annuler)
                return;

            if (resultDialog == EnumDialogResult.Oui)
                hasChart = true;

            CreerSourceDepuisCellules(hasChart, string.Empty, null);
        }

        internal void AjouterSourceDepuisSelectionTableur(EventHandler contentRendered)
        {
            try
            {
                string selection;

                // The connection is disposed before the product window is shown and the wizard
                // opens.
                using (RetourAvecErreurDisposable<TableurBase> tbl = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.NePasFiger, true, true))
                {
                    if (!tbl.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(tbl);
                        return;
                    }

                    FeuillePlage feuillePlage = tbl.Retour.GetSelectionActiveBasique();
                    // A named range is used as it is. Otherwise the sheet name is prefixed with
                    // the symbol from Traduction.diverseSymboleEtComercial.
                    selection = feuillePlage.IsZoneNommed ? feuillePlage.Plage : feuillePlage.Feuille + Traduction.diverseSymboleEtComercial + feuillePlage.Plage;
                }

                AppHelper.ShowProduit();

                BuilderBaseDC.ReportVM.SelectedModelePubliedVM = null;
                BuilderBaseDC.ReportVM.SelectedDossierPublied = null;

                CreerSourceDepuisCellules(true, selection, contentRendered);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
        }

        private void CreerSourceDepuisCellules(bool hasChart, string selection, EventHandler contentRendered)
        {
            // Configuration avec instance en cours
            ConfigurationFichier configEnCours = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
            ((StructureExcel)configEnCours.StructureFichier).IsInstanceEnCours = hasChart;
            configEnCours.StructureFichier.IsUtiliseCache = !hasChart;
            ((StructureExcel)configEnCours.StructureFichier).CheminCellules = selection;

            SourceLocale sourceEnCours = new SourceLocale(configEnCours, NomHelper.NouveauNom(AllSources, Traduction.rs_MaSource, false)) { ComplementModele = { IsCharged = true } };
            ((StructureExcel)((ModeleFichier)sourceEnCours.ComplementModele.Modele).Configuration.StructureFichier).IsInstanceEnCours = hasChart;

            ChampMaskEditorVM assistantEnCoursDataContext = new ChampMaskEditorVM(BuilderBaseDC.ReportVM, manager, sourceEnCours, ObtenirLangueFormule(), true);
            ConfigExcelWindow assistantEnCoursView = new ConfigExcelWindow(assistantEnCoursDataContext);

            // Lets the caller react once the wizard has rendered.
            if (contentRendered != null)
                assistantEnCoursView.ContentRendered += contentRendered;

            bool result = WindowManager.ShowWindow(assistantEnCoursView, assistantEnCoursDataContext);
            if (result)
                AppliquerAssistantSourceLocale(assistantEnCoursDataContext, sourceEnCours, true, false);
        }

        #region Commandes

        /// <summary>
        /// Recupère la valeur indiquant si on affiche ou non les commandes du menu contextuel des sources
        /// </summary>
        public bool IsExportVisible => true;

        /// <summary>
        /// Test si possible de 'Exporter un fichier source'
        /// </summary>
        /// <param name="source">La source</param>
        /// <returns>TRUE si possible, FALSE sinon.</returns>
        public bool ExporterSourceCanExecute(SourceBase source)
        {
            return source is SourceLocale;
        }

        /// <summary>
        /// 'Exporter un fichier source'
        /// </summary>
        /// <param name="source">La source</param>
        public void ExporterSourceExecute(SourceBase source)
        {
            if (source is SourceLocale sourceLocale)
            {
                ExporterSourceLocale(sourceLocale);
            }
        }

        private ICommand editerSourceCommand;

        /// <summary>
        /// Commande permettant d'éditer une source
        /// </summary>
        public ICommand EditerSourceCommand
        {
            get
            {
                // Created lazily and reused, so bindings always see the same command instance.
                return editerSourceCommand = editerSourceCommand ?? new DelegateCommand<SourceBase>(EditerSourceBase, EstSourceNonNulle, false);
            }
        }

        /// <summary>
        /// Indique si la source est renseignée
        /// </summary>
        internal static bool EstSourceNonNulle(SourceBase source)
        {
            return source != null;
        }

        /// <summary>
        /// Edite la source ( ouvre l'assistant )
        /// </summary>
        /// <param name="param">Le paramètre donnée par la commande</param>
        internal void EditerSourceBase(SourceBase param)
        {
            IsSourceSelectable(param, false);
        }

        private DelegateCommand rechargerSourceCommand;

        /// <summary>
        /// Commande permettant de rechargé une source
        /// </summary>
        public ICommand RechargerSourceCommande
        {
            get
            {
                return rechargerSourceCommand = rechargerSourceCommand ?? new DelegateCommand(RechargerSourceSelectionnee, PeutRechargerSource);
            }
        }

        private bool PeutRechargerSource()
        {
            // Reloading needs a selected source. Both reload branches rely on this selection.
            return (this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM != null);
        }

        /// <summary>
        /// Recharge la source sélectionnée depuis le report, ou recharge l'ensemble des sources sinon
        /// </summary>
        private void RechargerSourceSelectionnee()
        {
            // In the report or field views, only the selected source is reloaded. In any other
            // view, all current-instance sources are reloaded.
            if (MyCore.FW.Helper.ExtensionsHelper.IsIn(this.BuilderBaseDC.ReportVM.EtatVisualisationBuilder, EnumEtatVisualisationBuilder.VueReportFinal, EnumEtatVisualisationBuilder.VueChamp))
            {
                // Recuperation de la source sélectionnée
                ISourceVM<SourceBase> sourceVM = this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM;
                IRetourAvecErreur retour = manager.ChargerSource(sourceVM.ObjetBinded, true);

                // A failed load is reported, but a project source still goes through the rights
                // check and authentication below.
                if (!retour.IsOperationReussie)
                    Prompt.ShowRetourAvecErreur(retour);

                // Chargement de la source, si c'est une source projet
                SourceBase sourceBase = sourceVM.ObjetBinded;
                if (sourceBase is SourceProjetBuilder sourceProjet)
                {
                    // On récupère le serveur de la source
                    SourceProjetClientVM? clientVM = (SourceProjetClientVM)AllSources.First(source => source.ObjetBinded == sourceProjet) as SourceProjetClientVM;

                    // Vérification des droits de l'utilisateur sur le produit
                    if (clientVM.ObjetBinded.UtilisateurLogged != null && !clientVM.ObjetBinded.GetProjet().GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(GetProduitsOptions(), clientVM.ObjetBinded.UtilisateurLogged))
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_LUtilisateurXNaPasLesDroitsCreationRapport, clientVM.ObjetBinded.UtilisateurLogged.NomUtilisateur), string.Empty));
                        return;
                    }

                    // The model and connection are reloaded unless the user abandons
                    // authentication.
                    if (ProcessusAuthentification.ProcederAuthentification(clientVM.ObjetBinded, manager, true, (sourceClient, projet) => clientVM as IAuthentificationPersistanceMySystemCallback, false).Resultat != EnumRetour.iOperationAbandonnee)
                    {
                        retour = sourceProjet.ChargerModeleEtConnexion((Modele)this.BuilderBaseDC.ReportVM.SelectedComplementModeleVM.ObjetBinded.Modele, true);
                        if (!retour.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retour);
                            return;
                        }
                    }
                }
            }
            else
            {
                RechargerSourcesAsync();
            }
        }

        /// <summary>
        /// Recharge l'ensemble des sources de l'instance en cours.
        /// </summary>
        private async void RechargerSourcesAsync()
        {
            // The selection is cleared before reloading because the source VMs are recreated.
            this.BuilderBaseDC.ReportVM.SelectionnerSource(null);

            await ChargerSourcesAsync(true, null);
        }

        private DelegateCommand deconnecterMySystemCommand;

        /// <summary>
        /// Commande permettant de se déconnecter du projet de la source
        /// </summary>
        public ICommand DeconnecterMySystemCommand
        {
            get
            {
                return deconnecterMySystemCommand = deconnecterMySystemCommand ?? new DelegateCommand(DeconnecterProjetBuilder);
            }
        }

        private void DeconnecterProjetBuilder()
        {
            // Recuperation de la source projet
            SourceProjetBuilder? sourceProjet = this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM?.ObjetBinded as SourceProjetBuilder;
            if (sourceProjet == null)
                return;

            // Confirmation de la réinitialisation du report
            if (MyCore.FW.Helper.ExtensionsHelper.IsIn(this.BuilderBaseDC.ReportVM.EtatVisualisationBuilder, EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal))
                if (Prompt.ShowQuestion(Traduction.rs_DeconnexionReinitialisationReport) == EnumDialogResult.Non)
                    return;

            // Déconnexion du serveur
            sourceProjet.Deconnecter(true);
            // The stay-connected flag is cleared and then persisted with the server settings
            // below.
            sourceProjet.Configuration.IsResterConnected = false;

            // On se déconnecte de mysystem
            sourceProjet.DeconnecterUtilisateurMySystem();

            // On sauvegarde les parametres de connexion
            ManagerConfigurationProjet.EnregistrerServeursProjets();

            // Reset de l'etat graphique de la fenetre
            ReinitialiserVueSources();
        }

        internal void ReinitialiserVueSources()
        {
            this.BuilderBaseDC.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueSources;

            if (this.BuilderBaseDC.ReportVM.SelectedSourceProjetBuilder != null)
            {
                // The published models of each folder are cleared before the folders themselves.
                foreach (DossierPubliedVM itemDossier in this.BuilderBaseDC.ReportVM.SelectedSourceProjetBuilder.Dossiers)
                {
                    itemDossier.ModelesAutorised.Clear();
                }

                this.BuilderBaseDC.ReportVM.SelectedSourceProjetBuilder?.Dossiers.Clear();
            }

            this.BuilderBaseDC.ReportVM.SelectedModelePubliedVM = null;
            this.BuilderBaseDC.ReportVM.SelectedDossierPublied = null;
            this.BuilderBaseDC.ReportVM.SelectedSourceBaseVM = null;

            // Efface la pile undo/redo
            this.BuilderBaseDC.UndoRedoManager.ViderUndoRedo();
        }

        #endregion

        /// <summary>Obtient le produit option corrspondant à cet object</summary>
        /// <returns>Le produit option</returns>
        internal override EnumProduitsOptions GetProduitsOptions()
        {
            return EnumProduitsOptions.BuilderCreation;
        }

        /// <summary>
        /// True when any server, whether a project or a local one, has a non-null URL.
        /// </summary>
        public override bool HasSource => AllServers.Any(s => s.UrlServeur != null);



        #endregion
    }
}
