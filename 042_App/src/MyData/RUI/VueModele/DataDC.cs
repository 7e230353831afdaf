/*
 * Main-window view model of the data application, holding the selected project, the current view
 * state, a status-bar message that clears itself, the sidebar sizes, the undo/redo manager and the
 * ribbon commands. The constructor wires the pieces together in dependency order, and the
 * undo/redo manager reads the current selection through a delegate rather than a stored reference.
 * Assigning SelectedProjetData loads the new project, refreshes the title and recomputes the debug
 * menu label. DeconnecterProjet undoes all of that in a fixed sequence: confirm the save, release
 * locks, clear undo/redo, disconnect the source, persist the servers, close the project windows,
 * clear the selection and return to the initial view.
 */
using System;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using App.Views;
using MyCore.FW.Helper;
using MyData.BI.AnnotationModele.Classe;
using MyData.BI.DataInterne.Classe;
using MyData.BI.DataMember.Classe;
using MyData.BI.DataModele.Classe;
using MyData.BI.DataStockage.Classe;
using MyData.BI.DataStockage.Helper;
using MyData.RUI.MyPreference;
using MyData.RUI.VueModele.Commande;
using MyData.RUI.VueModele.ETL;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Helper;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyManager.ManagerConfiguration.Interface;
using MyKernel.BI.MyManager.MySerializer.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.Fenetres;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using DelegateCommand = GalroVik.RUI.VueModele.DelegateCommand;

namespace MyData.RUI.VueModele
{
    public sealed partial class DataDC : VueModeleBase, IStatusBar
    {
        #region Private Fields

        /// <summary>
        /// Client manager passed to the constructor and shared with ManagerConfigurationDataVM; it
        /// supplies the preferences, the language manager and preference persistence.
        /// </summary>
        private readonly ManagerProjetClient managerProjetClient;
        /// <summary>
        /// One-shot timer that empties StatusMessage 5000 ms after each non-empty message is set.
        /// </summary>
        private readonly Timer timerStatusMessage;
        private readonly WorkerManager workerManager;
        private readonly RSSManagerVM rssManagerVM;
        private readonly ToasterManagerVM toasters;
        /// <summary>
        /// Declared with the base type but built as a ProjectUndoRedoManager in the constructor.
        /// </summary>
        private readonly UndoRedoManagerForIModifiable undoRedoManager;
        private readonly ManagerConfigurationDataVM managerConfigurationDataVM;

        private string statusMessage;
        private EnumEtatVisualisationData etatVisualisation;
        private ProjetDataDC selectedProjetData;
        private string nomUtilisateurLogged;
        /// <summary>
        /// Default sizes of 130 for the bottom band and 230 for the models zone match what
        /// AfficherBarresLaterales restores; MasquerBarresLaterales sets all three to 0.
        /// </summary>
        private GridLength hauteurBandeauInferieur = new GridLength(130d);
        private double hauteurMiniBandeauInferieur = 130d;
        private GridLength largeurZoneModeles = new GridLength(230d, GridUnitType.Pixel);
        /// <summary>
        /// Starts as the bare label; RafraichirLibelleMenuCreerTableAVide appends the active suffix
        /// when the selected project has the flag on.
        /// </summary>
        private string menuDebugItemCreerTableAVideLibelle = Traduction.rs_CreerTableAVideDansDatawarehouse;
        /// <summary>
        /// Set only through SetBarresLateralesVisibles and read through GetBarresLateralesVisibles;
        /// the hide and show commands leave it unchanged.
        /// </summary>
        private bool isBarresLateralesVisibles;

        /// <summary>
        /// Command fields stay null until their property is first read; that getter then creates
        /// the DelegateCommand and caches it here, so every later read returns the same instance.
        /// </summary>
        private ICommand enregistrerProjetCommand;
        private ICommand rechargerModeleCommand;
        private ICommand aProposCommand;
        private ICommand manExCommand;
        private ICommand manuelAutoformationCommand;
        private ICommand ouvrirPreferenceCommand;
        private ICommand langueCommand;
        private ICommand retourAccueilCommand;
        private ICommand deconnexionCommand;
        private ICommand changerMotDePasseCommand;
        private ICommand masquerBarresLateralesCommand;
        private ICommand afficherBarresLateralesCommand;
        private ICommand creerTableAVideCommand;

        #endregion

        #region Private Fields

        // ReSharper disable UnusedMember.Local

