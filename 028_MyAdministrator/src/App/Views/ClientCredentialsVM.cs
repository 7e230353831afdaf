/*
 * Presents an SMTP client-credential authentication object for editing, with client id, secret,
 * authority URI and scope read from and written straight to the wrapped object. The constructor
 * builds three validation rules, can fill an empty authority and scope with defaults, registers
 * the rules and checks them once. Each setter except Scope writes the value, raises its change
 * notification, then re-checks only its own rule. Scope is converted to and from a single string
 * by the wrapped object and has no rule.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI.Authentification;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using System;
using System.Linq.Expressions;

namespace App.Views
{
    internal sealed class ClientCredentialsVM : MyAdministrator.RUI.VueModele.AuthentificationParametresBaseVM<AuthentificationClientCredentialParametresSMTP>
    {
        public ClientCredentialsVM(AuthentificationClientCredentialParametresSMTP objet, bool initialiserParDefautSiVide) : base(objet)
        {
            _regleClientId = new RegleStringVide(() => ClientId, () => true, MyTranslation.FW.Traduction.rs_VeuillezRenseignerIdClient);
            // The secret rule tests the decrypted value, using ClientId as the key, so emptiness
            // is judged after decryption; a later ClientId change re-checks only the client id
            // rule.
            _regleClientSecret = new RegleStringVide(() => MyDES.DeCrypter(ClientSecret, ClientId), () => true, MyTranslation.FW.Traduction.rs_VeuillezRenseignerClientSecret);
            // Must exist before ApplyDefaults runs, because the UriAutorite setter calls Verifier
            // on this rule.
            _regleUriAutorite = new RegleLambda(Valider, MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone.Aucun);

            if (initialiserParDefautSiVide)
            {
                // Runs before the first check, so the rules see the defaulted values.
                ApplyDefaults();
            }

            Regles.Add(RegleCliendId);
            Regles.Add(RegleClientSecret);
            Regles.Add(RegleUriAutorite);

            // Checks all three rules once, so errors appear as soon as the view opens.
            RegleHelper.Verifier(Regles);
        }

        public void ApplyDefaults()
        {
            // Fills only blank values; an authority or scope already present is kept.
            if (StringHelper.IsStringNullOrEmpty(UriAutorite))
            {
                // The default authority embeds the tenant placeholder text, so Valider keeps
                // reporting it until the user replaces that part.
                UriAutorite = SmtpHelper.GetExchangeAuthority(MyTranslation.FW.Traduction.rs_VotreTenantID);
            }

            if (StringHelper.IsStringNullOrEmpty(Scope))
            {
                Scope = @"https://outlook.office365.com/.default";
            }
        }

        public MyKernel.RUI.VueModele.Regle.RegleStringVide RegleCliendId => _regleClientId;

        public MyKernel.RUI.VueModele.Regle.RegleStringVide RegleClientSecret => _regleClientSecret;

        public RegleBase RegleUriAutorite => _regleUriAutorite;

        public string ClientId
        {
            get => ObjetBinded.ClientId;
            set
            {
                ObjetBinded.ClientId = value;
                OnPropertyChanged(MonClientIdPourNotifyChanged);

                RegleCliendId.Verifier();
            }
        }

        public string ClientSecret
        {
            get => ObjetBinded.ClientSecret;
            set
            {
                ObjetBinded.ClientSecret = value;
                OnPropertyChanged(MonClientSecretPourNotifyChanged);

                RegleClientSecret.Verifier();
            }
        }

        public string UriAutorite
        {
            get => ObjetBinded.AutorityUri;
            set
            {
                ObjetBinded.AutorityUri = value;
                OnPropertyChanged(MonUriAutoriteNotifyChanged);

                RegleUriAutorite.Verifier();
            }
        }

        public string Scope
        {
            // Reading gives one string built from the scope list; writing parses the string back
            // into it.
            get => ObjetBinded.GetScopesAsString();
            set
            {
                ObjetBinded.SetScopesFromString(value);
                OnPropertyChanged(ManyNotifyChanged);
            }
        }

        /// <summary>
        /// Property names for change notification are computed once from expressions, so renaming a
        /// property keeps them in step.
        /// </summary>
        private static readonly string MonClientIdPourNotifyChanged = ReflexionHelper<ClientCredentialsVM>.GetNomMembreAvecAjout(t => t.ClientId);

        private static readonly string MonClientSecretPourNotifyChanged = ReflexionHelper<ClientCredentialsVM>.GetNomMembreAvecAjout(t => t.ClientSecret);

        private static readonly string MonUriAutoriteNotifyChanged = ReflexionHelper<ClientCredentialsVM>.GetNomMembreAvecAjout(t => t.UriAutorite);

        private static readonly string ManyNotifyChanged = ReflexionHelper<ClientCredentialsVM>.GetNomMembreAvecAjout(t => t.Scope);

        private readonly MyKernel.RUI.VueModele.Regle.RegleStringVide _regleClientId;

        private readonly MyKernel.RUI.VueModele.Regle.RegleStringVide _regleClientSecret;

        private readonly RegleBase _regleUriAutorite;

        /// <summary>
        /// The placeholder test comes before the empty test and skips a null UriAutorite, which
        /// the empty test then reports.
        /// </summary>
        private MyException.FW.Interface.IRetourAvecErreur Valider()
        {
            if(UriAutorite != null && UriAutorite.Contains(MyTranslation.FW.Traduction.rs_VotreTenantID))
            {
                return new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_RemplacerVotreTenantID);
            }

            if (string.IsNullOrEmpty(UriAutorite))
            {
                return new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_VeuillezRenseignerUriAutorite);
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
    }
}
