/*
 * Adapts an SMTP login-and-password authentication parameter object for binding. Login and
 * MotDePasseCrypted read and write straight through to the wrapped ObjetBinded, raise change
 * notifications, and then recheck a RegleStringVide rule. The login rule reads the login as
 * stored. The password rule reads the value that MyDES.DeCrypter returns for the stored encrypted
 * password, with the login as its second argument. Both rules are built and added to the inherited
 * Regles collection in the constructor, and the notification names are computed once for the type
 * in the static constructor.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MyCore.FW.Helper;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.BI.Validation;
using GalroVik.FW.Collection;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Extension;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Classe.GestionnaireTraduction;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Segmentation.Parametre;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Interface;
using MyKernel.RUI.VueModele.BI;
using MyKernel.RUI.VueModele.BI.ProjetBI;
using MyKernel.RUI.VueModele.DateUniverselBI;
using MyKernel.RUI.VueModele.Regle;
using f = System.Windows.Window;
using MyKernel.RUI.VueModele.BI.Securite;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Worker;
using MyKernel.RUI.VueModele;
using MyAdministrator.RUI.VueModele;
using MyAdministrator.RUI.VueModele.BI;
using MyTranslation.FW;
using MyCore.FW;
using MyKernel.BI.Serveur;
using GalroVik.FW.Chiffrement;
using MyKernel.BI.Core.Classe;
using GalroVik.RUI.VueModele.BI.DbColumns;
using MyKernel.RUI.VueModele.Comparaison;
using GalroVik.RUI.Composant.ComposantFiltrage;
using MyKernel.RUI.Configuration.Composant.Controle.Securite.Affichage.Projet.Administration;
using MyKernel.BI.Administration.Enumeration;

namespace App.Views
{
    /// <summary>
    /// Classe : paramètres d'authentification SMTP par login et mot de passe
    /// </summary>
    internal sealed partial class LoginPasswordAdapter : AuthentificationParametresBaseVM<AuthentificationLoginMotDePasseParametresSMTP>
    {
        /// <summary>RegleLoginVM</summary>
        private readonly RegleStringVide RegleLoginVM;
        /// <summary>ReglePasswordCryptedVM</summary>
        private readonly RegleStringVide ReglePasswordCryptedVM;

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="parametres"></param>
        public LoginPasswordAdapter(AuthentificationLoginMotDePasseParametresSMTP parametres) : base(parametres)
        {
            // The rule reads its value through LireLogin each time it is checked, so it sees the
            // current ObjetBinded login rather than a copy taken here.
            this.RegleLoginVM = new RegleStringVide(this.LireLogin, ConditionRegleLogin, MyTranslation.FW.Traduction.rs_VeuillezRenseignerLogin);
            // This rule judges the output of LireMotDePasseDecrypte, not the stored encrypted
            // text, so its outcome depends on both MotDePasseCrypted and Login.
            this.ReglePasswordCryptedVM = new RegleStringVide(this.LireMotDePasseDecrypte, ConditionReglePasswordCrypted, MyTranslation.FW.Traduction.rs_VeuillezRenseignerMdp);
            this.Regles.Add(this.RegleLoginVM);
            this.Regles.Add(this.ReglePasswordCryptedVM);
            // Only the login rule is checked here; within this class the password rule is next
            // checked when MotDePasseCrypted is assigned.
            this.RegleLoginVM.Verifier();
        }

        private static readonly string NomProprieteLogin;

        private static readonly string NomProprieteMotDePasseCrypted;

        /// <summary>
        /// Computes the two notification names once per type from the property expressions, so the
        /// setters do not call ReflexionHelper on each write.
        /// </summary>
        static LoginPasswordAdapter()
        {
            NomProprieteLogin = MyCore.FW.Helper.ReflexionHelper<LoginPasswordAdapter>.GetNomMembreAvecAjout<string>(adapter => adapter.Login);
            NomProprieteMotDePasseCrypted = MyCore.FW.Helper.ReflexionHelper<LoginPasswordAdapter>.GetNomMembreAvecAjout<string>(adapter => adapter.MotDePasseCrypted);
        }

        /// <summary>
        /// Donne la règle du login
        /// </summary>
        public RegleStringVide RegleLogin { get { return this.RegleLoginVM; } }
        /// <summary>
        /// Donne la règle du mot de passe
        /// </summary>
        public RegleStringVide ReglePasswordCrypted { get { return this.ReglePasswordCryptedVM; } }

        /// <summary>
        /// Donne l'identifiant
        /// </summary>
        public string Login
        {
            get { return this.ObjetBinded.Login; }
            set
            {
                // Writes into the wrapped parameter object; this adapter keeps no copy of the
                // login.
                this.ObjetBinded.Login = value;
                // Raises an extra notification whose name comes from the string table, before the
                // notification for Login itself.
                this.OnPropertyChanged(StringTable.adi(774024836));
                this.OnPropertyChanged(NomProprieteLogin);

                //Vérification de la règle du login
                this.RegleLoginVM.Verifier();
            }
        }

        /// <summary>
        /// Donne le mot de passe crypté
        /// </summary>
        public string MotDePasseCrypted
        {
            get { return this.ObjetBinded.MotDePasseCrypted; }
            set
            {
                // The value is stored as given, with no transformation here, and the password rule
                // then reads it back through LireMotDePasseDecrypte.
                this.ObjetBinded.MotDePasseCrypted = value;
                this.OnPropertyChanged(NomProprieteMotDePasseCrypted);

                //Vérification de la règle du mot de passe
                this.ReglePasswordCrypted.Verifier();
            }
        }

        /// <summary>
        /// Récupère le login
        /// </summary>
        /// <returns></returns>
        private string LireLogin()
        {
            return Login;
        }

        /// <summary>
        /// Récupère le mot de passe décrypté
        /// </summary>
        /// <returns></returns>
        private string LireMotDePasseDecrypte()
        {
            // Passes the stored encrypted value and the current login to MyDES.DeCrypter, so the
            // result depends on Login as well as on MotDePasseCrypted.
            return GalroVik.FW.Cryptage.MyDES.DeCrypter(MotDePasseCrypted, Login);
        }
    }
}
