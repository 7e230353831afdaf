/*
 * View model for a user group reached through inheritance. It passes the group held by a
 * UtilisateurBaseHeritage to the UtilisateurGroupeVM base and keeps the heritage record, exposing
 * whether its item is locked as IsHerited.
 */
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;

namespace App.Search
{
    internal sealed class HeritedGroupVM : UtilisateurGroupeVM, IDestinataireDiffusion
    {
        private readonly UtilisateurBaseHeritage _utilisateurBaseHeritage;
        /// <summary>
        /// The direct cast means a non-null UtilisateurBase of any other type throws
        /// InvalidCastException at construction.
        /// </summary>
        public HeritedGroupVM(UtilisateurBaseHeritage utilisateurBaseHeritage) : base((UtilisateurGroupe)utilisateurBaseHeritage.UtilisateurBase)
        {
            _utilisateurBaseHeritage = utilisateurBaseHeritage;
        }

        #region Members
        public UtilisateurBaseHeritage UtilisateurBaseHeritage => _utilisateurBaseHeritage;

        public bool IsHerited => UtilisateurBaseHeritage.Heritage.IsItemVerrouilled;

        #endregion Members
    }
}
