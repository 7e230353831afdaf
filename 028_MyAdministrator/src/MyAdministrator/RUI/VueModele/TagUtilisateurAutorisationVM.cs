/*
 * Wraps a user or group view model as a tag in an authorisation display, optionally flagged as a
 * placeholder for overridden users or groups. Libelle checks the users flag first and then the
 * groups flag, and reads the wrapped item's name only when neither flag is set.
 */
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class TagUtilisateurAutorisationVM:VueModeleBase
    {
        private readonly IUtilisateurBaseVM _Utilisateur;
        private readonly bool _IsGroupesSurcharged;
        private readonly bool _IsUtilisateursSurcharged;

        internal TagUtilisateurAutorisationVM(IUtilisateurBaseVM utilisateur, bool isGroupesSurcharged = false, bool isUtilisateursSurcharged = false)
        {
            _IsGroupesSurcharged = isGroupesSurcharged;
            _IsUtilisateursSurcharged = isUtilisateursSurcharged;
            _Utilisateur = utilisateur;
        }

        internal IUtilisateurBaseVM GetUtilisateur()
        {
            return _Utilisateur;
        }

        internal bool IsGroupesSurcharged()
        {
            return _IsGroupesSurcharged;
        }

        internal bool IsUtilisateursSurcharged()
        {
            return _IsUtilisateursSurcharged;
        }

        public IUtilisateurBaseVM UtilisateurVM => _Utilisateur;

        /// <summary>
        /// Null when no user was supplied; otherwise it is the wrapped item's base user object.
        /// </summary>
        public object Autorisation => _Utilisateur?.UtilisateurDeBase;

        /// <summary>
        /// IsUtilisateur and IsGroupe are separate type tests; both are false for null or for any
        /// other IUtilisateurBaseVM implementation.
        /// </summary>
        public bool IsUtilisateur => GetUtilisateur() is UtilisateurVM;

        public bool IsGroupe => GetUtilisateur() is UtilisateurGroupeVM;
        /// <summary>
        /// Example: with both flags true the users label wins. With no flags, a wrapped item that
        /// is not INom throws InvalidCastException, and a null item yields null.
        /// </summary>
        public string Libelle => IsUtilisateursSurcharged() ? Traduction.rs_UtilisateursSurcharged : IsGroupesSurcharged() ? Traduction.rs_GroupesSurcharged : ((INom)GetUtilisateur())?.Nom;
    }
}
