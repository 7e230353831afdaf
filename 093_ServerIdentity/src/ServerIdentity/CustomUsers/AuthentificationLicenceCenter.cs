/*
 * Carries one sign-in attempt. The account, the login and the already-encrypted password are fixed
 * at construction. IdUser stays unset until the authentication step in UserRepository fills it
 * from the matched user.
 */
namespace ServerIdentity.CustomUsers
{
    public sealed class AuthentificationLicenceCenter
    {
        /// <summary>
        /// The only mutable field; it is set when authentication returns a user, so callers can
        /// read the user id from the returned object.
        /// </summary>
        private string _idUser;
        private readonly string _login;
        private readonly string _compte;
        private readonly string _motDePasseCrypted;

        internal AuthentificationLicenceCenter(string compte, string login, string motDePasseCrypted)
        {
            _compte = compte;
            _login = login;
            _motDePasseCrypted = motDePasseCrypted;
        }

        /// <summary>Sign-in without a password (a login that a directory has vouched for)</summary>
        internal AuthentificationLicenceCenter(string compte, string login) : this(compte, login, null)
        {
        }

        public string IdUser
        {
            get
            {
                return _idUser;
            }

            set
            {
                _idUser = value;
            }
        }

        public string Login
        {
            get
            {
                return _login;
            }
        }

        public string Compte
        {
            get
            {
                return _compte;
            }
        }

        public string MotDePasseCrypted
        {
            get
            {
                return _motDePasseCrypted;
            }
        }
    }
}
