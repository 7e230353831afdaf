using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Search;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;

namespace MyMessenger.RUI.VueModele
{
    /// <summary>
    /// View model for a distribution's file list. It is used directly for local-network and web
    /// distributions and is the base of the FTP view model, which overrides adding, editing and the
    /// Add guard.
    /// </summary>
    public class DiffusionReseauLocalVM : VueModeleBase<DiffusionLocal>
    {
        #region Fields

        //Sous classe(DiffusionLocal)
        protected readonly ConfigurationServeur _Configuration;
        protected readonly SourceProjetClient _Source;
        private readonly ConstructionDiffusionVM _Mere;
        private readonly MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionVM _DiffusionVM;
        /// <summary>
        /// Lock object that serialises writes to ListeFichierDiffused and Regles while the
        /// constructor fills them in parallel.
        /// </summary>
        private object _Semaphore = new object();

        #endregion


        #region Constructeur

        /// <summary>
        /// Constructeur par défaut de la classe <see cref="DiffusionReseauLocalVM"/>
        /// </summary>
        /// <param name="diffusionVM">Le <see cref="MyDiffusionVM.DiffusionVM"/> à manager</param>
        /// <param name="sourceProjetClient">La source client du projet</param>
        /// <param name="mere">Le VM mère</param>
        internal DiffusionReseauLocalVM(MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionVM diffusionVM, SourceProjetClient sourceProjetClient, ConstructionDiffusionVM mere)
            : base(diffusionVM.ObjetBinded)
        {
            _DiffusionVM = diffusionVM;
            _Configuration = sourceProjetClient.Configuration;
            _Source = sourceProjetClient;
            _Mere = mere;
            // The collection is pre-sized with null slots, one per model file, so each parallel
            // worker can write into its own index. The order then matches the model list whatever
            // order the threads finish in.
            ListeFichierDiffused = new ObservableCollection<FichierDiffusedVM>(new FichierDiffusedVM[GetDiffusionVM().ObjetBinded.ListeFichierDiffused.Count]);
            // Builds up to ten file view models at once. The constructor only returns after every
            // slot is filled, because Parallel.ForEach blocks until all items are done.
            Parallel.ForEach(GetDiffusionVM().ObjetBinded.ListeFichierDiffused,
                             new ParallelOptions { MaxDegreeOfParallelism = 10 },
                             ChangerFichierDiffused);
            // Only the web variant needs the center path, so the folder rule is added, and checked
            // once so its state is known at once, only for that type.
            if (diffusionVM.ObjetBinded.Type == EnumTypeDiffusion.ReseauLocal)
            {
                var regle = new RegleLambda(VerificationDossier);
                regle.Verifier();
                Regles.Add(regle);
            }
        }

        #endregion


        #region Property

        private ObservableCollection<FichierDiffusedVM> _ListeFichierDiffused;
        /// <summary>
        /// Permet de récupérer la liste des fichiers diffused
        /// </summary>
        public ObservableCollection<FichierDiffusedVM> ListeFichierDiffused
        {
            get { return _ListeFichierDiffused; }
            private set
            {
                _ListeFichierDiffused = value;
                OnPropertyChanged(ListeFichierDiffusedName);
            }
        }
        /// <summary>
        /// Permet d'obtenir le nom de la propriété <see cref="ListeFichierDiffused"/>
        /// </summary>
        private static readonly string ListeFichierDiffusedName = ReflexionHelper<DiffusionReseauLocalVM>.GetNomMembreAvecAjout(oVueModele => oVueModele.ListeFichierDiffused);

        #endregion


        #region Commande

        #region AjouterCommand

        private ICommand _AjouterCommand;
        /// <summary>
        /// Permet d'obtenir la commande Ajouter
        /// </summary>
        public ICommand AjouterCommand
        {
            get
            {
                return _AjouterCommand ??
                       (_AjouterCommand = new DelegateCommand(AjouterExecute, AjouterCanExecute));
            }
        }
        /// <summary>
        /// Permet de savoir si la commande <see cref="AjouterCommand"/> peut s'exécuter
        /// </summary>
        /// <returns>Retourne true si la commande peut s'exécuter</returns>
        protected virtual Boolean AjouterCanExecute()
        {
            return true;
        }
        /// <summary>
        /// Méthode exécuté lorsque l'on appel la commande <see cref="AjouterCommand"/>
        /// </summary>
        private void AjouterExecute()
        {
            // An empty source opens the configuration window with no preset file.
            AjouterFichierDiffused(string.Empty);
        }
        /// <summary>
        /// Méthode exécuté lorsque l'on appel la commande <see cref="AjouterCommand"/> avec un source
        /// </summary>
        /// <param name="source">Le nom du fichier à ajouter</param>
        internal virtual void AjouterFichierDiffused(String source)
        {
            var fichier = this.CreerFichierDiffusedVM(new FichierDiffused());
            // A null or empty source leaves the new file's own default source untouched.
            if (source.IsNotNullAndNotEmpty())
            {
                fichier.Source = source;
            }
            ConfigurationFichierDiffusedBaseVM configuration;

            // The window's view model follows the parent's distribution type. The true flag marks
            // a new file, while Edit passes false for an existing one.
            if (_Mere.TypeDiffusion == EnumTypeDiffusion.ReseauLocal)
            {
                configuration = new LocalNetworkFichierDiffusedVM
                    (
                        fichier,
                        _Mere.Projet.ObjetBinded.Projet,
                        true,
                        this,
                        _Mere.GetUndoRedoManager(),
                        _Source
                    );
            }
            else
            {

                configuration = new FichierDiffusedConfigurationVM
                    (
                        fichier,
                        _Mere.Projet.ObjetBinded.Projet,
                        true,
                        this,
                        _Mere.GetUndoRedoManager(),
                        _Source
                    );
            }
            // The last argument is passed as true here and in Edit, so both open the same window
            // the same way.
            WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(configuration), configuration, true);
        }

