namespace App.Views
{
    using MyAdministrator.RUI.Vue.UserControls;
    using MyCore.FW.Helper;
    using IxbeRix.RUI.VueModele.BI;
    using GalroVik.FW.Cryptage;
    using GalroVik.FW.Extension;
    using GalroVik.RUI;
    using GalroVik.RUI.Vue.Fenetres;
    using MyKernel.BI.Securite.Classe;
    using MyTranslation.FW;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Logique d'interaction pour MyWindowUtilisateurGroupeUtilisateur.xaml
    /// </summary>
    internal sealed class MyWindowUtilisateurGroupeUtilisateur : MyWindow, System.Windows.Markup.IComponentConnector
    {
        private readonly ProjectUsersViewModel viewModel;

        internal MyWindowUtilisateurGroupeUtilisateur myWindowUtilisateurGroupeUtilisateur;
        internal System.Windows.Controls.RadioButton radioButtonPremierChoix;
        internal System.Windows.Controls.RadioButton radioButtonDeuxiemeChoix;
        internal System.Windows.Controls.RadioButton radioButtonTroisiemeChoix;
        internal MyAdministrator.RUI.Vue.UserControls.UserControlSelectionUsersLicence userControlSelectionUsersLicence;
        internal System.Windows.Controls.Grid grdChangementMdpProvider;
        internal System.Windows.Controls.TextBox txtAncienMotDePasse;
        internal System.Windows.Controls.TextBox txtNouveauMotDePasse;
        internal System.Windows.Controls.TextBox txtConfirmerMotDePasse;
        internal GalroVik.RUI.Composant.AutoCompleteBox autoCompleteBoxTag;
        internal System.Windows.Controls.ListBox lstTag;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="MyWindowUtilisateurGroupeUtilisateur"/>.
        /// </summary>
        internal MyWindowUtilisateurGroupeUtilisateur(ProjectUsersViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            this.viewModel = viewModel;
        }

        /// <summary>NomUniquePourSizeForm</summary>
        public override string NomUniquePourSizeForm { get { return StringTable.adi(774026647); } }

        /// <summary>Charge les données du modèle de vue une fois la fenêtre affichée</summary>
        protected override async void OnContentRendered(System.EventArgs e)
        {
            base.OnContentRendered(e);
            await this.viewModel.ayq();
        }

        /// <summary>Initialise la composante</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(StringTable.adi(774026739), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// Crée un délégué du type spécifié à partir de la méthode spécifiée.
        /// </summary>
        /// <param name="delegateType"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        internal Delegate CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>Connecte les évènements</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.myWindowUtilisateurGroupeUtilisateur = (MyWindowUtilisateurGroupeUtilisateur)target;
                return;
            case 2:
                this.radioButtonPremierChoix = (System.Windows.Controls.RadioButton)target;
                return;
            case 3:
                this.radioButtonDeuxiemeChoix = (System.Windows.Controls.RadioButton)target;
                return;
            case 4:
                this.radioButtonTroisiemeChoix = (System.Windows.Controls.RadioButton)target;
                return;
            case 5:
                this.userControlSelectionUsersLicence = (MyAdministrator.RUI.Vue.UserControls.UserControlSelectionUsersLicence)target;
                return;
            case 6:
                this.grdChangementMdpProvider = (System.Windows.Controls.Grid)target;
                return;
            case 7:
                this.txtAncienMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 8:
                this.txtNouveauMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 9:
                this.txtConfirmerMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 10:
                this.autoCompleteBoxTag = (GalroVik.RUI.Composant.AutoCompleteBox)target;
                return;
            case 11:
                this.lstTag = (System.Windows.Controls.ListBox)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
