using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        private ProprietesUtilisateursVM? _proprietesUtilisateurs;
        private ProprietesGroupesVM? _proprietesGroupes;
        private ProprietesGroupeVM? _monoUtilisateurs;
        private ProprietesUtilisateurVM? _proprietesUtilisateur;
        private SelecteurUnique<ProprietesUtilisateurVM>? _selecteurProprietesUtilisateur;

        /// <summary>The project's users, one view model each, as the users' list shows them.</summary>
        public ObservableCollection<UtilisateurVM> UtilisateurVMs { get; } = [];

        /// <summary>The users, then the groups, that the rights tab offers.</summary>
        public ObservableCollection<SelectedUtilisateurBaseVM> UtilisateursAutorisations { get; } = [];

        /// <summary>The users and groups selected in the users' list.</summary>
        public ObservableCollection<IUtilisateurBaseVM> SelectedUtilisateurs { get; } = [];

        /// <summary>The open project's source: the logged user and the logged licence.</summary>
        public SourceProjetClient Properties => contexteProjet;

        public SourceProjetClient Environnement => contexteProjet;

        internal MyKernel.RUI.UndoRedo.UndoRedoManager UndoRedoManager => _administratorDC.UndoRedoManager;

        public ProprietesUtilisateursVM ProprietesUtilisateurs => _proprietesUtilisateurs ??= new ProprietesUtilisateursVM(this);

        public ProprietesGroupesVM ProprietesGroupes => _proprietesGroupes ??= new ProprietesGroupesVM(this);

        /// <summary>The base group, that holds every user, which the groups' list leaves out.</summary>
        public ProprietesGroupeVM MonoUtilisateurs => _monoUtilisateurs ??= new ProprietesGroupeVM(new UtilisateurGroupeVM(ObjetBinded.GestionUtilisateurs.GroupeBase));

        /// <summary>The property panel of the one user selected in the users' list.</summary>
        public ProprietesUtilisateurVM? ProprietesUtilisateur
        {
            get => _proprietesUtilisateur;
            private set { _proprietesUtilisateur = value; OnPropertyChanged(nameof(ProprietesUtilisateur)); }
        }

        /// <summary>Reads the project's users and the rights tab's users and groups from the loaded project.</summary>
        internal void ChargerUtilisateurs()
        {
            UtilisateurVMs.Clear();
            foreach (var utilisateur in ObjetBinded.GestionUtilisateurs.Utilisateurs)
            {
                UtilisateurVMs.Add(new UtilisateurVM(utilisateur));
            }
            ChargerUtilisateursAutorisations();
            ChargerAutorisations();
        }

        internal void ChargerUtilisateursAutorisations()
        {
            UtilisateursAutorisations.Clear();
            foreach (var item in CurrentUtilisateurSourceDetails)
            {
                if (item is SelectedUtilisateurGroupeVM groupe)
                {
                    groupe.UtilisateurBaseVM = ProprietesGroupes.ProprietesGroupes.FirstOrDefault(p => p.ObjetBinded.Identifiant == groupe.Identifiant)?.GroupeVM;
                }
                UtilisateursAutorisations.Add(item);
            }
            ChargerBandes();
        }

        internal void ResetSelectedItems()
        {
            SelectedUtilisateurs.Clear();
            ChangerProprietesUtilisateur();
        }

        internal void SelectUsers_Secured(IEnumerable<IUtilisateurBaseVM> utilisateurs)
        {
            foreach (var utilisateur in utilisateurs.Where(u => u != null && !SelectedUtilisateurs.Contains(u)).ToList())
            {
                SelectedUtilisateurs.Add(utilisateur);
            }
            ChangerProprietesUtilisateur();
        }

        /// <summary>One selected user opens its property panel; none or several close it.</summary>
        private void ChangerProprietesUtilisateur()
        {
            if (SelectedUtilisateurs.Count != 1 || SelectedUtilisateurs[0] is not UtilisateurVM utilisateurVM)
            {
                ProprietesUtilisateur = null;
                return;
            }
            if (ProprietesUtilisateur?.GetUtilisateurVM() != utilisateurVM)
            {
                _selecteurProprietesUtilisateur ??= new SelecteurUnique<ProprietesUtilisateurVM>(string.Empty);
                ProprietesUtilisateur = new ProprietesUtilisateurVM(utilisateurVM, _administratorDC.ManagerConfigurationAdministratorVM.ManagerConfigurationProjet, contexteProjet, _administratorDC.WorkerManager, _administratorDC.UndoRedoManager, _selecteurProprietesUtilisateur);
            }
        }

        internal void RaiseCollectionChanged()
        {
            OnPropertyChanged(nameof(UtilisateurVMs));
            ChargerBandes();
        }

        /// <summary>Shows again every value of the users and groups whose membership changed.</summary>
        internal void PropageChildrenEvents(IEnumerable<IUtilisateurBaseVM> utilisateurs)
        {
            foreach (var utilisateur in utilisateurs.OfType<GalroVik.RUI.VueModele.VueModeleBase>())
            {
                utilisateur.OnPropertyChanged(string.Empty);
            }
        }
    }
}
