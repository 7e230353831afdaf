/*
 * Authorization band view model for a user or group row that adds one command,
 * GestionGroupeCommand, on top of BandeAutorisationBaseVM. The command's can-execute test uses the
 * row kind and admin status to decide whether membership management is allowed. Its action opens a
 * SelectionWindow over a UserMembershipVM built for either the user or the group. The project,
 * undo manager and client source passed to the constructor are kept here to test admin status and
 * to build that membership view model.
 */
using MyKernel.RUI.VueModele.BI;
using System.Windows.Input;
using IxbeRix.RUI.VueModele.BI;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.BI.Securite;
using MyKernel.RUI.UndoRedo;
using GalroVik.RUI.VueModele.BI;
using MyKernel.RUI.VueModele.Comparaison;
using MyKernel.RUI;
using MyKernel.RUI.VueModele.Thematique;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.GestionnaireTraduction;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele.BI.DbColumns;
using MyKernel.RUI.VueModele.Interface;
using MyAdministrator.RUI.VueModele;
using MyAdministrator.RUI.VueModele.BI;
using MyKernel.RUI.VueModele.Comparaison.Interface;
using MyKernel.RUI.VueModele.Comparaison.ResultatComparaison;
using MyKernel.RUI.VueModele.Comparaison.Support;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe.GestionnaireSecurite;
using System.Windows;
using GalroVik.FW.Extension;
using MyKernel.RUI.VueModele.Configuration;
using MyKernel.RUI.VueModele.ProjetBI;
using GalroVik.RUI.Configuration.PersonalizeVisual.Classe.Menu;
using GalroVik.RUI.Configuration.PersonalizeVisual.Classe.Menu.Value;
using MyKernel.BI.Administration.Parametre;
using System.Windows.Controls.Ribbon;

namespace App.Views
{
    /// <summary>
    /// Bande d'autorisation d'un utilisateur ou d'un groupe dans la gestion des utilisateurs du projet
    /// </summary>
    internal sealed class UtilisateurBandeAutorisationVM : MyKernel.RUI.VueModele.BandeAutorisationBaseVM
    {
        /// <summary>ProjetVm</summary>
        private readonly MyAdministrator.RUI.VueModele.ProjetAdministratorDC ProjetAdministrator;

        /// <summary>UndoRedoManager</summary>
        private readonly UndoRedoManager undoRedoManager;

        /// <summary>SourceProjetClient</summary>
        private readonly SourceProjetClient SourceProjetClient;

        /// <summary>GestionnaireGroupeUtilisateur</summary>
        private System.Windows.Input.ICommand GestionnaireGroupeUtilisateur;

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public UtilisateurBandeAutorisationVM(MyAdministrator.RUI.VueModele.ProjetAdministratorDC projetAdministrator, MyKernel.RUI.VueModele.Interface.IUtilisateurBaseVM utilisateurBaseVm, UndoRedoManager undoRedoManager, SourceProjetClient sourceProjetClient, bool lazyLoad = false, bool isImage = false) : base(projetAdministrator, utilisateurBaseVm, lazyLoad, isImage)
        {
            this.ProjetAdministrator = projetAdministrator;
            this.undoRedoManager = undoRedoManager;
            this.SourceProjetClient = sourceProjetClient;
        }

        /// <summary>
        /// GestionGroupeCommand
        /// </summary>
        public System.Windows.Input.ICommand GestionGroupeCommand
        {
            get
            {
                // Created on first read and cached in the field, so bindings always get the same
                // command instance, with GererGroupe as its action and
                // EstCommandeGestionGroupeActive as its can-execute test.
                return this.GestionnaireGroupeUtilisateur ?? (this.GestionnaireGroupeUtilisateur = new GalroVik.RUI.VueModele.DelegateCommand(this.GererGroupe, this.EstCommandeGestionGroupeActive));
            }
        }

        /// <summary>EstCommandeGestionGroupeActive</summary>
        private bool EstCommandeGestionGroupeActive()
        {
            // Base groups and rows without a user view model are never manageable.
            if (this.IsGroupeBase || this.UtilisateurBaseVm == null)
            {
                return false;
            }
            if (this.IsUtilisateur)
            {
                return true;
            }

            // Rows that are neither users nor UtilisateurGroupeVM end up false here.
            UtilisateurGroupeVM groupeVm = this.UtilisateurBaseVm as UtilisateurGroupeVM;
            // Reduces to: the group is not an admin group, or the logged-in user is an admin.
            // Example: an admin group with a non-admin logged-in user gives (false && true) ||
            // false, so the command is disabled.
            return groupeVm != null && ((this.ProjetAdministrator.ObjetBinded.GestionUtilisateurs.IsUtilisateurAdmin(this.ProjetAdministrator.SourceProjet.UtilisateurLogged) && groupeVm.IsGroupeAdmin)
                                             || !groupeVm.IsGroupeAdmin);
        }

        /// <summary>GererGroupe</summary>
        private void GererGroupe()
        {
            if (this.UtilisateurBaseVm != null)
            {
                // Users open the window listing their groups; any other row is treated as a group.
                if (this.IsUtilisateur)
                {
                    this.OuvrirGestionUtilisateur(this.UtilisateurBaseVm);
                }
                else
                {
                    this.OuvrirGestionGroupe(this.UtilisateurBaseVm);
                }
            }
        }

        /// <summary>Ouvre la gestion des membres d'un groupe</summary>
        private void OuvrirGestionGroupe(IUtilisateurBaseVM utilisateurVm)
        {
            // Base groups are skipped here even when this method is reached without the
            // can-execute test.
            if (!utilisateurVm.IsGroupeBase)
            {
                // The cast drops rows whose underlying object is not an UtilisateurGroupe, so no
                // window opens for them.
                UtilisateurGroupe groupe = utilisateurVm.UtilisateurDeBase as UtilisateurGroupe;
                if (groupe != null)
                {
                    UserMembershipVM membershipVm = new UserMembershipVM(this.ProjetAdministrator, groupe, undoRedoManager, this.SourceProjetClient.PersistanceProjet);
                    // Opens a SelectionWindow bound to the new view model, which is also passed to
                    // WindowManager alongside the window.
                    GalroVik.RUI.Vue.WindowManager.ShowWindow(new SelectionWindow(membershipVm), membershipVm, true, true);
                }
            }
        }

        /// <summary>Ouvre la gestion des groupes d'un utilisateur</summary>
        private void OuvrirGestionUtilisateur(IUtilisateurBaseVM utilisateurVm)
        {
            // Unlike the group path there is no base-group check here; the cast to Utilisateur is
            // the only guard.
            Utilisateur utilisateur = utilisateurVm.UtilisateurDeBase as Utilisateur;
            if (utilisateur != null)
            {
                // Built the same way as in OuvrirGestionGroupe, but given the Utilisateur instead
                // of the group, and sharing the undo manager and the client source's
                // PersistanceProjet.
                UserMembershipVM membershipVm = new UserMembershipVM(this.ProjetAdministrator, utilisateur, undoRedoManager, this.SourceProjetClient.PersistanceProjet);
                GalroVik.RUI.Vue.WindowManager.ShowWindow(new SelectionWindow(membershipVm), membershipVm, true, true);
            }
        }

    }
}
