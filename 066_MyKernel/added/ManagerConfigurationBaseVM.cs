using System.Collections.ObjectModel;
using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele.Interface
{
    /// <summary>
    /// A server or source that the configuration screen's single selector can select.
    /// </summary>
    public interface ISelectableProjetSourceVM : GalroVik.RUI.VueModele.Interface.ISelectable
    {
    }
}

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// The projects of one server, each built by the configuration manager that owns the screen.
    /// </summary>
    public sealed class MyObservableSourceProjetClientCollection : MyObservableVueModeleCollectionSimpleBase<SourceProjetClientVM, SourceProjetClient>
    {
        private readonly ManagerConfigurationBaseVM _manager;

        internal MyObservableSourceProjetClientCollection(List<SourceProjetClient> listeSource, ManagerConfigurationBaseVM manager) : base(listeSource)
        {
            _manager = manager;
            PeuplerCollection();
        }

        public override SourceProjetClientVM Convertir(SourceProjetClient objet) => _manager.FabriquerSourceProjetClientVM(objet);
    }

    /// <summary>
    /// Base of the programs' configuration managers: the configured servers and their projects, the
    /// selection of a project source, the add-source menu, the loading state and the window title.
    /// </summary>
    public abstract class ManagerConfigurationBaseVM : VueModeleBase
    {
        protected const string _AllSourcesName = nameof(AllSources);

        private readonly ManagerProjetClient _manager;
        private readonly UndoRedoManager _undoRedoManager;
        private readonly SelecteurUnique<ISelectableProjetSourceVM> _selecteurSource = new SelecteurUnique<ISelectableProjetSourceVM>();
        private readonly ObservableCollection<ServeurProjetVM> _serveursProjets = new ObservableCollection<ServeurProjetVM>();
        private readonly BandeauTexteOscillantVM _bandeauOscillant = new BandeauTexteOscillantVM();
        private readonly LicenceContainerVM _licenceContainer = new LicenceContainerVM();
        private ObservableCollection<ItemMenuAjouterVM> _itemsMenuAjoutSource;
        private ICommand _connexionServeurProjetCommand;
        private SourceProjetClientVM _selectedSourceProjet;
        private bool _isChargementEnCours;
        private string _libelleChargementEnCours = string.Empty;
        private bool _isMenuAjoutSourceChecked;

        protected ManagerConfigurationBaseVM(ManagerProjetClient manager) : this(manager, null)
        {
        }

        protected ManagerConfigurationBaseVM(ManagerProjetClient manager, UndoRedoManager undoRedoManager)
        {
            _manager = manager;
            _undoRedoManager = undoRedoManager;
            _selecteurSource.SelectionChanged += SelecteurSourceOnSelectionChanged;
            RemplirServeursProjets();
        }

        public ManagerProjetClient ManagerConfigurationProjet => _manager;

        protected UndoRedoManager UndoRedoManager => _undoRedoManager;

        public SelecteurUnique<ISelectableProjetSourceVM> SelecteurSource => _selecteurSource;

        public ObservableCollection<ServeurProjetVM> ServeursProjets => _serveursProjets;

        public BandeauTexteOscillantVM BandeauOscillant => _bandeauOscillant;

        public LicenceContainerVM LicenceContainer => _licenceContainer;

        /// <summary>
        /// Filled by the program on first read.
        /// </summary>
        public ObservableCollection<ItemMenuAjouterVM> ItemsMenuAjoutSource
        {
            get
            {
                if (_itemsMenuAjoutSource == null)
                {
                    _itemsMenuAjoutSource = new ObservableCollection<ItemMenuAjouterVM>();
                    RemplirItemsMenuAjoutSource(_itemsMenuAjoutSource);
                }
                return _itemsMenuAjoutSource;
            }
        }

        public bool IsMenuAjoutSourceChecked
        {
            get => _isMenuAjoutSourceChecked;
            set { _isMenuAjoutSourceChecked = value; OnPropertyChanged(nameof(IsMenuAjoutSourceChecked)); }
        }

        public ICommand ConnexionServeurProjetCommand => _connexionServeurProjetCommand ??= new DelegateCommand(ConnexionServeurProjet);

        public bool IsChargementEnCours
        {
            get => _isChargementEnCours;
            set { _isChargementEnCours = value; OnPropertyChanged(nameof(IsChargementEnCours)); }
        }

        public string LibelleChargementEnCours
        {
            get => _libelleChargementEnCours;
            set { _libelleChargementEnCours = value; OnPropertyChanged(nameof(LibelleChargementEnCours)); }
        }

        /// <summary>
        /// The project source whose selection went through.
        /// </summary>
        public SourceProjetClientVM SelectedSourceProjet
        {
            get => _selectedSourceProjet;
            set
            {
                _selectedSourceProjet = value;
                OnPropertyChanged(nameof(SelectedSourceProjet));
                OnPropertyChanged(nameof(SelectedProvider));
                OnTitreChanged();
            }
        }

        public SourceProjetClientVM SelectedProvider
        {
            get => SelectedSourceProjet;
            set => SelectedSourceProjet = value;
        }

        /// <summary>
        /// The product's name, its edition when one is shown, and the program's suffix.
        /// </summary>
        public string Titre
        {
            get
            {
                string edition = GetLibelleEditionProduit();
                string nom = string.IsNullOrEmpty(edition) ? EditeurRUI.GetNomProduit(true) : EditeurRUI.GetNomProduitPourFenetre(edition);
                return nom + GetSuffixeTitre();
            }
        }

        public virtual IEnumerable<ISourceVM<SourceBase>> AllSources => ServeursProjets.SelectMany(s => s.Projets);

        protected virtual IEnumerable<ISelectableProjetSourceVM> AllServers => ServeursProjets;

        public void OnTitreChanged() => OnPropertyChanged(nameof(Titre));

        protected virtual string GetSuffixeTitre()
        {
            return SelectedSourceProjet == null ? string.Empty : " '" + SelectedSourceProjet.Nom + "' (" + SelectedSourceProjet.NomServeur + ")";
        }

        protected virtual string GetLibelleEditionProduit() => null;

        protected abstract void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items);

        public virtual ServeurProjetVM FabriquerServeurProjetVM(ServeurProjet serveurProjet)
        {
            return new ServeurProjetVM(serveurProjet, this, SelecteurSource);
        }

        public virtual SourceProjetClientVM FabriquerSourceProjetClientVM(SourceProjetClient sourceProjet)
        {
            return new SourceProjetClientVM(sourceProjet, this, SelecteurSource);
        }

        /// <summary>
        /// Rebuilds the server list from the servers that the project configuration holds.
        /// </summary>
        protected void RemplirServeursProjets()
        {
            _serveursProjets.Clear();
            foreach (ServeurProjet serveur in _manager.ServeursProjets)
                _serveursProjets.Add(FabriquerServeurProjetVM(serveur));
            RaiseSourcesListsLibelles();
        }

        /// <summary>
        /// Asks the server for the projects that it serves now, saves them with the servers and shows them again, then
        /// runs the program's own step on the refreshed server.
        /// </summary>
        public async Task ActualiserServeurProjet(ServeurProjetVM serveurProjetVM)
        {
            ServeurProjet serveur = serveurProjetVM.ObjetBinded;
            IRetourAvecErreur retour = await Task.Run(() => MyKernel.BI.Helper.ServeurProjetHelper.Load(serveur.SourceProjets, serveur.ConfigurationServeur));
            if (retour.IsOperationReussie)
                retour = _manager.EnregistrerServeursProjets();
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }
            RemplirServeursProjets();
            PostActualisationServeurProjet(serveurProjetVM);
        }

        /// <summary>Runs once a project server has been refreshed; a subclass resets what hangs on it.</summary>
        protected virtual void PostActualisationServeurProjet(ServeurProjetVM serveurVM)
        {
        }

        /// <summary>
        /// Reloads the configured servers and their projects.
        /// </summary>
        protected virtual void ConnexionServeurProjet()
        {
            IsMenuAjoutSourceChecked = false;
            IRetourAvecErreur retour = _manager.ChargerServeurs();
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }
            RemplirServeursProjets();
        }

        protected virtual void RaiseSourcesListsLibelles()
        {
            OnPropertyChanged(nameof(ServeursProjets));
        }

        /// <summary>
        /// Selecting a project source opens it; a deselection leaves the current project open.
        /// </summary>
        protected virtual void SelecteurSourceOnSelectionChanged(object sender, SelectionEventArgs e)
        {
            if (e.IsAjoutSelection && e.Element is SourceProjetClientVM source && source != SelectedSourceProjet)
                SelectionnerSourceProjet(source, false);
        }

        /// <summary>
        /// Signs in to the source's project, which builds the program's project, and finishes the
        /// selection; a failed finish disconnects the source, and on any failure the previous
        /// selection stays.
        /// </summary>
        public virtual bool SelectionnerSourceProjet(SourceProjetClientVM sourceProjet, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null)
        {
            IsChargementEnCours = true;
            try
            {
                RetourAvecErreurEtWarning retour = GetInfoCompte(sourceProjet, isAuthorizedForViewer, actionAvantOuvertureFenetre);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(retour);
                    return false;
                }

                // The sign-in built the program's project (CreerProjetDC) as the session's callback.
                SourceProjetClient source = sourceProjet.ObjetBinded;
                IAuthentificationPersistanceMySystemCallback projetDC = source.AuthentificationCallback;

                IRetourAvecErreur retourSelection = FinaliserSelectionner(projetDC, source);
                if (!retourSelection.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourSelection);
                    source.Deconnecter(true);
                    return false;
                }

                IRetourAvecErreur retourAccess = VerifierAccessProduitStarter(sourceProjet);
                if (!retourAccess.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAccess);
                    return false;
                }

                SelectedSourceProjet = sourceProjet;
                OnSelectedSourceChanged();
                return true;
            }
            finally
            {
                IsChargementEnCours = false;
                LibelleChargementEnCours = string.Empty;
            }
        }

        /// <summary>
        /// Signs in to the source's project (saved credentials first, then the sign-in window), which
        /// loads the project, the user and the licence, the program's project being the session's
        /// callback. A sign-in that does not end signed in gives EchecOperation with its message, for
        /// the caller to show; its warnings are shown here.
        /// </summary>
        protected RetourAvecErreurEtWarning GetInfoCompte(SourceProjetClientVM sourceProjet, bool isAuthorizedForViewer = false, Action actionAvantOuvertureFenetre = null)
        {
            RetourAvecErreur valide = sourceProjet.ObjetBinded.IsValide();
            if (!valide.IsOperationReussie)
                return new RetourAvecErreurEtWarning(valide);
            if (sourceProjet.ObjetBinded.PersistanceProjet?.InfoCompte == null)
                return new RetourAvecErreurEtWarning(EnumRetour.EchecOperation, null);
            RetourAuthentification connexion = ProcessusAuthentification.ProcederAuthentificationSilencieux(sourceProjet.ObjetBinded, _manager, true,
                (source, projet) => CreerProjetDC(source, projet) ?? sourceProjet as IAuthentificationPersistanceMySystemCallback, isAuthorizedForViewer, actionAvantOuvertureFenetre);
            var retour = new RetourAvecErreurEtWarning(connexion.Resultat, connexion.Message, connexion.Detail);
            if (connexion.IsAnnuled || !retour.IsOperationReussie)
                return new RetourAvecErreurEtWarning(EnumRetour.EchecOperation, connexion.Message, connexion.Detail);
            if (retour.IsWarning)
                Prompt.ShowRetourAvecErreurEtWarning(retour);
            return retour;
        }

        /// <summary>
        /// A starter edition may only open a project whose licence lets the user in.
        /// </summary>
        protected IRetourAvecErreur VerifierAccessProduitStarter(SourceProjetClientVM sourceProjet)
        {
            SourceProjetClient source = sourceProjet.ObjetBinded;
            if (source.UtilisateurLogged != null && source.LicenceLogged == null)
                return new RetourAvecErreur(false, null);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The program's project over the signed-in source, the session's callback; none where the
        /// source's view model is that callback (the Builder's).
        /// </summary>
        protected virtual IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
        {
            return null;
        }

        protected virtual IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projetDC, SourceProjetClient sourceProjet)
        {
            return RetourAvecErreur.OperationReussie;
        }

        protected virtual void OnSelectedSourceChanged()
        {
        }

        protected virtual void OnGoingBackToSelectionProjet()
        {
        }

        /// <summary>
        /// Leaves the open project and goes back to the project choice.
        /// </summary>
        public void RetourSelectionProjet()
        {
            SelecteurSource.Deselectionner(true);
            SelectedSourceProjet = null;
            OnGoingBackToSelectionProjet();
        }
    }
}