        #endregion

        #region EditerCommand

        private ICommand _EditerCommand;

        /// <summary>
        /// Permet d'obtenir la commande Editer
        /// </summary>
        public ICommand EditerCommand
        {
            get
            {
                return _EditerCommand ??
                       (_EditerCommand =
                        new DelegateCommand<FichierDiffusedVM>(EditerExecute, EditerCanExecute, false));
            }
        }

        /// <summary>
        /// Permet de savoir si la commande <see cref="EditerCommand"/> peut s'exécuter
        /// </summary>
        /// <param name="fichierDiffusedVM">Le FichierDiffused sur lequel agit la commande</param>
        /// <returns>Retourne true si la commande peut s'exécuter</returns>
        protected virtual Boolean EditerCanExecute(FichierDiffusedVM fichierDiffusedVM)
        {
            return true;
        }
        /// <summary>
        /// Méthode exécuté lorsque l'on appel la commande <see cref="EditerCommand"/> avec un FichierDiffusion
        /// </summary>
        /// <param name="fichier">Le VM de FichierDiffusion à modifier</param>
        protected virtual void EditerExecute(FichierDiffusedVM fichier)
        {
            ConfigurationFichierDiffusedBaseVM configuration;

            if (_Mere.TypeDiffusion == EnumTypeDiffusion.ReseauLocal)
            {
                configuration = new LocalNetworkFichierDiffusedVM
                    (
                        fichier,
                        _Mere.Projet.ObjetBinded.Projet,
                        false,
                        this,
                        _Mere.GetUndoRedoManager(),
                        _Source
                    );
            }
            else
            {
                configuration = new FichierDiffusedConfigurationVM
                    (
                        fichier,
                        _Mere.Projet.ObjetBinded.Projet,
                        false,
                        this,
                        _Mere.GetUndoRedoManager(),
                        _Source
                    );
            }

            WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(configuration), configuration, true);
        }

        #endregion

        #region SupprimerCommand

        private ICommand _SupprimerCommand;
        /// <summary>
        /// Permet d'obtenir la commande Supprimer
        /// </summary>
        public ICommand SupprimerCommand
        {
            get
            {
                return _SupprimerCommand ??
                       (_SupprimerCommand =
                        new DelegateCommand<FichierDiffusedVM>(SupprimerExecute));
            }
        }
        /// <summary>
        /// Méthode exécuté lorsque l'on appel la commande <see cref="SupprimerCommand"/> avec un FichierDiffused
        /// </summary>
        /// <param name="fichier">Le FichierDiffused à supprimer</param>
        protected virtual void SupprimerExecute(FichierDiffusedVM fichier)
        {
            if (Prompt.ShowQuestion(MyTranslation.FW.Traduction.rs_VVSupprimerFichierDiffuse) == EnumDialogResult.Yes)
            {
                // Removal goes through the undo/redo manager so it can be undone. It is only done
                // after the user answers Yes.
                UndoRedoManager.Do(new RemoveFichierDiffusedAction(fichier, ListeFichierDiffused, _DiffusionVM,
                                                                  _Configuration,
                                                                  _Source.Nom));
            }
        }

        #endregion

        #region TelechargerCommand

        private ICommand _TelechargerCommand;
        /// <summary>
        /// Permet d'obtenir la commande Télécharger
        /// </summary>
        public ICommand TelechargerCommand
        {
            get
            {
                return _TelechargerCommand ??
                       (_TelechargerCommand = new DelegateCommand<FichierDiffusedVM>(TelechargerExecute));
            }
        }

        /// <summary>
        /// Méthode exécuté lorsque l'on appel la commande <see cref="TelechargerCommand"/> avec un FichierDiffused
        /// </summary>
        /// <param name="fichier">Le FichierDiffused à télécharger</param>
        private async void TelechargerExecute(FichierDiffusedVM fichier)
        {
            // Only paths relative to the project can be fetched from the streaming service. An
            // absolute path is refused with a message and nothing is downloaded.
            if (PathHelper.IsCheminAbsolu(fichier.Source))
            {
                Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_ImpossibleTelechargerFichierHorsProjet);
                return;
            }
            var result = Prompt.ShowSaveFileDialog(MyTranslation.FW.Traduction.rs_ChoixFichier,
                PathHelper.GetNomFichier(fichier.Source, true),
                PathHelper.GetExtension(fichier.Source),
                MyTranslation.FW.Traduction.rs_FichierTous, false,
                out var fichierPath);

            // Any dialog result other than Cancel starts the download.
            if (result != EnumDialogResult.Cancel)
            {
                try
                {
                    // The wait cursor is reset in the finally block, so it is cleared on success,
                    // on a failed result and on an exception.
                    WindowHelper.SetCursorWait();
                    // One client per download, disposed when the try block ends.
                    using var client = new StreamingClient(_Configuration, _Source.Nom);
                    // The file is looked up by its bare name in the distribution's unique folder,
                    // under the sub-folder location, and written to the path the user picked.
                    var retour =
                        await
                        client.RecupererFichier(PathHelper.GetNomFichier(fichier.Source, true),
                                                GetDiffusionVM().ObjetBinded.GetNomDossierDiffusionUnique(), fichierPath,
                                                EnumEmplacementFichier.Messenger);
                    // A failed result shows its errors and skips the success message.
                    if (!retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                        return;
                    }
                    Prompt.ShowInformation(
                        string.Format(MyTranslation.FW.Traduction.rs_LeTelechargementDuFichier0SestBienPassed,
                                      PathHelper.GetNomFichier(fichierPath, true)));
                }
                finally
                {
                    WindowHelper.SetCursorNull();
                }
            }
        }

        #endregion

        #endregion


        #region Méthodes

        /// <summary>
        /// Permet d'obtenir le VM mère
        /// </summary>
        /// <returns>Retourne le <see cref="ConstructionDiffusionVM"/></returns>
        internal ConstructionDiffusionVM GetConstructionDiffusionVM()
        {
            return _Mere;
        }
        /// <summary>
        /// Permet d'obtenir le VM de la diffusion
        /// </summary>
        /// <returns>Retourne le <see cref="MyDiffusionVM.DiffusionVM"/></returns>
        internal MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionVM GetDiffusionVM()
        {
            return _DiffusionVM;
        }
        /// <summary>
        /// Méthode appelé à chaque modification d'une propriété
        /// </summary>
        internal void MarkModified()
        {
            _DiffusionVM.IsModified = true;
        }
        /// <summary>
        /// Méthode permettant de créer une instance de <see cref="FichierDiffusedVM"/>
        /// </summary>
        /// <param name="fichierDiffused">Le model autour duquel est basé la VM</param>
        /// <returns>Retourne une instance de <see cref="FichierDiffusedVM"/></returns>
        protected virtual FichierDiffusedVM CreerFichierDiffusedVM(FichierDiffused fichierDiffused)
        {
            // Protected and virtual so a subclass can build its own file view model. The base and
            // the FTP class both go through it.
            return new FichierDiffusedVM(_DiffusionVM, fichierDiffused, _Source.PersistanceProjet, _Mere.ServiceExpeditionClient);
        }
        /// <summary>
        /// Méthode permettant de créer le VM d'un fichier diffusion à sa place dans la liste
        /// </summary>
        /// <param name="fichierDiffused">Le fichier diffusion</param>
        private void ChangerFichierDiffused(FichierDiffused fichierDiffused)
        {
            var fichier = CreerFichierDiffusedVM(fichierDiffused);

            // IndexOf runs on the model list, so the view model lands in the same slot as its
            // model. Two equal entries in the model list would resolve to the same index.
            var index = GetDiffusionVM().ObjetBinded.ListeFichierDiffused.IndexOf(fichierDiffused);
            // ObservableCollection and Regles are not thread-safe, and this runs on
            // Parallel.ForEach worker threads.
            lock (_Semaphore)
            {
                ListeFichierDiffused[index] = fichier;
                EnumerableHelper.AddRange(Regles, fichier.Regles);
            }
        }
        /// <summary>
        /// Méthode à appeler lorsque le dossier n'est pas configuré
        /// </summary>
        /// <returns>Retourne le <see cref="IRetourAvecErreur"/> à utiliser pour la <see cref="RegleLambda"/></returns>
        private IRetourAvecErreur VerificationDossier()
        {
            // The rule holds only when the center path is neither null nor empty.
            return new RetourAvecErreur(_Mere.Projet.ObjetBinded.CheminCenter.IsNotNullAndNotEmpty(),
                                        MyTranslation.FW.Traduction.rs_LeCheminVersLeCenterNesPasConfigurerDemanderAVotreAdmin);
        }

        #endregion
    }
}
