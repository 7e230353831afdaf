/*
 * Dialog that edits a secondary server's address, port and SSL flag, copied from a
 * ServeurSecondaireVM. It validates the address with a RegleServeurSecondaire built over the list
 * of all servers. Each change to Serveur re-runs that rule and raises IsValid, and OkCommand can
 * only execute while the rule is respected. TesterCommand sends the currently entered values to
 * the console service to try a connection. OK and Cancel close the window with true or false for
 * the caller to read.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyServer.RPC.ServiceConsole;
using MyServer.RUI.VueModele.Regles;
using MyServer.RUI.VueModele;
using MyTranslation.FW;

namespace Dialogs
{
    internal sealed partial class FormServeurSecondaire : global::GalroVik.RUI.Vue.Fenetres.FormVM, IComponentConnector
    {
        /// <summary>
        /// May be null, in which case Tester only shows an information message.
        /// </summary>
        private readonly ServiceConsoleClient service;

        #region Propriétés

        private static readonly string isValidName;

        /// <summary>
        /// Reflects the rule's state as of its last Verifier call, which the Serveur setter
        /// triggers.
        /// </summary>
        public bool IsValid => this.RegleServeurCorrect.IsRespected;

        private string? serveur;
        private static readonly string serveurName;

        public string? Serveur
        {
            get => this.serveur;
            set
            {
                serveur = value;
                // The rule is checked before the notifications, so bindings that read IsValid see
                // the new result.
                this.RegleServeurCorrect.Verifier();

                this.OnPropertyChanged(serveurName);
                this.OnPropertyChanged(isValidName);
            }
        }

        private int port;
        private static readonly string portName;

        public int Port
        {
            get => this.port;
            set
            {
                // Unlike Serveur and IsSSL, no IsValid notification is raised here.
                port = value; OnPropertyChanged(portName);
            }
        }

        private bool isSSL;
        private static readonly string isSSLName;

        public bool IsSSL
        {
            get => this.isSSL;
            set
            {
                isSSL = value; OnPropertyChanged(isSSLName);
                this.OnPropertyChanged(isValidName);
            }
        }

        #endregion Propriétés

        #region IDataErrorInfo

        private RegleServeurSecondaire? regleServeurCorrect;
        private static readonly string regleServeurCorrectName;

        public RegleServeurSecondaire RegleServeurCorrect
        {
            get => this.regleServeurCorrect;
            private set
            {
                regleServeurCorrect = value;
                this.OnPropertyChanged(regleServeurCorrectName);
            }
        }

        #endregion IDataErrorInfo

        #region Commands

        private ICommand? okCommand;

        /// <summary>
        /// CanExecute reads the rule, so the OK button stays disabled while the address fails it.
        /// </summary>
        public ICommand OkCommand => this.okCommand ??= new DelegateCommand(() => global::GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true), () => this.RegleServeurCorrect.IsRespected);

        public override string NomUniquePourSizeForm => "DialogueServeurSecondaire";

        private ICommand? annulerCommand;

        public ICommand? AnnulerCommand => annulerCommand ??= new DelegateCommand(() => global::GalroVik.RUI.Vue.WindowManager.CloseWindow(this, false));

        private ICommand? testerCommand;

        public ICommand? TesterCommand => testerCommand ??= new DelegateCommand(Tester);

        private void Tester()
        {
            // Without a console service the connection cannot be tested, so the user is told and
            // nothing else happens.
            if (this.service is null)
            {
                global::GalroVik.FW.Classe.Prompt.ShowInformation(Traduction.rs_LeServiceLlancerTesterConnexionServeurSecondaire);
                return;
            }

            System.Windows.Input.Mouse.OverrideCursor = Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // The test uses the values currently entered in the dialog, not those of the original
            // view model.
            RetourAvecErreur resultatConnexionServeur = this.service.TesterServeurSecondaire(new ServeurSecondaire { Serveur = Serveur, Port = Port, IsSSL = IsSSL });
            System.Windows.Input.Mouse.OverrideCursor = Mouse.OverrideCursor = null;

            if (resultatConnexionServeur.IsOperationReussie)
                global::GalroVik.FW.Classe.Prompt.ShowMessage(string.Format(Traduction.rs_ConnexionRealiseeAvecSucces));
            else
                global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(resultatConnexionServeur);
        }

        #endregion Commands

        internal FormServeurSecondaire(ServeurSecondaireVM vm, IReadOnlyList<ServeurSecondaire> listeTousServeur, ServiceConsoleClient service)
        {
            this.service = service;
            InitializeComponent();
            base.DataContext = this; //Pour ne pas avoir le DataContext du formulaire 1 qui pend le dessus. Ne pas supprimer
            // The rule must exist before Serveur is set below, because the Serveur setter calls
            // Verifier on it; it reads Serveur through the lambda, so each check sees the current
            // value.
            this.RegleServeurCorrect = new RegleServeurSecondaire(() => this.Serveur, listeTousServeur);
            this.Serveur = vm.Serveur;
            this.Port = vm.Port;
            this.IsSSL = vm.IsSSL;
        }
        static FormServeurSecondaire()
        {
            // Names are resolved once and reused by every OnPropertyChanged call in the class.
            isValidName = ReflexionHelper<FormServeurSecondaire>.GetNomMembreAvecAjout(x => x.IsValid);
            serveurName = ReflexionHelper<FormServeurSecondaire>.GetNomMembreAvecAjout(x => x.Serveur);
            portName = ReflexionHelper<FormServeurSecondaire>.GetNomMembreAvecAjout(x => x.Port);
            isSSLName = ReflexionHelper<FormServeurSecondaire>.GetNomMembreAvecAjout(x => x.IsSSL);
            regleServeurCorrectName = ReflexionHelper<FormServeurSecondaire>.GetNomMembreAvecAjout(x => x.RegleServeurCorrect);
        }
    }
}
