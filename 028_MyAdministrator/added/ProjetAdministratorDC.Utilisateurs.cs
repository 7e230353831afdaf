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

        /// <summary>The project's users, one view model each, as the users' list shows them.</summary>
        public ObservableCollection<UtilisateurVM> UtilisateurVMs { get; } = [];

        /// <summary>The users, then the groups, that the rights tab offers.</summary>
        public ObservableCollection<SelectedUtilisateurBaseVM> UtilisateursAutorisations { get; } = [];

        /// <summary>The users and groups selected in the users' list.</summary>
        public ObservableCollection<IUtilisateurBaseVM> SelectedUtilisateurs { get; } = [];

        /// <summary>The open project's source: the logged user and the logged licence.</summary>
        public SourceProjetClient Properties => contexteProjet;

        public SourceProjetClient Environnement => contexteProjet;

        public ProprietesUtilisateursVM ProprietesUtilisateurs => _proprietesUtilisateurs ??= new ProprietesUtilisateursVM(this);

        public ProprietesGroupesVM ProprietesGroupes => _proprietesGroupes ??= new ProprietesGroupesVM(this);

        /// <summary>Reads the project's users and the rights tab's users and groups from the loaded project.</summary>
        internal void ChargerUtilisateurs()
        {
            UtilisateurVMs.Clear();
            foreach (var utilisateur in ObjetBinded.GestionUtilisateurs.Utilisateurs)
            {
                UtilisateurVMs.Add(new UtilisateurVM(utilisateur));
            }
            ChargerUtilisateursAutorisations();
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
        }

        internal void ResetSelectedItems() => SelectedUtilisateurs.Clear();

        internal void SelectUsers_Secured(IEnumerable<IUtilisateurBaseVM> utilisateurs)
        {
            foreach (var utilisateur in utilisateurs.Where(u => u != null && !SelectedUtilisateurs.Contains(u)).ToList())
            {
                SelectedUtilisateurs.Add(utilisateur);
            }
        }

        internal void RaiseCollectionChanged() => OnPropertyChanged(nameof(UtilisateurVMs));
    }
}
