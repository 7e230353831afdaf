/*
 * Binds one user group to the users currently selected in the parent view model and shows their
 * membership as a tri-state check. Reading IsUtilisateurAppartientAuGroupeUndoRedo compares the
 * group's bound object with each selected user. Writing it builds a ChangerPropriete action for
 * the UndoRedoManager, and that action's apply step calls the private setter, which edits
 * membership and selects the users again. IsEnabled and IsVisible are recomputed on every read
 * from the logged licence, the admin flag and the selection, and NotifierChangementGroupe raises
 * all three notifications again after changes.
 */
using MyAdministrator.BI.BI.DTO;
using MyAdministrator.BI.BI.MyEnum;
using MyAdministrator.RPC.Client.Service;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant;
using GalroVik.RUI.VueModele;
using MyIdentity.RPC.Client.Service;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.DTO;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ValeursGroupesVM : VueModeleBase
    {
        #region Fields

        /// <summary>
        /// Supplies the selected users, the logged licence and admin flag, and the selection reset
        /// calls used after each membership change.
        /// </summary>
        private readonly ProprietesUtilisateursVM _parent;
        /// <summary>
        /// Every membership change made through the public property is handed to this manager as an
        /// action rather than applied directly.
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager = null!;

        private readonly UtilisateurGroupeVM _utilisateurGroupe = null!;

        /// <summary>
        /// Property names for OnPropertyChanged, computed once by ReflexionHelper from lambda
        /// expressions instead of string literals.
        /// </summary>
        private static readonly string _isEnanbledCheginProp = ReflexionHelper<ValeursGroupesVM>.GetNomMembreAvecAjout(x => x.IsEnabled);
        private static readonly string _isVisibleCheginProp = ReflexionHelper<ValeursGroupesVM>.GetNomMembreAvecAjout(x => x.IsVisible);

        private static readonly string _isUtilisateurAppartientAuGroupeUndoRedoCheginProp = ReflexionHelper<ValeursGroupesVM>.GetNomMembreAvecAjout(x => x.IsUtilisateurAppartientAuGroupeUndoRedo);

        #endregion

        #region Properties

        public UtilisateurGroupeVM UtilisateurGroupe
        {
            get
            {
                return _utilisateurGroupe;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Le bouton Groupe Administrateur doit étre désactivé
                // Si le user n'est pas adminstrateur et groupe UtilisateurGroupeGlobalAdminId
                if (!_parent.ProjetAdministratorDC.Properties.IsUtilisateurLoggedAdmin && UtilisateurGroupe.IsGroupeAdmin)
                {
                    return false;
                }

                // A missing logged licence counts as not authorized, so the button is disabled.
                if (!(_parent.ProjetAdministratorDC.Properties.LicenceLogged?.IsAutoriserAfficherElementAdministrator(UtilisateurGroupe.ObjetBinded) ?? false))
                {
                    return false;
                }

                var listeUtililisateur = _parent.GetSelectedUtilisateurs();

                // Enabled only when at least one user is selected. For an Active Directory group,
                // every selected user must also be a licence user or an AD user. Example: an AD
                // group with one selected user whose IsUserLicence and IsAD are both false gives
                // false. Base groups are never enabled.
                if (listeUtililisateur.Any() && (!UtilisateurGroupe.IsFromActiveDirectory
                    || !listeUtililisateur.Any(x => !x.ObjetBinded.IsUserLicence && !x.ObjetBinded.IsAD)))
                {
                    return !UtilisateurGroupe.IsGroupeBase;
                }

                return false;
            }
        }

        public bool IsVisible
        {
            get
            {
                // Same licence check as IsEnabled, without the admin or selection rules.
                return _parent.ProjetAdministratorDC.Properties.LicenceLogged?.IsAutoriserAfficherElementAdministrator(UtilisateurGroupe.ObjetBinded) ?? false;
            }
        }

        private bool? IsUtilisateurAppartientAuGroupeUndoRedo_Get()
        {
            var listeUtililisateur = _parent.GetSelectedUtilisateurs();

            // Tri-state result: 3 of 3 selected users in the group gives true, 1 of 3 gives null,
            // and none, or an empty selection, gives false.
            if (listeUtililisateur.Any() && listeUtililisateur.All(IsContainsUtilisateurSelectionne))
            {
                return true;
            }

            if (listeUtililisateur.Any(IsContainsUtilisateurSelectionne))
            {
                return null;
            }

            return false;
        }
        private void IsUtilisateurAppartientAuGroupeUndoRedo_Set(bool? valeur)
        {
            //null n'arrive jamais
            if (valeur == null)
            {
                return;
            }

            var listeUtililisateur = _parent.GetSelectedUtilisateurs();

            if (valeur.Value)
            {
                // Only non-members are added, so no user is added to the group twice.
                foreach (var u in listeUtililisateur.Where(IsDoesNotContainUtilisateurSelectionne))
                {
                    UtilisateurGroupe.ObjetBinded.Add(u.ObjetBinded);
                }
            }
            else
            {
                // Removes every selected user, whether or not they are members.
                foreach (var u in listeUtililisateur)
                {
                    UtilisateurGroupe.ObjetBinded.Remove(u.ObjetBinded);
                }
            }

            // After the membership edit, the parent and DC selections are reset, then the same
            // users plus this group are selected again through SelectUsers_Secured.
            _parent.ResetSelectedItems_UndoRedo();

            _parent.AfficherToutesLesCoches();

            _parent.ProjetAdministratorDC.ResetSelectedItems();
            _parent.ProjetAdministratorDC.SelectUsers_Secured(listeUtililisateur.OfType<IUtilisateurBaseVM>().Concat(UtilisateurGroupe.ToEnumerable()));

            OnPropertyChanged(_isUtilisateurAppartientAuGroupeUndoRedoCheginProp);
        }
        public bool? IsUtilisateurAppartientAuGroupeUndoRedo
        {
            get => IsUtilisateurAppartientAuGroupeUndoRedo_Get();
            set
            {
                // The old value is read before the change. The description names the group and
                // uses the add text for true and the remove text otherwise. The lambda is the step
                // the action calls to apply a value.
                var action = new ChangerPropriete<ValeursGroupesVM, bool?>(this, (vm, valeur) => vm.IsUtilisateurAppartientAuGroupeUndoRedo_Set(valeur), IsUtilisateurAppartientAuGroupeUndoRedo_Get(), value,
                    value != null && value.Value ? string.Format(Traduction.rs_AjoutDutilisateursDansGroupe0, UtilisateurGroupe.Nom) :
                    string.Format(Traduction.rs_RetraitDUtilisateurDansGroupe0, UtilisateurGroupe.Nom), false);
                _undoRedoManager.AjouterEtDo(action);

                // Refreshes the recomputed properties and the user count once the action has run.
                NotifierChangementGroupe();
            }
        }

        //Si la licence change, les users sont rechark avec ResetSelectedItems
        //Alors, il faut changer IsCheked si on change les properties de la licences.
        internal void NotifierChangementGroupe()
        {
            // None of these three values is stored; each getter recomputes from the parent
            // selection and the licence, so raising the notifications is enough.
            OnPropertyChanged(_isEnanbledCheginProp);
            OnPropertyChanged(_isVisibleCheginProp);
            OnPropertyChanged(_isUtilisateurAppartientAuGroupeUndoRedoCheginProp);

            UtilisateurGroupe.MettreAJourNombreUtilisateurs();
        }

        #endregion

        #region Constructeurs

        /// <summary>
        /// All three arguments are stored without null checks, and the instance stays bound to one
        /// group for its lifetime.
        /// </summary>
        internal ValeursGroupesVM(UtilisateurGroupeVM utilisateurGroupeVM, ProprietesUtilisateursVM parent, UndoRedoManager undoRedoManager)
        {
            _utilisateurGroupe = utilisateurGroupeVM;
            _parent = parent;
            _undoRedoManager = undoRedoManager;
        }

        #endregion

        #region Méthodes Privées

        /// <summary>
        /// Membership is tested on the bound business objects, not on the view models.
        /// </summary>
        private bool IsContainsUtilisateurSelectionne(UtilisateurVM u)
        {
            return _utilisateurGroupe.ObjetBinded.Contains(u.ObjetBinded);
        }

        private bool IsDoesNotContainUtilisateurSelectionne(UtilisateurVM u)
        {
            return !_utilisateurGroupe.ObjetBinded.Contains(u.ObjetBinded);
        }

        #endregion
    }
}
