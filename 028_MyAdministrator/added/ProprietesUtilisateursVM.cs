using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The project's users' list: its rows, their checks and the users added or removed.
    /// </summary>
    public sealed class ProprietesUtilisateursVM : VueModeleBase
    {
        private readonly List<UtilisateurVM> _selectedUtilisateurs = [];
        private List<ValeursGroupesVM>? _valeursGroupes;

        internal ProprietesUtilisateursVM(ProjetAdministratorDC projetAdministratorDC)
        {
            ProjetAdministratorDC = projetAdministratorDC;
        }

        public ProjetAdministratorDC ProjetAdministratorDC { get; }

        public IEnumerable<UtilisateurVM> Utilisateurs => ProjetAdministratorDC.UtilisateurVMs;

        /// <summary>One check box per group for the selected users' membership, in the comparer's order.</summary>
        public IReadOnlyList<ValeursGroupesVM> ValeursGroupes => _valeursGroupes ??= ProjetAdministratorDC.ObjetBinded.GestionUtilisateurs.Groupes
            .Select(g => new ValeursGroupesVM(new UtilisateurGroupeVM(g), this, ProjetAdministratorDC.UndoRedoManager))
            .OrderBy(v => v, new ValeursGroupesComparer()).ToList();

        internal IEnumerable<UtilisateurVM> GetProprietesUtilisateurs() => ProjetAdministratorDC.UtilisateurVMs;

        internal List<UtilisateurVM> GetSelectedUtilisateurs() => ProjetAdministratorDC.SelectedUtilisateurs.OfType<UtilisateurVM>().ToList();

        /// <summary>The rows selected in the list become the project's selected users, whose panel opens when there is one.</summary>
        public void SelectionnerUtilisateurs(IEnumerable<UtilisateurVM> utilisateurs)
        {
            _selectedUtilisateurs.Clear();
            _selectedUtilisateurs.AddRange(utilisateurs);
            ProjetAdministratorDC.ResetSelectedItems();
            ProjetAdministratorDC.SelectUsers_Secured(_selectedUtilisateurs);
            AfficherToutesLesCoches();
        }

        internal void ResetSelectedItems_UndoRedo() => _selectedUtilisateurs.Clear();

        internal void AfficherToutesLesCoches()
        {
            OnPropertyChanged(nameof(Utilisateurs));
            _valeursGroupes?.ForEach(v => v.NotifierChangementGroupe());
        }

        internal void RafraichirLaGrille() => OnPropertyChanged(nameof(Utilisateurs));

        /// <summary>A user added to the project joins the list and the rights tab.</summary>
        internal void MittAufEreignisUtilisateurErzielt(UtilisateurVM utilisateurVM)
        {
            if (!ProjetAdministratorDC.UtilisateurVMs.Contains(utilisateurVM))
            {
                ProjetAdministratorDC.UtilisateurVMs.Add(utilisateurVM);
            }
            ProjetAdministratorDC.ChargerUtilisateursAutorisations();
        }

        /// <summary>A user removed from the project leaves the list, its selection and the rights tab.</summary>
        internal void MittAufEreignisUtilisateurGeloescht(UtilisateurVM utilisateurVM)
        {
            ProjetAdministratorDC.UtilisateurVMs.Remove(utilisateurVM);
            _selectedUtilisateurs.Remove(utilisateurVM);
            ProjetAdministratorDC.SelectedUtilisateurs.Remove(utilisateurVM);
            ProjetAdministratorDC.ChargerUtilisateursAutorisations();
        }
    }
}