        private static readonly string isRubanReduitPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.IsRubanReduit);
        /// <summary>
        /// Property names are resolved once from expressions and reused in each OnPropertyChanged
        /// call, so renaming a property keeps its notification in step.
        /// </summary>
        private static readonly string statusMessagePropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.StatusMessage);
        private static readonly string etatVisualisationPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.EtatVisualisation);
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can raise the
        /// IsAfficherMapping notification.
        /// </summary>
        internal static readonly string isAfficherMappingPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.IsAfficherMapping);
        private static readonly string selectedProjetDataPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.SelectedProjetData);
        private static readonly string nomUtilisateurLoggedPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.NomUtilisateurLogged);
        private static readonly string hauteurBandeauInferieurPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.HauteurBandeauInferieur);
        private static readonly string hauteurMiniBandeauInferieurPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.HauteurMiniBandeauInferieur);
        private static readonly string largeurZoneModelesPropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.LargeurZoneModeles);
        private static readonly string menuDebugItemCreerTableAVideLibellePropertyName = ReflexionHelper<DataDC>.GetNomMembreAvecAjout(x => x.MenuDebugItemCreerTableAVideLibelle);

        // ReSharper restore UnusedMember.Local
        #endregion

        #region Constructeur

        /// <summary>
        ///     Constructeur.
        /// </summary>
        public DataDC(ManagerProjetClient managerConfigurationData)
        {
            // Must be created first, because the next line passes it to RSSManagerVM through
            // GetWorkerManager(); swapping the two lines would hand over null.
            workerManager = new WorkerManager();
            rssManagerVM = new RSSManagerVM(GetWorkerManager(), managerConfigurationData);
            managerProjetClient = managerConfigurationData;
            // Takes a factory for undo items and a getter for the selection, so it sees whichever
            // project is selected when an action is recorded; no project is selected at
            // construction.
            undoRedoManager = new ProjectUndoRedoManager(CreerUndoRedoItem, this, GetSelectedProjetData);
            // Reads the UndoRedoManager property, so undoRedoManager must already be assigned on
            // the line above.
            managerConfigurationDataVM = new ManagerConfigurationDataVM(managerProjetClient, UndoRedoManager, this);
            // Loads preferences before anything reads IsRubanReduit, whose getter casts and
            // dereferences the loaded preference object.
            managerProjetClient.ChargerPreference();

            // With AutoReset false, each Start fires Elapsed at most once; the StatusMessage
            // setter restarts it for each new message.
            timerStatusMessage = new Timer(5000) { AutoReset = false };
            timerStatusMessage.Elapsed += OnTimerStatusMessageElapsed;
            toasters = new ToasterManagerVM();
        }

        #endregion

        #region Proprietes proxy

        /// <summary>
        /// Exposes the RSS view model built in the constructor with the worker manager and client
        /// manager.
        /// </summary>
        public RSSManagerVM RSSManagerVM => rssManagerVM;

        /// <summary>
        ///     Obtient le gestionnaire des notifications.
        /// </summary>
        public ToasterManagerVM Toasters => toasters;

        #endregion

        #region Proprietes

        /// <summary>
        ///     Obtient ou définit si le ruban de l'application est reduit
        /// </summary>
        public bool IsRubanReduit
        {
            // Has no backing field; the value lives in the preference object.
            get => GetPreferenceData().IsRubanReduit;
            set
            {
                // The setter writes, notifies and saves the preferences on every assignment, even
                // when the value is unchanged.
                GetPreferenceData().IsRubanReduit = value;

                OnPropertyChanged(isRubanReduitPropertyName);

                managerProjetClient.EnregistrerPreference();
            }
        }

        /// <summary>
        ///     Obtient le manager de Undo/ Redo.
        /// </summary>
        public UndoRedoManagerForIModifiable UndoRedoManager => undoRedoManager;

        /// <summary>
        ///     Obtient ou définit le message de la status bar.
        /// </summary>
        public string StatusMessage
        {
            // Returns the raw message; the timer clears it later through the setter, not directly.
            get => statusMessage;
            set
            {
                // Example: "A" is set at t=0s and "B" at t=3s; the timer is stopped and restarted,
                // so B stays visible until t=8s. Null or empty stops the timer without restarting
                // it, and the timer's own empty assignment ends the cycle this way.
                statusMessage = value;

                // si on remplace le message, on stop et on relance le chronometre, comme ca, si le message disparait, on perd pas de temps
                timerStatusMessage.Stop();
                if (!string.IsNullOrEmpty(value))
                {
                    timerStatusMessage.Start();
                }

                // The notification is raised for every assignment, including the empty string set
                // when the timer elapses.
                OnPropertyChanged(statusMessagePropertyName);
            }
        }

        /// <summary>
        ///     Obtient ou définit l'état de visualisation de la fenetre principale.
        /// </summary>
        public EnumEtatVisualisationData EtatVisualisation
        {
            get => etatVisualisation;
            set
            {
                // Reassigning the current state does nothing: no notification is raised and the
                // selection is not cleared.
                if (value == etatVisualisation)
                {
                    return;
                }

                switch (value)
                {
                    // Returning to the initial view clears the selection before the new state is
                    // stored, so the selection setter's side effects, such as closing the ETL
                    // window, run while the old state is still current.
                    case EnumEtatVisualisationData.VueInitiale:
                        SelectedProjetData = null;
                        break;
                    case EnumEtatVisualisationData.VueProjet:
                        break;
                    case EnumEtatVisualisationData.VueModele:
                        break;
                    case EnumEtatVisualisationData.VueHierarchie:
                        break;
                    // ReSharper disable once RedundantCaseLabel
                    default:
                        // A value outside the four handled states throws before anything is
                        // changed.
                        throw new ArgumentOutOfRangeException();
                }

                etatVisualisation = value;
                OnPropertyChanged(etatVisualisationPropertyName);
                // IsAfficherMapping is computed from EtatVisualisation, so its binding has to be
                // told to refresh as well.
                OnPropertyChanged(isAfficherMappingPropertyName);
                // After a switch to VueInitiale the selection is already null, so no command state
                // is refreshed.
                SelectedProjetData?.NotifierEtatCommandes();
            }
        }

        /// <summary>
        ///     Obtient ou définit si on affiche le menu de mapping global.
        /// </summary>
        public bool IsAfficherMapping =>
            SelectedProjetData?.IsLoading == false && EtatVisualisation.IsIn(EnumEtatVisualisationData.VueProjet, EnumEtatVisualisationData.VueModele, EnumEtatVisualisationData.VueHierarchie);

        /// <summary>
        ///     Obtient ou définit les données du menu de configuration des datas.
        /// </summary>
        public ManagerConfigurationDataVM ManagerConfigurationDataVM => managerConfigurationDataVM;

        /// <summary>
        /// Only code in this assembly can change the selection; the setter does not compare old and
        /// new values, so reassigning the same project reloads it.
        /// </summary>
        public ProjetDataDC SelectedProjetData
        {
            get => selectedProjetData;
            internal set
            {
                // si on deselectionne le projet data on doit fermer la fenetre du projetDC
                if (value == null && selectedProjetData?.GetExecutionETL() != null)
                {
                    // Runs only on deselection; switching directly from one project to another
                    // leaves the old project's ETL window open.
                    WindowManager.CloseWindow(selectedProjetData.GetExecutionETL(), false);
                }

                selectedProjetData = value;
                // The notification is raised before the new project loads, so bindings first see
                // the project in its unloaded state.
                OnPropertyChanged(selectedProjetDataPropertyName);

                // A newly selected project loads its tree, its published folders and its models.
                value?.ChargerProjet();

                // Refreshes the configuration view model's title for the new selection.
                ManagerConfigurationDataVM?.OnTitreChanged();

                // The label depends on the selected project's IsCreerTableAVide flag, so it is
                // recomputed on each selection change; with no project, the base label is shown.
                RafraichirLibelleMenuCreerTableAVide();
            }
        }

        /// <summary>
        ///     Obtient ou définit le nom de l'utilisateur logge.
        /// </summary>
        public string NomUtilisateurLogged
        {
            get => nomUtilisateurLogged;
            set
            {
                // Filled by UpdateNomUtilisateurLogged; null when no user is logged.
                nomUtilisateurLogged = value;
                OnPropertyChanged(nomUtilisateurLoggedPropertyName);
            }
        }

        /// <summary>
        ///     Obtient ou définit la hauteur de la zone de la grid principale.
        /// </summary>
        public GridLength HauteurBandeauInferieur
        {
            get => hauteurBandeauInferieur;
            set
            {
                // No equality check; each assignment raises a notification.
                hauteurBandeauInferieur = value;
                OnPropertyChanged(hauteurBandeauInferieurPropertyName);
            }
        }

        /// <summary>
        ///     Obtient ou définit la hauteur de la zone de la grid principale.
        /// </summary>
        public double HauteurMiniBandeauInferieur
        {
            get => hauteurMiniBandeauInferieur;
            // Private setter, so only the hide and show commands change the minimum height.
            private set
            {
                hauteurMiniBandeauInferieur = value;
                OnPropertyChanged(hauteurMiniBandeauInferieurPropertyName);
            }
        }

        /// <summary>
        ///     Obtient ou définit la largeur de la zone de la grid principale.
        /// </summary>
        public GridLength LargeurZoneModeles
        {
            get => largeurZoneModeles;
            set
            {
                // Kept in pixels, 230 when shown and 0 when hidden.
                largeurZoneModeles = value;
                OnPropertyChanged(largeurZoneModelesPropertyName);
            }
        }

        /// <summary>
        ///     Obtient la version du logiciel.
        /// </summary>
        public static string VersionProduit => $"{Traduction.rs_Version} : {Editeur.VersionComplete}";

        /// <summary>
        ///     Libellé du menu item du menu de debug creer-une-table-vide-dans-le-datawarehouse.
        /// </summary>
        public string MenuDebugItemCreerTableAVideLibelle
        {
            get => menuDebugItemCreerTableAVideLibelle;
            set
            {
                // Set by RafraichirLibelleMenuCreerTableAVide with the base label plus an optional
                // active suffix.
                menuDebugItemCreerTableAVideLibelle = value;
                OnPropertyChanged(menuDebugItemCreerTableAVideLibellePropertyName);
            }
        }

        #endregion

        #region Commandes

        /// <summary>
        ///     Obtient la commande d'enregistrement du projet courant.
        /// </summary>
        public ICommand EnregistrerProjet => enregistrerProjetCommand ?? (enregistrerProjetCommand = new DelegateCommand(ExecuterEnregistrerProjet, CanEnregistrerProjet));

        /// <summary>
        ///     Obtient la commande de rechargement des modeles du projet selectionné.
        /// </summary>
        public ICommand RechargerModeleCommand => rechargerModeleCommand ?? (rechargerModeleCommand = new DelegateCommand(RechargerModele));

        /// <summary>
        ///     Obtient la commande d'annulation du dernier changement.
        /// </summary>
        public ICommand AnnulerCommand => UndoRedoManager.AnnulerCommand;

        /// <summary>
        ///     Obtient la commande permettant de rétablir le dernier changement.
        /// </summary>
        public ICommand RetablirCommand => UndoRedoManager.RetablirCommand;

        /// <summary>
        ///     Obtient la commande à propos.
        /// </summary>
        public ICommand AProposCommand => aProposCommand ?? (aProposCommand = new DelegateCommand(AfficherAPropos));

        /// <summary>
        ///     Obtient la commande de signal d'un bug.
        /// </summary>
        public ICommand ManExCommand => manExCommand ?? (manExCommand = new DelegateCommand(AfficherManEx));

        /// <summary>
        ///     Obtient la commande pour afficher le manuel d'autoformation.
        /// </summary>
        public ICommand ManuelAutoformationCommand => manuelAutoformationCommand ?? (manuelAutoformationCommand = new DelegateCommand(AfficherManuelAutoformation));
        /// <summary>
        ///     Obtient la commande pour ouvrir les préférences.
        /// </summary>
        public ICommand OuvrirPreferenceCommand => ouvrirPreferenceCommand ?? (ouvrirPreferenceCommand = new DelegateCommand(OuvrirPreference));
        
        /// <summary>
        ///     Obtient la commande changer la langue.
        /// </summary>
        public ICommand LangueCommand => langueCommand ?? (langueCommand = new DelegateCommand<EnumLangue>(ChangerLangue));
        /// <summary>
        ///     Obtient la commande depuis le ruban pour retourner à l'accueil.
        /// </summary>
        public ICommand RetourAccueilCommand => retourAccueilCommand ?? (retourAccueilCommand = new DelegateCommand(RetourAccueil));

        /// <summary>
        ///     Obtient la commande pour changer de mot de passe.
        /// </summary>
        public ICommand ChangerMotDePasseCommand => changerMotDePasseCommand ?? (changerMotDePasseCommand = new DelegateCommand(ChangerMotDePasse, CanChangerMotDePasse));

        /// <summary>
        ///     Obtient la commande depuis la user-interface pour se déconnecter du serveur et du projet et revenir à l'accueil.
        /// </summary>
        public ICommand DeconnexionCommand => deconnexionCommand ?? (deconnexionCommand = new DelegateCommand(Deconnexion));

        /// <summary>
        ///     Obtient la commande du ruban qui masque les barres lateraux.
        /// </summary>
        public ICommand MasquerBarresLateralesCommand => masquerBarresLateralesCommand ?? (masquerBarresLateralesCommand = new DelegateCommand(MasquerBarresLaterales, CanMasquerBarresLaterales));

        /// <summary>
        ///     Obtient la commande du ruban qui affiche les barres lateraux.
        /// </summary>
        public ICommand AfficherBarresLateralesCommand => afficherBarresLateralesCommand ?? (afficherBarresLateralesCommand = new DelegateCommand(AfficherBarresLaterales, CanAfficherBarresLaterales));

        /// <summary>
        /// Toggles the flag on the selected project and does nothing when none is selected; it has
        /// no CanExecute, so it stays enabled with no project.
        /// </summary>
        public ICommand CreerTableAVideCommand => creerTableAVideCommand ?? (creerTableAVideCommand = new DelegateCommand(SwitchIsCreerTableAVide));

        #endregion

        #region Methodes

        /// <summary>
        ///     Demande à l'utilisateur s'il faut enregistrer les modifications du projet courant.
        /// </summary>
        /// <returns>Faux si l'utilisateur annule.</returns>
        internal bool ConfirmerEnregistrementModifications()
        {
            // With no project or no pending change, the caller may proceed without a prompt.
            if (SelectedProjetData == null || !SelectedProjetData.IsModified)
            {
                return true;
            }

            // Walks the whole project tree and keeps the modified items; the predicate delegate is
            // created once and kept in a static field by the ??= assignment.
            var itemsModifies = ItemProjetHelper.EnumererArbreItemProjet(SelectedProjetData.ObjetBinded.Liste)
                .Where(DelegateCache.ItemProjetPredicate ??= DelegateCache.Instance.IsItemModifie)
                .ToList();

            // Exactly one modified item gives a message naming it; zero or several give the
            // generic message, as when IsModified is set but no item in the tree is flagged.
            var message = itemsModifies.Count == 1
                ? string.Format(Traduction.rs_VoulezVousEnregistrerLesMModificationsApporteesA, itemsModifies.First().Nom)
                : Traduction.rs_VouleVousEnregistrerLesModelesModifies;

            // Annuler stops the caller's operation, Oui saves first, and Non continues without
            // saving.
            switch (Prompt.ShowMessage(message, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNonAnnuler))
            {
                case EnumDialogResult.Annuler:
                    return false;
                case EnumDialogResult.Oui:
                    // Saves through the same path as the ribbon save command, which also sets the
                    // completion status message.
                    ExecuterEnregistrerProjet();
                    return true;
                case EnumDialogResult.Non:
                    return true;
                default:
                    // Any other dialog result throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     Se déconnecte du projet et du serveur puis revient à l'accueil.
        /// </summary>
        internal void DeconnecterProjet(bool isConfirmerEnregistrement, bool isLibererProjet, bool isOublierConnexion)
        {
            // Project-level cleanup runs only when a project is selected; the server disconnection
            // and view reset below still run without one.
            if (SelectedProjetData != null)
            {
                // Cancelling the save prompt aborts the whole disconnection, leaving selection,
                // locks and connection untouched.
                if (isConfirmerEnregistrement && !ConfirmerEnregistrementModifications())
                {
                    return;
                }

                SelectedProjetData.IsProprietesChampsOuvert = false;

                // When releasing, the selection is cleared, the publication and modification locks
                // are dropped, the table-correspondence and ETL locks for others are released, and
                // each item is unlocked.
                if (isLibererProjet)
                {
                    SelectedProjetData.GetSelecteurItems().Deselectionner(true);
                    SelectedProjetData.VerrouillageProjet.SetPublicationModificationEtVerrouillage(false);
                    SelectedProjetData.VerrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(false);
                    SelectedProjetData.VerrouillageProjet.SetGestionETLVerrouillageForOther(false);
                    // The unlock action is cached in a static field, like the predicate above, so
                    // one delegate is reused for each item.
                    ItemProjetHelper2.EnumererItems(SelectedProjetData.Liste).ForEach(DelegateCache.ItemProjetVMAction ??= DelegateCache.Instance.DeverrouillerItem);
                }
            }

            // DispatcherPriority.Send is the highest dispatcher priority, so the undo/redo history
            // is cleared ahead of other queued dispatcher work.
            MyAppDispatcherHelper.Invoquer(ViderUndoRedo, DispatcherPriority.Send);

            var sourceProjet = ManagerConfigurationDataVM.SelectedSourceProjet;
            if (sourceProjet != null)
            {
                if (isOublierConnexion)
                {
                    // Clearing the stay-connected flag happens before the servers are saved at the
                    // EnregistrerServeursProjets call below, so the choice to forget the
                    // connection is persisted.
                    sourceProjet.ObjetBinded.Configuration.IsResterConnected = false;
                }

                sourceProjet.ObjetBinded.Deconnecter(isLibererProjet);
            }

            // The source is deselected and the server list saved even when no source was selected.
            ManagerConfigurationDataVM.SelecteurSource.Deselectionner(true);
            ManagerConfigurationDataVM.GetManagerProjet().EnregistrerServeursProjets();
            // Both windows are closed through the project, so these calls must come before the
            // selection is cleared.
            SelectedProjetData?.FermerExplorateurDonnees();
            SelectedProjetData?.FermerFenetreElementObsoletes();
            // Clearing the selection also closes any ETL window through the setter; the state
            // change that follows then finds the selection already null.
            SelectedProjetData = null;
            // If the view is already VueInitiale, the setter returns early and no notification is
            // raised.
            EtatVisualisation = EnumEtatVisualisationData.VueInitiale;
        }

        /// <summary>
        ///     Obtient si les barres laterales sont visibles.
        /// </summary>
        internal bool GetBarresLateralesVisibles() => isBarresLateralesVisibles;

        /// <summary>
        ///     Marque les barres laterales comme visibles.
        /// </summary>
        internal void ShowBarresLaterales() => SetBarresLateralesVisibles(true);

        #endregion

        #region Methodes privees

        /// <summary>
        /// Permet de rafraichir le libellé du menu de debug pour "creer une table a vide dans le datawarehouse".
        /// </summary>
        public void RafraichirLibelleMenuCreerTableAVide() => MenuDebugItemCreerTableAVideLibelle = $"{Traduction.rs_CreerTableAVideDansDatawarehouse}{(SelectedProjetData?.IsCreerTableAVide ?? false ? $" : {Traduction.rs_Active}" : string.Empty)}";

        /// <summary>
        /// Dereferences SelectedProjetData, so an undo item can only be created while a project is
        /// selected.
        /// </summary>
        private UndoRedoIModifiable CreerUndoRedoItem(UndoRedoBase undoRedo) => new UndoRedoIModifiable(undoRedo, true, SelectedProjetData.SelectedItemProjet);

        /// <summary>
        /// Cast assumes the client's preference object is a PreferenceData; any other type throws
        /// InvalidCastException.
        /// </summary>
        internal PreferenceData GetPreferenceData() => (PreferenceData)managerProjetClient.Preference;

        internal void UpdateNomUtilisateurLogged(SourceProjetClient sourceProjet)
        {
            // A null source or no logged user gives a null display name.
            var utilisateur = sourceProjet?.UtilisateurLogged;
            NomUtilisateurLogged = utilisateur != null ? GestionUtilisateursHelper.GetNomAffichedModulable(utilisateur, false, true) : null;
        }

        /// <summary>
        /// Passed as a delegate to the undo/redo manager so it reads the live selection.
        /// </summary>
        private ProjetDataDC GetSelectedProjetData() => SelectedProjetData;

        /// <summary>
        /// Reads the field directly; it holds the same value as the property.
        /// </summary>
        private bool CanEnregistrerProjet() => selectedProjetData != null;

        /// <summary>
        ///     Enregistre le projet courant.
        /// </summary>
        private void ExecuterEnregistrerProjet()
        {
            // Assumes a selected project; the command's CanExecute and the null check in
            // ConfirmerEnregistrementModifications guard the two call paths.
            SelectedProjetData.EnregistrerElementsProjet();
            // The confirmation goes through StatusMessage and clears itself after five seconds.
            StatusMessage = Traduction.rs_EnregistrementTermine;
        }

        /// <summary>
        ///     Permet de recharger les informations du modele du projet selectionné.
        /// </summary>
        private void RechargerModele()
        {
            // With no project selected, nothing is reloaded.
            if (SelectedProjetData != null)
            {
                // All model items are collected into a list before any reload runs.
                foreach (var itemModele in ItemProjetHelper2.EnumererItems(SelectedProjetData.Liste).OfType<ItemModeleDataVM>().ToList())
                {
                    var retour = SelectedProjetData.GetSourceProjetClient().ChargerModeleEtConnexion(itemModele.ObjetBinded, true);
                    if (!retour.IsOperationReussie)
                    {
                        // A failed reload is reported and the loop moves on, so one failing model
                        // does not block the others.
                        Prompt.ShowRetourAvecErreur(retour);
                        continue;
                    }

                    // recharger le modele en cours d'edition si ouvert dans la modele viewer
                    if (SelectedProjetData.ConstructionModele != null && SelectedProjetData.ConstructionModele.ObjetBinded == itemModele.ObjetBinded)
                    {
                        // If the model being reloaded is the one open in the model viewer, it is
                        // replaced with a rebuilt construction model.
                        SelectedProjetData.ConstructionModele = itemModele.GetOrCreateConstructionModele(true);
                    }
                }
            }
        }

        private void AfficherAPropos()
        {
            // Builds the about box with the current language manager.
            var aPropos = new AProposDC(null, ManagerConfigurationDataVM.GetManagerProjet().ManagerLangue, null, true);
            WindowManager.ShowWindow(new FormAPropos(aPropos, null, null), aPropos, true, true);
        }

        /// <summary>
        /// Opens the help for the current language.
        /// </summary>
        private void AfficherManEx() => ManExHelper.AfficherManEx(managerProjetClient.ManagerLangue.LangueEnCours);

        /// <summary>
        /// Opens the self-training manual for the current language.
        /// </summary>
        private void AfficherManuelAutoformation() => ManExHelper.AfficherManuelAutoformation(managerProjetClient.ManagerLangue.LangueEnCours);

        private void OuvrirPreference()
        {
            // With no selected project, no model under construction is passed to the preferences.
            var preference = new PreferenceSettingsViewModel(ManagerConfigurationDataVM.GetManagerProjet(), UndoRedoManager, SelectedProjetData?.ConstructionModele);
            // The preferences receive the shared undo/redo manager and the construction model,
            // which is null with no project.
            WindowManager.ShowWindow(new SimpleWindow(preference), preference, true, true);
        }

        private void ChangerLangue(EnumLangue langue)
        {
            // Only saves the chosen language; the interface is not re-translated here, and the
            // message says the change applies after a restart.
            managerProjetClient.ManagerLangue.EnregistrerLangue(langue);
            Prompt.ShowInformation(Traduction.rs_ChangementLangueAppliquedApresRedemarage);
        }

        /// <summary>
        /// Keeps the remembered connection; Deconnexion below differs only by forgetting it.
        /// </summary>
        private void RetourAccueil() => DeconnecterProjet(true, true, false);

        /// <summary>
        /// Confirms the save, releases the project and clears the stay-connected flag.
        /// </summary>
        private void Deconnexion() => DeconnecterProjet(true, true, true);

        /// <summary>
        /// The try/finally resets the cursor on every exit, including early returns and exceptions,
        /// even when the dialog is cancelled before the wait cursor is set.
        /// </summary>
        private void ChangerMotDePasse()
        {
            try
            {
                // Assumes a selected project with a logged user, which CanChangerMotDePasse
                // requires before the command can run.
                var utilisateur = SelectedProjetData.GetSourceProjetClient().UtilisateurLogged;
                var configuration = SelectedProjetData.GetSourceProjetClient().Configuration;
                var formChangerMotDePasse = new FormChangerMotDePasse(SelectedProjetData.GetSourceProjetClient().IsUtilisateurLoggedAdmin, configuration);
                // A cancelled dialog ends the operation with nothing changed.
                if (!WindowManager.ShowWindow(formChangerMotDePasse, formChangerMotDePasse, true, true))
                {
                    return;
                }

                WindowHelper.SetCursorWait();
                var sourceProjet = SelectedProjetData.GetSourceProjetClient();
                // Account id and login are read before re-authentication and passed to the
                // password change.
                var accountId = sourceProjet.LicenceLogged.AccountId;
                var login = utilisateur.Login;

                // Authentication is re-initialised first; only an Erreur result aborts, so
                // warnings let the change proceed.
                var retourAuthentification = sourceProjet.PersistanceProjet.InitialiserAuthentification(sourceProjet.Configuration, SelectedProjetData, EditeurRUI.Produit, true);
                if (retourAuthentification.Resultat == EnumRetour.Erreur)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(retourAuthentification);
                    return;
                }

                // Sends the new password from the dialog for the captured account and login.
                var retourModification = sourceProjet.PersistanceProjet.GetAuthentification().ModifierMotDePasse(accountId, login, formChangerMotDePasse.NouveauMotDePasse);
                if (!retourModification.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourModification);
                    return;
                }

                var configurationServeur = sourceProjet.Configuration;
                // The stored password is updated only when stay-connected is on, keeping the saved
                // server configuration consistent with the new password.
                if (configurationServeur.IsResterConnected)
                {
                    configurationServeur.PasswordCrypted = formChangerMotDePasse.NouveauMotDePasse;
                }

                // Saves the server list with the updated configuration; a failure is reported
                // after the server-side change has already succeeded.
                var retourEnregistrement = ManagerConfigurationDataVM.GetManagerProjet().EnregistrerServeursProjets();
                if (!retourEnregistrement.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourEnregistrement);
                    return;
                }

                Prompt.ShowInformation(Traduction.rs_PasswordModified);
            }
            finally
            {
                // Runs on every exit path.
                WindowHelper.SetCursorNull();
            }
        }

        private bool CanChangerMotDePasse()
        {
            // Any null along the chain disables the command.
            var utilisateur = SelectedProjetData?.GetSourceProjetClient()?.UtilisateurLogged;
            // Users flagged IsAD cannot change their password here.
            return utilisateur != null && !utilisateur.IsAD;
        }

        private void MasquerBarresLaterales()
        {
            // Zero heights and width collapse the bottom band and the models zone.
            HauteurBandeauInferieur = new GridLength(0d);
            HauteurMiniBandeauInferieur = 0d;
            LargeurZoneModeles = new GridLength(0d, GridUnitType.Pixel);
        }

        /// <summary>
        /// Both sidebar commands are enabled only in VueModele and do not check the current
        /// visibility, so both are available at once.
        /// </summary>
        private bool CanMasquerBarresLaterales() => EtatVisualisation == EnumEtatVisualisationData.VueModele;

        /// <summary>
        /// Called only with true, through ShowBarresLaterales.
        /// </summary>
        private void SetBarresLateralesVisibles(bool isVisibles) => isBarresLateralesVisibles = isVisibles;

        private void AfficherBarresLaterales()
        {
            // Restores the same defaults the fields start with: 130 for the band height and
            // minimum, 230 pixels for the models zone.
            HauteurBandeauInferieur = new GridLength(130d);
            HauteurMiniBandeauInferieur = 130d;
            LargeurZoneModeles = new GridLength(230d, GridUnitType.Pixel);
        }

        /// <summary>
        /// Same condition as CanMasquerBarresLaterales.
        /// </summary>
        private bool CanAfficherBarresLaterales() => EtatVisualisation == EnumEtatVisualisationData.VueModele;

        /// <summary>
        /// Permet de switcher la valeur de isCreerTableAVide.
        /// </summary>
        public void SwitchIsCreerTableAVide()
        {
            // With no project, the toggle is a no-op.
            if (SelectedProjetData == null)
            {
                return;
            }

            // The debug menu label is not refreshed by this method;
            // RafraichirLibelleMenuCreerTableAVide recomputes it.
            SelectedProjetData.SwitchIsCreerTableAVide();
        }

        /// <summary>
        /// Wrapped as a method so it can be passed to the dispatcher in DeconnecterProjet.
        /// </summary>
        private void ViderUndoRedo() => UndoRedoManager.ViderUndoRedo();

        #endregion

        #region Event Handler

        /// <summary>
        /// Goes through the setter, which stops the timer and, because the value is empty, does not
        /// restart it.
        /// </summary>
        private void OnTimerStatusMessageElapsed(object sender, ElapsedEventArgs e) => StatusMessage = string.Empty;

        #endregion

        /// <summary>
        /// Used by the constructor to hand the worker manager to RSSManagerVM.
        /// </summary>
        internal WorkerManager GetWorkerManager() => workerManager;

        [Serializable]
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Supplies instance methods whose delegates are stored once in the static fields
            /// below.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();
            /// <summary>
            /// Filled on first use by ConfirmerEnregistrementModifications, then reused.
            /// </summary>
            public static Func<ItemProjetBase, bool> ItemProjetPredicate;
            /// <summary>
            /// Filled on first use by DeconnecterProjet, then reused.
            /// </summary>
            public static Action<IItemProjetVM> ItemProjetVMAction;
        }
    }
}
