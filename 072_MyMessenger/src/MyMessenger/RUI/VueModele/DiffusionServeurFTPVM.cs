/*
 * FTP variant of the local-network diffusion view model. It lists the project's FTP servers and
 * stores the chosen one as an identifier on the bound DiffusionFTP. The base constructor builds
 * the file view models and their rules first; this constructor then adds the server rule and loads
 * the servers. Setting the selection goes through the construction's undo/redo manager, which ends
 * in ChangerServeurFTP: it writes the identifier, resolves the selection again, rechecks the rules
 * and marks the diffusion modified. Adding or editing a file opens an FTP configuration window
 * built with the selected server.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using App.Search;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    public sealed class DiffusionServeurFTPVM : DiffusionReseauLocalVM
    {

        #region Fields

        private readonly ProjetMessengerDC _ProjetDC;
        /// <summary>
        /// Holds the same DiffusionVM that was handed to the base constructor, because the base
        /// keeps its own copy private.
        /// </summary>
        private readonly MyDiffusionVM.DiffusionVM _DiffusionVM;
        private ICollectionView _VueServeursFTP;

        #endregion


        #region Constructeur

        /// <summary>
        /// Constructeur par défaut de la classe <see cref="DiffusionServeurFTPVM"/>
        /// </summary>
        /// <param name="projetDC">Le projetDC du VM</param>
        /// <param name="diffusionVM">Le <see cref="MyDiffusionVM.DiffusionVM"/> à manager</param>
        /// <param name="sourceProjetClient">La source client du projet</param>
        /// <param name="mere">Le VM mère</param>
        internal DiffusionServeurFTPVM(ProjetMessengerDC projetDC, MyDiffusionVM.DiffusionVM diffusionVM, SourceProjetClient sourceProjetClient, ConstructionDiffusionVM mere)
            : base(diffusionVM, sourceProjetClient, mere)
        {
            _ProjetDC = projetDC;
            _DiffusionVM = diffusionVM;
            // Added after the base rules, so Regles also holds the folder rule and the rules of
            // every file view model.
            Regles.Add(new RegleLambda(ServeurFTPValide));
            // Runs last, because it checks all rules and needs _ProjetDC to be assigned.
            ChargerServeursFTP();
        }

        #endregion


        #region Propriétés

        private ObservableCollection<NommableValeurVM<ServeurFTP>> _ListeServeursFTP;
        /// <summary>
        /// Permet de récupérer la liste des serveurs FTP
        /// </summary>
        public ObservableCollection<NommableValeurVM<ServeurFTP>> ListeServeursFTP
        {
            get { return _ListeServeursFTP; }
            private set
            {
                _ListeServeursFTP = value;
                OnPropertyChanged(ListeServeursFTPName);
            }
        }
        /// <summary>
        /// Permet d'obtenir le nom de la propriété <see cref="ListeServeursFTP"/>
        /// </summary>
        private static readonly string ListeServeursFTPName = ReflexionHelper<DiffusionServeurFTPVM>.GetNomMembreAvecAjout(oVueModele => oVueModele.ListeServeursFTP);

        private NommableValeurVM<ServeurFTP> _SelectedServeurFTP;
        /// <summary>
        /// Permet de savoir, ou de paramétrer, quel serveur FTP a été sélectionné
        /// </summary>
        public NommableValeurVM<ServeurFTP> SelectedServeurFTPUndoRedo
        {
            get { return _SelectedServeurFTP; }
            set
            {
                // The setter never writes the field itself. It builds an action from the current
                // value, the new value and a lambda that calls ChangerServeurFTP.
                var undoRedo = new ChangerPropriete<DiffusionServeurFTPVM, NommableValeurVM<ServeurFTP>>(
                    this,
                    (oVM, oValeur) => oVM.ChangerServeurFTP(oValeur),
                    SelectedServeurFTPUndoRedo, value, Traduction.rs_SelectionServeurFTP, false);
                // The field changes only once the manager runs this action and ChangerServeurFTP
                // executes.
                GetConstructionDiffusionVM().GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }
        /// <summary>
        /// Permet d'obtenir le nom de la procriété <see cref="SelectedServeurFTPUndoRedo"/>
        /// </summary>
        private static readonly string SelectedServeurFTPName = ReflexionHelper<DiffusionServeurFTPVM>.GetNomMembreAvecAjout(oVueModele => oVueModele.SelectedServeurFTPUndoRedo);

        #endregion

        #region Méthodes

        /// <summary>
        /// Méthode permettant d'initialiser la collection des serveurs FTP
        /// </summary>
        internal void ChargerServeursFTP()
        {
            // Writing the backing field skips the undo/redo setter, so reloading adds no undo
            // entry.
            _SelectedServeurFTP = null;
            OnPropertyChanged(SelectedServeurFTPName);
            ListeServeursFTP =
                new ObservableCollection<NommableValeurVM<ServeurFTP>>(
                    _ProjetDC.ObjetBinded.ServeursFTP.Select(oFTP => new NommableValeurVM<ServeurFTP>(oFTP, f => f.Nom)));
            // The sort applies only to the default view the UI binds to. The collection itself
            // keeps the project's order, and that order is what FirstOrDefault searches.
            _VueServeursFTP = CollectionViewSource.GetDefaultView(ListeServeursFTP);
            _VueServeursFTP.SortDescriptions.Add(new SortDescription(NommableValeurBaseVM.NomName, ListSortDirection.Ascending));
            // Looks up the server whose identifier matches the one stored on the DiffusionFTP. If
            // none matches, for example when the identifier is empty, the selection stays null and
            // ServeurFTPValide fails.
            _SelectedServeurFTP = ListeServeursFTP.FirstOrDefault(oServeurFTP => oServeurFTP.Valeur.Identifiant == ((DiffusionFTP)ObjetBinded).IdentifiantFTP);

            OnPropertyChanged(SelectedServeurFTPName);
            // Rechecks both rule sets, because the selection may have changed without going
            // through ChangerServeurFTP.
            RegleHelper.Verifier(Regles);
            RegleHelper.Verifier(_DiffusionVM.Regles);
        }

        /// <summary>
        /// Méthode permettant de changer le serveur FTP utilisé
        /// </summary>
        /// <param name="serveurFTP">Le serveur FTP</param>
        private void ChangerServeurFTP(NommableValeurVM<ServeurFTP> serveurFTP)
        {
            // A null item or an item without a value clears the stored identifier to an empty
            // string.
            if (serveurFTP?.Valeur != null)
            {
                ((DiffusionFTP)ObjetBinded).IdentifiantFTP = serveurFTP.Valeur.Identifiant;
            }
            else
            {
                ((DiffusionFTP)ObjetBinded).IdentifiantFTP = string.Empty;
            }
            // The selection is looked up again in the list instead of taking the argument. A
            // server that is not in ListeServeursFTP therefore gives a null selection.
            _SelectedServeurFTP = ListeServeursFTP.FirstOrDefault(oFTP => oFTP.Valeur.Identifiant == ((DiffusionFTP)ObjetBinded).IdentifiantFTP);

            // The local rules include ServeurFTPValide, so the error shown follows the selection
            // just resolved.
            RegleHelper.Verifier(Regles);
            RegleHelper.Verifier(_DiffusionVM.Regles);
            _DiffusionVM.IsModified = true;
            // The construction-level rule is checked after IsModified is set and before notifying,
            // so the view reads a settled state.
            GetConstructionDiffusionVM().GetRegleDiffusion().Verifier();
            OnPropertyChanged(SelectedServeurFTPName);
        }
        /// <summary>
        /// Méthode permettant de savoir si le FTPDC est valide
        /// </summary>
        /// <returns>Retourne le <see cref="IRetourAvecErreur"/> à utiliser pour la <see cref="RegleLambda"/></returns>
        private IRetourAvecErreur ServeurFTPValide()
        {
            return new RetourAvecErreur(SelectedServeurFTPUndoRedo != null, Traduction.rs_SelectionDuServeurFTPInvalide);
        }

        /// <summary>
        /// Disables Add until a server is chosen, because AjouterFichierDiffused reads
        /// SelectedServeurFTPUndoRedo.Valeur without a null check.
        /// </summary>
        protected override bool AjouterCanExecute()
        {
            return SelectedServeurFTPUndoRedo != null;
        }

        /// <summary>
        /// Replaces the base choice between local-network and generic configuration. Any direct
        /// caller must make sure a server is selected.
        /// </summary>
        internal override void AjouterFichierDiffused(string source)
        {
            var fichier = CreerFichierDiffusedVM(new FichierDiffused());
            if (source.IsNotNullAndNotEmpty())
            {
                fichier.Source = source;
            }
            // The third argument tells the dialog this is a new file, and the selected server is
            // passed to it.
            var configuration = new ConfigurationFichierFtpVM(fichier,
                                                                    GetConstructionDiffusionVM().Projet.ObjetBinded.Projet,
                                                                    SelectedServeurFTPUndoRedo.Valeur,
                                                                    true,
                                                                    this, GetConstructionDiffusionVM().GetUndoRedoManager(), _Source);

            WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(configuration), configuration, true);
        }

        /// <summary>
        /// Like Add, Edit needs a server, because it reads SelectedServeurFTPUndoRedo.Valeur.
        /// </summary>
        protected override void EditerExecute(FichierDiffusedVM fichier)
        {
            // With no server selected, Edit does nothing and shows no message.
            if (SelectedServeurFTPUndoRedo == null)
            {
                return;
            }
            var configuration = new ConfigurationFichierFtpVM(
                fichier,
                GetConstructionDiffusionVM().Projet.ObjetBinded.Projet,
                SelectedServeurFTPUndoRedo.Valeur,
                false,
                this, GetConstructionDiffusionVM().GetUndoRedoManager(), _Source);
            WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(configuration), configuration, true);
        }

        #endregion
    }
}
