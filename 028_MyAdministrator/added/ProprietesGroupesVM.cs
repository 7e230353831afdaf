using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The project's groups' list, the base group left out.
    /// </summary>
    public sealed class ProprietesGroupesVM : VueModeleBase
    {
        internal ProprietesGroupesVM(ProjetAdministratorDC projetAdministratorDC)
        {
            ProjetAdministratorDC = projetAdministratorDC;
            var gestion = projetAdministratorDC.ObjetBinded.GestionUtilisateurs;
            ProprietesGroupes = new(gestion.Groupes.Where(g => g != gestion.GroupeBase).Select(g => new ProprietesGroupeVM(new UtilisateurGroupeVM(g))));
        }

        public ProjetAdministratorDC ProjetAdministratorDC { get; }

        public ObservableCollection<ProprietesGroupeVM> ProprietesGroupes { get; }

        /// <summary>Shows the groups again, which lets the group editing window validate.</summary>
        internal void IsVider() => OnPropertyChanged(nameof(ProprietesGroupes));

        /// <summary>A group removed from the project leaves the list and the rights grid.</summary>
        internal void ProprieteaSelected(UtilisateurGroupeVM groupeVM)
        {
            var proprietes = ProprietesGroupes.FirstOrDefault(p => p.GroupeVM == groupeVM);
            if (proprietes != null)
            {
                ProprietesGroupes.Remove(proprietes);
            }
            ProjetAdministratorDC.ChargerBandes();
        }

        /// <summary>A group put back into the project joins the list and the rights grid again.</summary>
        internal void ProprieteaAjoutee(UtilisateurGroupeVM groupeVM)
        {
            if (ProprietesGroupes.All(p => p.GroupeVM != groupeVM))
            {
                ProprietesGroupes.Add(new ProprietesGroupeVM(groupeVM));
            }
            ProjetAdministratorDC.ChargerBandes();
        }
    }
}
