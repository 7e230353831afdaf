/*
 * Product key dialog that collects a key, an extension name and a responsible email. Setting
 * CleProduit starts an asynchronous server check that fills NomExtension and sets IsCleValide. Two
 * rules, one for the email and one for the key, together with a non-blank extension, decide
 * whether OK is enabled. OK and Cancel close the window through WindowManager with true or false.
 */
using System;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Helper;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service;
using MyKernel.RUI.VueModele;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using MyCore.FW.Helper;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ProductKeyWindow.xaml
    /// </summary>
    internal partial class ProductKeyWindow : FormVM
    {
        private readonly ConfigurationServeur _lConfigurationVerification;
        private string _cleProduit;
        private static readonly string NomProprieteCleProduit = ReflexionHelper<ProductKeyWindow>.GetNomMembreAvecAjout(x => x.CleProduit);
        private string _nomExtension;
        private static readonly string NomProprieteNomExtension = ReflexionHelper<ProductKeyWindow>.GetNomMembreAvecAjout(x => x.NomExtension);
        private string _mailResponsable;
        private static readonly string NomProprieteMailResponsable = ReflexionHelper<ProductKeyWindow>.GetNomMembreAvecAjout(x => x.MailResponsable);
        private bool _isCleValide;
        private static readonly string NomProprieteIsCleValide = ReflexionHelper<ProductKeyWindow>.GetNomMembreAvecAjout(x => x.IsCleValide);
        private ICommand mOkCommand;
        private ICommand mAnnulerCommand;

        #region Constructeurs / Chargement

        public ProductKeyWindow(ConfigurationServeur pConfigurationVerification, string pCleProduit, string pNomExtension, string pMailResponsable)
        {
            InitializeComponent();
            // The backing fields are assigned directly, so building the window neither triggers
            // key verification nor raises change notifications.
            _lConfigurationVerification = pConfigurationVerification;
            _cleProduit = pCleProduit;
            _nomExtension = pNomExtension;
            _mailResponsable = pMailResponsable;
            RegleEmailValide = new RegleEmailValide(GetMailResponsableVerif);
            RegleCleValide = new RegleLambda(() =>
            {
                return new RetourAvecErreur(IsCleValide, Traduction.rs_CleProduitDoitEtreRenseignee);
            });
            // _isCleValide starts false, so this first check makes the key rule fail from the
            // start until a key is verified.
            RegleCleValide.Verifier();
        }

        #endregion //Constructeurs / Chargement

        #region Redefinitions

        public override string NomUniquePourSizeForm => "wLicence";

        #endregion //Redefinitions

        #region Propriétés

        public string CleProduit 
        { 
            get 
            { 
                return _cleProduit; 
            }
            set
            {
                // An unchanged value returns early, so re-entering the same key does not query the
                // server again.
                if (value == _cleProduit)
                {
                    return;
                }
                _cleProduit = value;
                // The call is not awaited, so the change notification below fires before the check
                // finishes.
                VerifierCleProduit();
                OnPropertyChanged(NomProprieteCleProduit);
            }
        }

        public string NomExtension
        {
            get
            {
                return _nomExtension;
            }
            set
            {
                _nomExtension = value;
                OnPropertyChanged(NomProprieteNomExtension);
            }
        }

        public string MailResponsable
        {
            get
            {
                return _mailResponsable;
            }
            set
            {
                _mailResponsable = value;
                RegleEmailValide.Verifier();
                OnPropertyChanged(NomProprieteMailResponsable);
            }
        }

        public bool IsCleValide
        {
            get
            {
                return _isCleValide;
            }
            set
            {
                _isCleValide = value;
                // The null-conditional guard covers a set that happens before the constructor has
                // created the rule.
                RegleCleValide?.Verifier();
                OnPropertyChanged(NomProprieteIsCleValide);
            }
        }
        #endregion //Propriétés

        #region Icommand

        public ICommand OkCommand => mOkCommand ?? (mOkCommand = new DelegateCommand(() => Ok(), () => CanOk));

        /// <summary>
        /// OK needs three conditions: the email rule is respected, the key is valid, and the
        /// extension name is not blank.
        /// </summary>
        private bool CanOk => RegleEmailValide.IsRespected && this.IsCleValide && !string.IsNullOrWhiteSpace(_nomExtension);

        private void Ok()
        {
            WindowManager.CloseWindow(this, true);
        }

        public ICommand AnnulerCommand => mAnnulerCommand ?? (mAnnulerCommand = new DelegateCommand(() => Annuler()));

        private void Annuler()
        {
            WindowManager.CloseWindow(this, false);
        }

        #endregion //Icommand

        #region Regles

        public RegleEmailValide RegleEmailValide { get; }

        public RegleLambda RegleCleValide { get; }

        #endregion //Regles

        #region Méthodes

        /// <summary>
        /// Passed to the email rule as a delegate, so every Verifier call reads the current backing
        /// field.
        /// </summary>
        private string GetMailResponsableVerif()
        {
            return _mailResponsable;
        }

        private async void VerifierCleProduit()
        {
            try
            {
                // The client is disposed only after the awaited check returns, because the using
                // block spans the await.
                using (var lClientAuthentification = new ServiceAuthentificationClient(_lConfigurationVerification, MyKernel.RUI.Commun.EditeurRUI.Produit))
                {
                    IsChargementEnCours = true;
                    WindowHelper.SetCursorWait();
                    // The server call runs on a worker thread, and the code after the await
                    // resumes on the UI thread to update bound properties.
                    var lResult = await Task.Run(() => lClientAuthentification.VerifierCleProduit(_cleProduit));
                    // On failure the extension is cleared and the key marked invalid before the
                    // error is shown; the finally block still resets loading and the cursor.
                    if (!lResult.IsOperationReussie)
                    {
                        NomExtension = string.Empty;
                        IsCleValide = false;
                        Prompt.ShowRetourAvecErreur(lResult);
                        return;
                    }
                    NomExtension = lResult.Retour;
                    IsCleValide = true;
                    // The email rule is re-checked after a successful key so its state is current
                    // when OK is evaluated.
                    RegleEmailValide.Verifier();
                    Prompt.ShowInformation(string.Format(Traduction.rs_Extension0Trouved, NomExtension));
                }
            }
            catch (Exception lException)
            {
                Journal.EcrireException(lException);
                Prompt.ShowException(lException);
            }
            finally
            {
                IsChargementEnCours = false;
                WindowHelper.SetCursorNull();
            }
        }

        #endregion //Méthodes

    }
}
