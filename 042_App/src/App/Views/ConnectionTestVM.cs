/*
 * View model for a window that tests a database connection as soon as it is created, using the
 * connection parameters and database given to the constructor. While the asynchronous test runs,
 * IsWorking is set. When it ends, IsOk and, on failure, MessageErreur are set, and each change
 * raises a property notification. The cancel and OK commands both dispose the SQL client and close
 * the window. Cancelling also marks the model as closed, so a test that finishes later leaves its
 * state untouched.
 */
using MyCore.FW.Helper;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace App.Views
{
    #region Programme C#
    /// <summary>
    /// Logique d'interaction pour GlobalWindow.xaml
    /// </summary>
    internal sealed partial class ConnectionTestVM : FormVM
    {
        #region Attributes
        private readonly ParametresConnexion parametresAuMomentDeLouverture;
        private readonly BaseDeDonnee baseDeDonnee;

        private readonly RequeteurClientSQL requeteurCommonSql;
        /// <summary>
        /// Set by Annuler and read after the awaited test, so that a window already closed is not
        /// updated.
        /// </summary>
        private bool m_ferme;
        #endregion

        #region Constructors
        public ConnectionTestVM(ConfigurationServeur configurationServeur, ParametresConnexion parametresConnexion, BaseDeDonnee baseDeDonnee)
        {
            this.parametresAuMomentDeLouverture = parametresConnexion;
            this.baseDeDonnee = baseDeDonnee;

            this.InitializeComponent();
            // The instance serves as its own data context, so bindings in its markup resolve
            // against these properties.
            this.DataContext = this;

            this.requeteurCommonSql = new RequeteurClientSQL(configurationServeur);

            // The client must exist before the test starts. The call returns at its first
            // incomplete await, so construction does not wait for the result.
            this.EssaiConnection();
        }

        #endregion
        #region Member

        public override String NomUniquePourSizeForm => "ConnexionDatabaseWindow";

        #endregion Member

        #region Method
        private async void EssaiConnection()
        {
            this.IsWorking = true;

            try
            {
                RetourAvecErreur retour = await this.requeteurCommonSql.TesterConnexion(parametresAuMomentDeLouverture, this.baseDeDonnee);

                // If the user cancelled during the await, the client has already been disposed and
                // the window closed, so the result is ignored.
                if (this.m_ferme)
                    return;

                this.IsOk = retour.IsOperationReussie;
                if (!this.IsOk)
                {
                    this.MessageErreur = retour.MessageErreur;
                    if (!string.IsNullOrEmpty(retour.DetailErreur))
                    {
                        // The detail, when present, is appended after a blank line: a message "A"
                        // with detail "B" gives A, then two line breaks, then B.
                        this.MessageErreur += Environment.NewLine + Environment.NewLine + retour.DetailErreur;
                    }
                }
            }
            finally
            {
                // Runs even when the test throws, so the busy state is cleared either way.
                this.IsWorking = false;
            }
        }

        // Propriete MessageErreur
        #region MessageErreur
        private string messageErreur;
        /// <summary>
        /// Message d'erreur éventuel
        /// </summary>
        public string MessageErreur
        {
            get { return messageErreur; }
            set
            {
                messageErreur = value;
                this.OnPropertyChanged(ReflexionHelper<ConnectionTestVM>.GetNomMembreAvecAjout(x => x.MessageErreur));
            }
        }
        #endregion MessageErreur

        #region IsOk
        private bool isOk;
        /// <summary>
        /// La connexion peut se faire correctement
        /// </summary>
        public bool IsOk
        {
            get { return this.isOk; }
            set
            {
                this.isOk = value;
                this.OnPropertyChanged(ReflexionHelper<ConnectionTestVM>.GetNomMembreAvecAjout(x => x.IsOk));
            }
        }
        #endregion IsOk

        #region IsWorking
        private bool isWorking;
        /// <summary>
        /// On attend une connexion
        /// </summary>
        public bool IsWorking
        {
            get { return this.isWorking; }
            set
            {
                this.isWorking = value;
                this.OnPropertyChanged(ReflexionHelper<ConnectionTestVM>.GetNomMembreAvecAjout(x => x.IsWorking));
            }
        }
        #endregion IsWorking

        #region Commands
        #region AnnulerCommand

        private ICommand annulerCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand AnnulerCommand => this.annulerCommand ?? (this.annulerCommand = new DelegateCommand(this.Annuler));

        private void Annuler()
        {
            this.m_ferme = true;
            this.requeteurCommonSql.Dispose();
            // The second argument is false here and true in Ok; otherwise the closing call is the
            // same.
            WindowManager.CloseWindow(this, false, true);
        }
        #endregion AnnulerCommand

        #region OkCommand

        private ICommand okCommand;
        public ICommand OkCommand => this.okCommand ?? (this.okCommand = new DelegateCommand(this.Ok));

        private void Ok()
        {
            this.requeteurCommonSql.Dispose();
            WindowManager.CloseWindow(this, true, true);
        }
        #endregion OkCommand
        #endregion Commands
        #endregion Method Override

    }
    #endregion Programme C#
}
