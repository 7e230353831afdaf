/*
 * Gives the project view model two enumerations: its item tree, with the project itself at the
 * head, and the list of users behind a set of audit entries. Group entries are expanded into their
 * member users, loading users and groups from project persistence on demand. The persistence loads
 * happen during enumeration, not when the method is called.
 */
using MyData.BI;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Composant.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.ViewModel.WindowEvent;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using data = MyData.BI.Classe;
using base_ = MyKernel.BI.BI.Classe;
using MyKernel.RUI.Service;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Select;
using MyKernel.BI.Service.Persistance.Classe;
using MyKernel.RUI.VueModele.EventArg;
using MyKernel.RUI.VueModele.Component;
using MyKernel.RUI.VueModele.Command;
using MyKernel.BI.BI.Interface.Langue;
using System.ServiceModel.Channels;
using MyKernel.RUI.VueModele.Component.Edition;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC : VueModeleBase<data:: ProjetData>, IDossierVM<data:: ProjetData>, IAuthentificationPersistanceMySystemCallback
    {
        /// <summary>
        /// The project comes first, followed by every item that ItemProjetHelper2 finds under
        /// Liste.
        /// </summary>
        public IEnumerable<IItemProjetVM> EnumererArbre()
        {
            yield return this;

            foreach (IItemProjetVM lItem in ItemProjetHelper2.EnumererArbre(this.Liste))
                yield return lItem;
        }

        /// <summary>
        /// Turns audit entries into one entry per user Identifiant. A single list of seen
        /// identifiants is shared by direct users and group members, so a user who appears both
        /// directly and through a group is yielded only once.
        /// </summary>
        public IEnumerable<base_.AuditUtilisateur> EnumererAuditsUtilisateurs(IEnumerable<base_.AuditUtilisateur> iAudits)
        {
            List<string> lIdentifiants = new List<string>();

            // Distinct drops repeated entries by their equality; repeated identifiants are also
            // filtered further down.
            foreach (base_.AuditUtilisateur lAudit in iAudits.Distinct())
            {
                if (!lAudit.IsGroupe)
                {
                    if (lIdentifiants.Contains(lAudit.Identifiant))
                        continue;

                    lIdentifiants.Add(lAudit.Identifiant);
                    yield return lAudit;
                    continue;
                }

                // A group without an identifiant cannot be looked up, so it is skipped.
                if (lAudit.Identifiant == null)
                    continue;

                base_.PersistanceProjetBase lPersistance = this.GetProjetClient().PersistanceProjet;
                // The project's user management is filled once, before the first group lookup that
                // needs it.
                if (!lPersistance.Projet.GestionUtilisateurs.IsCharged)
                    lPersistance.GetPersistance().ChargerUtilisateurs(lPersistance.Projet.GestionUtilisateurs);

                UtilisateurGroupe lGroupe = lPersistance.Projet.GestionUtilisateurs.GetGroupeByIdentifiant(lAudit.Identifiant);
                // A group missing after the general load is fetched by its identifiant and then
                // looked up again.
                if (lGroupe == null)
                {
                    List<string> lUtilisateurs = new List<string>();
                    List<string> lGroupes = new List<string>();
                    lGroupes.Add(lAudit.Identifiant);
                    lPersistance.ChargerUtilisateursAvecGroupes(lUtilisateurs, lGroupes, true, true, true, EnumEnregistrerArgs.SansHistorique, true);
                    lGroupe = lPersistance.Projet.GestionUtilisateurs.GetGroupeByIdentifiant(lAudit.Identifiant);
                }

                // Groups still unknown after both loads contribute no users.
                if (lGroupe == null)
                    continue;

                foreach (Utilisateur lUtilisateur in lGroupe.Utilisateurs)
                {
                    if (lIdentifiants.Contains(lUtilisateur.Identifiant))
                        continue;

                    lIdentifiants.Add(lUtilisateur.Identifiant);
                    // Group members get new audit entries built from the Utilisateur, rather than
                    // reusing the group's entry.
                    yield return new base_.AuditUtilisateur(lUtilisateur);
                }
            }
        }
    }
}
