/*
 * Carries one imported user-to-project row as an immutable value: the constructor stores seven
 * arguments and each getter returns one of them unchanged.
 */
using MyAdministrator.BI.Interface;

namespace MyAdministrator.BI.Classe
{
    public readonly struct UserProjectImport : IElementImport
    {
        private readonly string        _Login;
        private readonly string        _LoginProjetUser;
        private readonly string        _Email;
        private readonly string        _Nom;
        private readonly bool          _IsAD;
        private readonly bool?         _IsActif;
        private readonly bool          _IsAjoutGroupe;

        /// <summary>
        /// isAjoutGroupe defaults to true, so callers that omit it get true from IsVisible. isActif
        /// may be null, and GetIsActif passes that null on.
        /// </summary>
        internal UserProjectImport(string login, string loginProjetUser, string email, string nom, bool isAD, bool? isActif, bool isAjoutGroupe = true)
        {
            _Login = login;
            _LoginProjetUser = loginProjetUser;
            _Email = email;
            _Nom = nom;
            _IsAD = isAD;
            _IsActif = isActif;
            _IsAjoutGroupe = isAjoutGroupe;
        }

        internal string GetLogin()
        {
            return _Login;
        }

        /// <summary>
        /// GetNomProjet returns loginProjetUser, GetCodeProjet returns email, GetIdentifiant
        /// returns nom and IsAdmin returns isAD.
        /// </summary>
        internal string GetNomProjet()
        {
            return _LoginProjetUser;
        }

        internal string GetCodeProjet()
        {
            return _Email;
        }

        internal string GetIdentifiant()
        {
            return _Nom;
        }

        internal bool IsAdmin()
        {
            return _IsAD;
        }

        internal bool? GetIsActif()
        {
            return _IsActif;
        }

        internal bool IsVisible()
        {
            return _IsAjoutGroupe;
        }
    }
}
