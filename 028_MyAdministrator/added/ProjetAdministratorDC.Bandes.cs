using System.Collections.ObjectModel;
using System.Linq;
using App.Views;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        /// <summary>
        /// The rights grid's bands, one per user then per group: the user's or group's own column, then,
        /// folded, the columns of the user's groups or of the group's users.
        /// </summary>
        public ObservableCollection<BandeAutorisationBaseVM> Bandes { get; } = [];

        internal void ChargerBandes()
        {
            var groupes = ProprietesGroupes.ProprietesGroupes.Select(p => p.GroupeVM).ToList();
            Bandes.Clear();
            foreach (var utilisateur in UtilisateurVMs.Cast<IUtilisateurBaseVM>().Concat(groupes))
            {
                var bande = new UtilisateurBandeAutorisationVM(this, utilisateur, UndoRedoManager, contexteProjet);
                bande.AjouterColonne(new ColonneAutorisationVM(utilisateur));
                var membres = utilisateur is UtilisateurVM utilisateurVM
                    ? groupes.Where(g => g.ObjetBinded.Contains(utilisateurVM.ObjetBinded)).Cast<IUtilisateurBaseVM>()
                    : UtilisateurVMs.Where(u => ((UtilisateurGroupeVM)utilisateur).ObjetBinded.Contains(u.ObjetBinded));
                foreach (var membre in membres)
                {
                    bande.AjouterColonne(new ColonneAutorisationVM(membre, false));
                }
                Bandes.Add(bande);
            }
        }
    }
}
