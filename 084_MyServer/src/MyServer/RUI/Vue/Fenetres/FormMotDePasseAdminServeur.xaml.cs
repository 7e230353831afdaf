/*
 * Dialog for setting the server administration password, optionally after re-entering the current
 * one. The password fields hold encrypted strings and start as the encryption of an empty string.
 * On OK, VerifierPasswordAsync runs synchronously: when IsGereAncienPassword is set, it fetches
 * and caches the stored password and compares it with the entry. It then compares the new password
 * with its confirmation and records any mismatch in IsErreur and TexteErreur. The window closes
 * with true only if IsErreur ends false; Cancel closes it with false.
 */
using System;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyIdentity.Server.ServicePersistanceLicence;
using MyTranslation.FW;

namespace MyServer.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormMotDePasseAdminServeur.xaml
    /// </summary>
    public sealed partial class FormMotDePasseAdminServeur : FormVM
    {
        public override string NomUniquePourSizeForm => nameof(FormMotDePasseAdminServeur);

        #region Contructor

        /// <summary>
        /// isGereAncinMdp decides whether the current password must be entered and checked before
        /// the new one is accepted.
        /// </summary>
        public FormMotDePasseAdminServeur(bool isGereAncinMdp)
        {
            this.InitializeComponent();
            this.IsGereAncienPassword = isGereAncinMdp;

            this._OldPasswordCrypted = MyDES.Crypter(string.Empty);    //DES prend du temps, il est crypter 1 seul fois ici
            this._PasswordCrypted = MyDES.Crypter(string.Empty);
            this._ConfirmPasswordCrypted = MyDES.Crypter(string.Empty);
        }

        #endregion Contructor

        protected override void OnContentRendered(System.EventArgs e)
        {
            base.OnContentRendered(e);
            // Puts keyboard focus in passwordBox once the content has been rendered.
            FocusHelper.MyFocus(this.passwordBox);
        }

        #region Propriétés

        /// <summary>
        /// Affiche ou non une PasswordBox pour donner l'ancien password
        /// </summary>
        public bool IsGereAncienPassword { get; }

        private string? _OldPasswordCrypted = null;
        public string? OldPasswordCrypted
        {
            get => this._OldPasswordCrypted;
            set
            {
                this._OldPasswordCrypted = value;
                OnPropertyChanged(nameof(OldPasswordCrypted));
            }
        }

        private string? _PasswordCrypted = null;
        public string? PasswordCrypted
        {
            get => this._PasswordCrypted;
            set
            {
                this._PasswordCrypted = value;
                OnPropertyChanged(nameof(PasswordCrypted));
            }
        }

        private string? _ConfirmPasswordCrypted;
        public string? ConfirmPasswordCrypted
        {
            get => this._ConfirmPasswordCrypted;
            set
            {
                this._ConfirmPasswordCrypted = value;
                OnPropertyChanged(nameof(ConfirmPasswordCrypted));
            }
        }

        /// <summary>
        /// Stored administration password, fetched from licence persistence on the first check and
        /// reused on later OK clicks.
        /// </summary>
        private string? _OldPasswordCryptedDB;

        private bool _IsErreur;
        public bool IsErreur
        {
            get => this._IsErreur;
            private set { this._IsErreur = value; OnPropertyChanged(nameof(IsErreur)); }
        }

        private string? _TexteErreur;
        public string? TexteErreur
        {
            get => this._TexteErreur;
            private set { this._TexteErreur = value; OnPropertyChanged(nameof(TexteErreur)); }
        }

        #endregion Propriétés

        #region Methodes private

        private void VerifierPasswordAsync()
        {
            try
            {
                WindowHelper.SetCursorWait();
                if (this.IsGereAncienPassword)
                {
                    if (string.IsNullOrEmpty(this._OldPasswordCryptedDB))    //si la valeur n'a pas été mis en cache
                    {
                        using IPersistanceLicenceSimple serviceSimple = FabriquePersistanceLicence.Fabriquer();
                        // The service is disposed when this block ends, because of the using
                        // declaration.
                        RetourAvecErreur<string> retour = serviceSimple.GetPasswordAdministrationServeur();
                        if (!retour.IsOperationReussie)
                        {
                            // A failed fetch is shown and also flagged, so OnClickOk keeps the
                            // window open; nothing is cached, so the next OK retries the fetch.
                            global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                            this.IsErreur = true;
                            this.TexteErreur = retour.MessageErreur;
                            return;
                        }
                        // A null stored value is treated as the encryption of an empty password.
                        this._OldPasswordCryptedDB = retour.Retour ?? MyDES.Crypter(string.Empty);
                    }

                    //On compare le mot de passe Crypter et De-crypter (car ils peuvent être < 64 caractères)
                    if (!string.Equals(this._OldPasswordCryptedDB, this.OldPasswordCrypted, StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(MyDES.DeCrypter(this._OldPasswordCryptedDB), MyDES.DeCrypter(this.OldPasswordCrypted), StringComparison.OrdinalIgnoreCase))
                    {
                        // The encrypted strings and their decrypted forms must both match,
                        // ignoring case, and a difference in either rejects the old password.
                        this.IsErreur = true;
                        this.TexteErreur = Traduction.rs_LAncienMotdePasseIncorrect;
                        return;
                    }
                }

                //On compare le mot de passe Crypter et De-crypter (car ils peuvent être < 64 caractères)
                if (!string.Equals(this.PasswordCrypted, this.ConfirmPasswordCrypted, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(MyDES.DeCrypter(this.PasswordCrypted), MyDES.DeCrypter(this.ConfirmPasswordCrypted), StringComparison.OrdinalIgnoreCase))
                {
                    // The new password and its confirmation go through the same two comparisons.
                    this.IsErreur = true;
                    this.TexteErreur = Traduction.rs_ConfirmationPasswordInvalide;
                    return;
                }
                // Both checks passed, so any message from a previous attempt is cleared.
                this.IsErreur = false;
                this.TexteErreur = null;
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        #endregion Methodes private

        #region Commands

        private ICommand? _OkCommand;
        public ICommand OkCommand => _OkCommand ??= new DelegateCommand(OnClickOk);
        private void OnClickOk()
        {
            this.VerifierPasswordAsync();

            // An error from the check keeps the dialog open, with TexteErreur shown to the user.
            if (this.IsErreur)
                return;

            WindowManager.CloseWindow(this, true);
        }

        public ICommand? _AnnulerCommand;
        public ICommand? AnnulerCommand => _AnnulerCommand ??= new DelegateCommand(OnClickAnnuler);
        private void OnClickAnnuler()
        {
            WindowManager.CloseWindow(this, false);
        }

        #endregion Commands
    }
}
