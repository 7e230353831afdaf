/*
 * Lets a user change the password stored in a ConfigurationServeur. The three password properties
 * hold values encrypted with the owner's salt and are decrypted only to compare them. A non-admin
 * must first enter a current password that decrypts to the same text as the stored one, while an
 * admin skips that check. When the new and confirmation entries decrypt to the same text, the
 * encrypted new value is written into the owner object and the window closes with a true result.
 * Cancelling closes with false and leaves the owner untouched.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Interaction logic for FormChangerMotDePasse.xaml
    /// </summary>
    public sealed partial class FormChangerMotDePasse : FormVM
    {
        #region Membres

        /// <summary>
        /// The object whose PasswordCrypted is replaced in place on validation; nothing is saved
        /// here.
        /// </summary>
        readonly ConfigurationServeur ownerMotDePasse;

        private string motDePasseActuel;
        private static readonly String motDePasseActuelName;

        private string nouveauMotDePasse;
        private static readonly String nouveauMotDePasseName;

        private string confirmerMotDePasse;
        private static readonly String confirmerMotDePasseName;

        private Boolean isUtilisateurAdminLogged;
        private static readonly String isUtilisateurAdminLoggedName;
        #endregion

        #region Properties

        public override String NomUniquePourSizeForm => ExtensionsHelper.AutoToString();

        public String Sel => ownerMotDePasse.Sel;

        public String MotDePasseActuel
        {
            get { return motDePasseActuel; }
            set
            {
                motDePasseActuel = value;

                OnPropertyChanged(motDePasseActuelName);
            }
        }

        public String NouveauMotDePasse
        {
            get { return nouveauMotDePasse; }
            set
            {
                nouveauMotDePasse = value;

                OnPropertyChanged(nouveauMotDePasseName);
            }
        }

        public String ConfirmerMotDePasse
        {
            get { return confirmerMotDePasse; }
            set
            {
                confirmerMotDePasse = value;

                OnPropertyChanged(confirmerMotDePasseName);
            }
        }

        public Boolean IsUtilisateurAdminLogged
        {
            get { return isUtilisateurAdminLogged; }
            set
            {
                isUtilisateurAdminLogged = value;

                OnPropertyChanged(isUtilisateurAdminLoggedName);
            }
        }

        /// <summary>
        /// Each notification name is derived once from an expression over the property getter. If a
        /// getter name no longer matches, GetMethod returns null and Expression.Property throws
        /// during type initialization, rather than the code sending a wrong name later.
        /// </summary>
        static FormChangerMotDePasse()
        {
            var t = Expression.Parameter(typeof(FormChangerMotDePasse), "t");
            motDePasseActuelName = ReflexionHelper<FormChangerMotDePasse>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormChangerMotDePasse, string>>(Expression.Property(t, typeof(FormChangerMotDePasse).GetMethod("get_MotDePasseActuel", new Type[] { })), t));

            nouveauMotDePasseName = ReflexionHelper<FormChangerMotDePasse>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormChangerMotDePasse, string>>(Expression.Property(t, typeof(FormChangerMotDePasse).GetMethod("get_NouveauMotDePasse", new Type[] { })), t));

            confirmerMotDePasseName = ReflexionHelper<FormChangerMotDePasse>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormChangerMotDePasse, string>>(Expression.Property(t, typeof(FormChangerMotDePasse).GetMethod("get_ConfirmerMotDePasse", new Type[] { })), t));

            isUtilisateurAdminLoggedName = ReflexionHelper<FormChangerMotDePasse>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormChangerMotDePasse, Boolean>>(Expression.Property(t, typeof(FormChangerMotDePasse).GetMethod("get_IsUtilisateurAdminLogged", new Type[] { })), t));

        }
        #endregion

        #region Constructeurs

        public FormChangerMotDePasse(Boolean isUtilisateurAdminLogged, ConfigurationServeur ownerMotDePasse)
        {
            this.ownerMotDePasse = ownerMotDePasse;
            // Assigned to the field directly, before InitializeComponent, so no change
            // notification is raised during construction.
            this.isUtilisateurAdminLogged = isUtilisateurAdminLogged;

            InitializeComponent();

            // Each entry starts as the encryption of an empty string with the owner's salt. All
            // three therefore hold values in the same encrypted form that Valider decrypts, even
            // before anything is typed.
            this.motDePasseActuel = MyDES.Crypter(string.Empty, this.ownerMotDePasse.Sel);
            this.nouveauMotDePasse = MyDES.Crypter(string.Empty, this.ownerMotDePasse.Sel);
            this.confirmerMotDePasse = MyDES.Crypter(string.Empty, this.ownerMotDePasse.Sel);
        }
        #endregion

        #region Commandes

        ICommand showValider;
        /// <summary>
        /// The command is created on first read and cached, so every later read returns the same
        /// instance.
        /// </summary>
        public ICommand ValiderCommand { get { return showValider = showValider ?? new DelegateCommand(this.Valider); } }

        private void Valider()
        {
            // IsPasswordValid returns true when the decrypted entry differs from the decrypted
            // stored password, so a true result here is the mismatch case that shows the warning.
            // For example, stored "abc" and entered "abd" stop validation.
            if (!IsUtilisateurAdminLogged)
            {
                if (IsPasswordValid())
                {
                    Prompt.ShowWarning(Traduction.rs_PasswordInvalide);
                    return;
                }
            }

            // The comparison is on decrypted text, not on the encrypted strings, so two
            // encryptions of the same text still count as equal.
            if (MyDES.DeCrypter(NouveauMotDePasse, this.ownerMotDePasse.Sel) == MyDES.DeCrypter(ConfirmerMotDePasse, this.ownerMotDePasse.Sel))
            {
                // The new value is stored still encrypted. The owner object is shared with the
                // caller, which sees the change directly.
                this.ownerMotDePasse.PasswordCrypted = NouveauMotDePasse;

                GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true, true);
            }
            else
                Prompt.ShowWarning(Traduction.rs_LaConfirmationVotreMotDePasseCorrespondPasMotDePasseSaisi);
        }

        private Boolean IsPasswordValid()
        {
            var passwordActualliser = MyDES.DeCrypter(this.ownerMotDePasse.PasswordCrypted, ownerMotDePasse.Sel);
            var passwordActuel = MyDES.DeCrypter(MotDePasseActuel, ownerMotDePasse.Sel);
            return passwordActualliser != passwordActuel;
        }

        ICommand showAnnuler;
        public ICommand AnnulerCommand { get { return showAnnuler = showAnnuler ?? new DelegateCommand(this.Annuler); } }

        private void Annuler()
        {
            GalroVik.RUI.Vue.WindowManager.CloseWindow(this, false, true);
        }
        #endregion
    }
}
