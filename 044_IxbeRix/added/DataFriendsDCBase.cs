using System;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Main view model of the programs that open a project of a project server (the Administrator, Cyritia): the
    /// configuration manager that the subclass builds, the screen state, the return to the home screen that
    /// disconnects the selected source, the about box, the running workers and the toasters.
    /// </summary>
    public abstract class DataFriendsDCBase : VueModeleBase
    {
        private readonly ManagerProjetClient _manager;
        private readonly WorkerManager _workerManager = new WorkerManager();
        private readonly ToasterManagerVM _toasters = new ToasterManagerVM();
        private EnumEtatVisualisationGeneral _etatVisualisation;
        private ICommand _retourAccueilCommand;
        private ICommand _aProposCommand;

        /// <summary>
        /// Set by the subclass's constructor once its configuration manager exists.
        /// </summary>
        protected ManagerConfigurationDataFriendsBaseVM _ManagerConfigurationDataFriendsVM;

        protected DataFriendsDCBase(ManagerProjetClient manager)
        {
            _manager = manager;
        }

        public ManagerConfigurationDataFriendsBaseVM ManagerConfigurationDataFriendsVM => _ManagerConfigurationDataFriendsVM;

        public WorkerManager WorkerManager => _workerManager;

        public ToasterManagerVM Toasters => _toasters;

        /// <summary>
        /// Handed in by the window: moves the focus off the text boxes so that their bindings are written before a
        /// button that takes no focus runs its command.
        /// </summary>
        public Action AppliquerPerteDeFocusAuxTextBoxPourLesBoutonNonFocusable { get; set; }

        public EnumEtatVisualisationGeneral EtatVisualisation
        {
            get => _etatVisualisation;
            set
            {
                PreviewEtatVisualisationChanged(value);
                _etatVisualisation = value;
                OnPropertyChanged(nameof(EtatVisualisation));
            }
        }

        public ICommand RetourAccueilCommand => _retourAccueilCommand ??= new DelegateCommand(() => InnerRetourAccueilExecute(true, true, false), RetourAccueilCanExecute);

        public ICommand AProposCommand => _aProposCommand ??= new DelegateCommand(AProposExecute);

        /// <summary>
        /// Returns to the home screen: the changes are confirmed first when asked, then the selected source is
        /// disconnected (its project released when asked, its stay-connected setting dropped when asked) and the
        /// servers list is saved.
        /// </summary>
        public void InnerRetourAccueilExecute(bool isConfirmerEnregistrement, bool isLibererProjet, bool isOublierConnexion)
        {
            if (isConfirmerEnregistrement && !VerifierEnregistrement())
            {
                return;
            }

            PreviewRetourAccueil();

            SourceProjetClientVM source = _ManagerConfigurationDataFriendsVM?.SelectedSourceProjet;
            if (source != null)
            {
                if (isOublierConnexion)
                {
                    source.ObjetBinded.Configuration.IsResterConnected = false;
                }

                source.ObjetBinded.Deconnecter(isLibererProjet);
                _ManagerConfigurationDataFriendsVM.SelectedSourceProjet = null;
                _manager.EnregistrerServeursProjets();
            }

            EtatVisualisation = EnumEtatVisualisationGeneral.VueAccueilSelectionProvider;
        }

        /// <summary>
        /// Whether the program may leave its current screen; the subclass asks about its unsaved changes.
        /// </summary>
        public virtual bool VerifierEnregistrement() => true;

        protected virtual bool RetourAccueilCanExecute() => EtatVisualisation != EnumEtatVisualisationGeneral.VueAccueilSelectionProvider;

        protected virtual void PreviewRetourAccueil()
        {
        }

        protected virtual void PreviewEtatVisualisationChanged(EnumEtatVisualisationGeneral value)
        {
        }

        protected abstract void AProposExecute();
    }
}
