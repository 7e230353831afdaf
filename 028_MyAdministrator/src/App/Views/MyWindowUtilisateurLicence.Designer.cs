namespace App.Views
{
    using MyCore.FW.Helper;
    using IxbeRix.RUI.VueModele.BI;
    using GalroVik.FW.Cryptage;
    using GalroVik.FW.Extension;
    using GalroVik.RUI;
    using GalroVik.RUI.Vue.Fenetres;
    using MyKernel.BI.Authentification;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.BI;
    using MyKernel.RUI.VueModele.Regle;
    using MyTranslation.FW;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Logique d'interaction pour MyWindowUtilisateurLicence.xaml
    /// </summary>
    internal sealed class MyWindowUtilisateurLicence : MyWindow, System.Windows.Markup.IComponentConnector
    {
        internal MyWindowUtilisateurLicence myWindowUtilisateurLicence;
        internal System.Windows.Controls.Primitives.ToggleButton flipViewRecapTabItem;
        internal System.Windows.Controls.Primitives.ToggleButton flipViewAuthenticationTabItem;
        internal System.Windows.Controls.Primitives.ToggleButton flipViewSmtpTabItem;
        internal System.Windows.Controls.StackPanel grdProvider;
        internal System.Windows.Controls.TextBox txtLogin;
        internal System.Windows.Controls.TextBox txtMotDePasse;
        internal System.Windows.Controls.TextBox txtAncienMotDePasse;
        internal System.Windows.Controls.TextBox txtConfirmationMotDePasse;
        internal System.Windows.Controls.PasswordBox txtNouveauMotDePasse;
        internal System.Windows.Controls.PasswordBox txtconfirmerNouveauMotDePasse;
        internal GalroVik.RUI.Composant.AutoCompleteBox autoCompleteBoxTag;
        internal System.Windows.Controls.ListBox lstTag;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="MyWindowUtilisateurLicence"/>.
        /// </summary>
        public MyWindowUtilisateurLicence(UtilisateurEditVM viewModel)
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
        }

        /// <summary>NomUniquePourSizeForm</summary>
        public override string NomUniquePourSizeForm { get { return StringTable.adi(774026341); } }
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
            Uri resourceLocator = new Uri(StringTable.adi(774026308), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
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
                this.myWindowUtilisateurLicence = (MyWindowUtilisateurLicence)target;
                return;
            case 2:
                this.flipViewRecapTabItem = (System.Windows.Controls.Primitives.ToggleButton)target;
                return;
            case 3:
                this.flipViewAuthenticationTabItem = (System.Windows.Controls.Primitives.ToggleButton)target;
                return;
            case 4:
                this.flipViewSmtpTabItem = (System.Windows.Controls.Primitives.ToggleButton)target;
                return;
            case 5:
                this.grdProvider = (System.Windows.Controls.StackPanel)target;
                return;
            case 6:
                this.txtLogin = (System.Windows.Controls.TextBox)target;
                return;
            case 7:
                this.txtMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 8:
                this.txtAncienMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 9:
                this.txtConfirmationMotDePasse = (System.Windows.Controls.TextBox)target;
                return;
            case 10:
                this.txtNouveauMotDePasse = (System.Windows.Controls.PasswordBox)target;
                return;
            case 11:
                this.txtconfirmerNouveauMotDePasse = (System.Windows.Controls.PasswordBox)target;
                return;
            case 12:
                this.autoCompleteBoxTag = (GalroVik.RUI.Composant.AutoCompleteBox)target;
                return;
            case 13:
                this.lstTag = (System.Windows.Controls.ListBox)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
