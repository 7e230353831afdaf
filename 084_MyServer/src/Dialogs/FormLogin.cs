/*
 * Login dialog that collects an account and an encrypted password, checks them, and sets a true
 * DialogResult only when the injected identification callback succeeds. The constructor pre-fills
 * the login from the current Windows user and the service account, and stores an encrypted empty
 * password. When local-system mode is off, OkCommand first splits the login into domain and user.
 * It then checks the password against Windows for an empty or "." domain, or against the identity
 * provider for any other domain, and only then calls the callback. Errors go to TexteErreur, which
 * also drives IsErreurVisible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;

namespace Dialogs
{
    internal sealed partial class FormLogin : global::GalroVik.RUI.Vue.Fenetres.FormVM, IComponentConnector
    {
        /// <summary>
        /// Callback that receives the local-system flag, the login and the encrypted password; its
        /// result decides whether the dialog closes.
        /// </summary>
        private readonly global::System.Func<bool, string?, string?, IRetourAvecErreur> servicePourIdentification;

        #region Propriétés

        private string? login;
        /// <summary>
        /// Property name resolved once in the static constructor and passed to OnPropertyChanged;
        /// the other ...Name fields work the same way.
        /// </summary>
        private static readonly string loginName;

        public string? Login
        {
            get => login;
            set
            {
                login = value;
                this.OnPropertyChanged(loginName);
            }
        }

        private string? passwordCrypted;
        private static readonly string passwordCryptedName;

        public string? PasswordCrypted
        {
            get => this.passwordCrypted;
            set
            {
                passwordCrypted = value;
                OnPropertyChanged(passwordCryptedName);
            }
        }

        private string texteErreur = string.Empty;
        private static readonly string texteErreurName;
        private static readonly string isErreurVisibleName;
        private bool isSystemLocal;
        private static readonly string isSystemLocalName;

        public string TexteErreur
        {
            get => this.texteErreur;
            private set
            {
                texteErreur = value;
                OnPropertyChanged(texteErreurName);
                // IsErreurVisible is derived from texteErreur and has no setter, so its change
                // must be raised here or the error area would not update.
                OnPropertyChanged(isErreurVisibleName);
            }
        }

        public bool IsErreurVisible => !string.IsNullOrEmpty(this.texteErreur);

        public bool IsSystemLocal
        {
            get => this.isSystemLocal;
            set
            {
                isSystemLocal = value;
                // Switching to local-system mode drops any message left by a failed domain check.
                if (value)
                    TexteErreur = string.Empty;
                OnPropertyChanged(isSystemLocalName);
            }
        }

        #endregion Propriétés

        #region Commands

        private ICommand? okCommand;

        public ICommand OkCommand => okCommand ??= new DelegateCommand(() =>
        {
            // The finally block restores the cursor even when a check throws or returns early.
            global::GalroVik.RUI.Helper.WindowHelper.SetCursorWait();

            try
            {
                IRetourAvecErreur retour;
                if (isSystemLocal)
                {
                    // In local-system mode no domain check runs, and the callback alone validates
                    // the credentials.
                    TexteErreur = string.Empty;
                }
                else
                {
                    //On sépare le domain du nom d'utilisateur si le domain est renseigné
                    string[] domainEtLogin;
                    string domain, userName;
                    if (!login!.Contains(@"\", global::System.StringComparison.OrdinalIgnoreCase))
                    {
                        domain = string.Empty;
                        userName = login;
                    }
                    else
                    {
                        domainEtLogin = this.Login.Split('\\');
                        domain = domainEtLogin[0];
                        userName = domainEtLogin[1];
                    }

                    if (domain.IsIn(string.Empty, "."))        //.\Nav1012  ou  Nav1012
                    {
                        RetourAvecErreur retourIsPasswordValide = global::MyServer.Service.Securite.AuthentificationWindows.IsPasswordValide(userName, passwordCrypted, login);
                        if (!retourIsPasswordValide.IsOperationReussie)
                        {
                            TexteErreur = retourIsPasswordValide.MessageErreur;
                            if (!string.IsNullOrWhiteSpace(retourIsPasswordValide.DetailErreur))
                                TexteErreur += global::System.Environment.NewLine + retourIsPasswordValide.DetailErreur;
                            // Clearing the box and returning leaves DialogResult unset, so the
                            // dialog stays open for another try and the callback is not called.
                            passwordBox.Clear();
                            return;
                        }
                    }
                    else
                    {
                        // The Active Directory configuration is built from the domain only, with
                        // empty strings and false for its other arguments.
                        global::MyIdentityProvider.Abstraction.Classe.RetourAvecErreurIdentityProvider<bool> resultatledap = global::MyIdentityProvider.Server.Classe.ControleurIdentityProvider.VerifierMotDePasse(new global::MyIdentityProvider.Abstraction.Classe.ConfigurationIdPActiveDirectory(domain, string.Empty, string.Empty, false), userName, passwordCrypted, login, false);
                        if (!resultatledap.IsOperationReussie)
                        {
                            TexteErreur = resultatledap.MessageErreur;
                            passwordBox.Clear();
                            return;
                        }
                    }
                }

                // Reached in local-system mode or after the domain check succeeds.
                retour = this.servicePourIdentification.Invoke(this.isSystemLocal, this.login!, this.passwordCrypted!);

                // Setting DialogResult to true closes a modally shown dialog; on failure the
                // message and its detail are joined with a line break.
                if (retour.IsOperationReussie)
                    base.DialogResult = true;
                else
                    TexteErreur = retour.MessageErreur + global::System.Environment.NewLine + retour.DetailErreur;
            }
            finally
            {
                global::GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
            }
        });
        #endregion Commands

        internal FormLogin(global::System.Func<bool, string?, string?, IRetourAvecErreur> servicePourIdentification)
        {
            InitializeComponent();
            this.servicePourIdentification = servicePourIdentification;
            this.isSystemLocal = true;
            (bool isGestionIdentiteActive, string? accountUtilisateur) = global::MyServer.RPC.Helper.MyServiceHelper.RecupererCompteBEService();
            // Local-system mode follows the identity-management flag returned together with the
            // service account.
            isSystemLocal = isGestionIdentiteActive;
            bool isLocalSystem = string.Equals(global::System.Net.Dns.GetHostName(), global::System.Environment.UserDomainName, global::System.StringComparison.OrdinalIgnoreCase);
            this.login = isLocalSystem ? @".\" + global::System.Environment.UserName : global::System.Environment.UserDomainName + @"\" + global::System.Environment.UserName;

            // A service account equal to the local form of the current user replaces the login,
            // keeping that account's own spelling.
            if (!string.IsNullOrEmpty(accountUtilisateur) && accountUtilisateur.Equals(@".\" + global::System.Environment.UserName, global::System.StringComparison.OrdinalIgnoreCase))
                this.login = accountUtilisateur;

            // The password starts as the encryption of an empty string, with the login passed as
            // the second argument to Crypter.
            passwordCrypted = MyDES.Crypter(string.Empty, login);
        }

        static FormLogin()
        {
            // Each name comes from a member expression rather than a string literal, so it follows
            // the property it notifies.
            loginName = ReflexionHelper<FormLogin>.GetNomMembreAvecAjout(x => x.Login);
            passwordCryptedName = ReflexionHelper<FormLogin>.GetNomMembreAvecAjout(x => x.PasswordCrypted);
            texteErreurName = ReflexionHelper<FormLogin>.GetNomMembreAvecAjout(x => x.TexteErreur);
            isErreurVisibleName = ReflexionHelper<FormLogin>.GetNomMembreAvecAjout(x => x.IsErreurVisible);
            isSystemLocalName = ReflexionHelper<FormLogin>.GetNomMembreAvecAjout(x => x.IsSystemLocal);
        }

        public override string NomUniquePourSizeForm => "FormLogon";
    }
}
