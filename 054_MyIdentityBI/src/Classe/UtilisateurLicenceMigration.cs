/*
 * Carries one user's licence-migration data and records whether anything has changed since
 * construction. Every property setter, private ones included, sets IsDirty. The constructor writes
 * the fields directly, so a new instance starts clean, and nothing here resets the flag.
 * ChangerLogin re-encodes the stored password, because MyDES is called here with the login as its
 * second argument.
 */
using System;
using GalroVik.FW.Cryptage;

namespace MyIdentity.BI.Classe
{
    public sealed class UtilisateurLicenceMigration
    {
        private readonly Int32 _id;
        private String _sid;
        private Boolean _isAd;
        private String _login;
        private String _email;
        private String _passwordCrypted;
        private Boolean _isDirty;

        public UtilisateurLicenceMigration(
                Int32 id,
                String sid,
                Boolean isAd,
                String login,
                String email,
                String password)
        {
            _id = id;
            _sid = sid;
            _isAd = isAd;
            _login = login;
            _email = email;
            // Stored exactly as given in the encrypted-password field; the constructor makes no
            // MyDES call.
            _passwordCrypted = password;
        }

        public Int32 Id
        {
            get
            {
                return _id;
            }
        }

        public String Sid
        {
            get
            {
                return _sid;
            }
            set
            {
                _sid = value;
                // Marks the object dirty even when the new value equals the old one.
                IsDirty = true;
            }
        }

        public Boolean IsAd
        {
            get
            {
                return _isAd;
            }
            set
            {
                _isAd = value;
                IsDirty = true;
            }
        }

        public String Login
        {
            get { return _login; }
            private set
            {
                _login = value;
                IsDirty = true;
            }
        }

        public void ChangerLogin(String login)
        {
            // Order matters. The password is decoded with the current Login, re-encoded with the
            // new login, and only then is Login replaced. Changing Login first would decode with
            // the wrong value.
            String passwordDecrypte = MyDES.DeCrypter(PasswordCrypted, Login);
            PasswordCrypted = MyDES.Crypter(passwordDecrypte, login);
            Login = login;
        }

        public String Email
        {
            get { return _email; }
            set
            {
                _email = value;
                IsDirty = true;
            }
        }

        public String PasswordCrypted
        {
            get { return _passwordCrypted; }
            private set
            {
                _passwordCrypted = value;
                IsDirty = true;
            }
        }

        public Boolean IsDirty
        {
            get { return _isDirty; }
            private set { _isDirty = value; }
        }
    }
}
