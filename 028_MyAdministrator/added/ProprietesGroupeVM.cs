using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// A group's property panel.
    /// </summary>
    public sealed class ProprietesGroupeVM : VueModeleBase<UtilisateurGroupe>
    {
        internal ProprietesGroupeVM(UtilisateurGroupeVM groupeVM) : base(groupeVM.ObjetBinded)
        {
            GroupeVM = groupeVM;
            groupeVM.ObjetBinded.VMUtilisateurBase = groupeVM;
        }

        public UtilisateurGroupeVM GroupeVM { get; }

        public UtilisateurGroupeVM VMUtilisateur => GroupeVM;

        public UtilisateurGroupe UtilisateurGroupe => ObjetBinded;

        public UtilisateurGroupe Objet => ObjetBinded;

        public string Nom => ObjetBinded.Nom;

        /// <summary>Shows the group's changed values again.</summary>
        internal void CompleterAffichageARafraichirUserControl() => OnPropertyChanged(string.Empty);
    }
}
