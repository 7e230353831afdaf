namespace App.Views
{
    using DevExpress.Xpf.Core;
    using GalroVik.RUI.Composant;
    using GalroVik.RUI.Vue.UserControls;
    using GalroVik.RUI.VueModele;
    using MyKernel.RUI.Configuration.Composant.Grille;
    using MyKernel.RUI.VueModele.BI;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using MyAdministrator.RUI.VueModele;

    /// <summary>
    /// Logique d'interaction pour UserControlUtilisateurDevex.xaml
    /// </summary>
    internal sealed class UserControlUtilisateurDevex : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal UserControlUtilisateurDevex userControlUtilisateurDevex;
        internal GalroVik.RUI.Composant.DropdownButton dropDownButtonActions;
        internal System.Windows.Controls.Button btnAjouterUtilisateur;
        internal System.Windows.Controls.Button btnRecalculerProprietesClients;
        internal GalroVik.RUI.Composant.TextBoxFiligrane autoCompleteBoxUtilisateurOthers;
        internal System.Windows.Controls.Button btnValider;
        internal System.Windows.Controls.CheckBox checkBoxCheked;
        internal System.Windows.Controls.TabItem tabItemClient;
        internal System.Windows.Controls.TabItem tabItemClientsCalcules;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="UserControlUtilisateurDevex"/>.
        /// </summary>
        public UserControlUtilisateurDevex()
        {
            this.InitializeComponent();
        }

        /// <summary>InitializeComponent</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(StringTable.adi(774024618), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>Connect</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.userControlUtilisateurDevex = (UserControlUtilisateurDevex)target;
                return;
            case 2:
                this.dropDownButtonActions = (GalroVik.RUI.Composant.DropdownButton)target;
                return;
            case 3:
                this.btnAjouterUtilisateur = (System.Windows.Controls.Button)target;
                return;
            case 4:
                this.btnRecalculerProprietesClients = (System.Windows.Controls.Button)target;
                return;
            case 5:
                this.autoCompleteBoxUtilisateurOthers = (GalroVik.RUI.Composant.TextBoxFiligrane)target;
                return;
            case 6:
                this.btnValider = (System.Windows.Controls.Button)target;
                return;
            case 7:
                this.checkBoxCheked = (System.Windows.Controls.CheckBox)target;
                return;
            case 8:
                this.tabItemClient = (System.Windows.Controls.TabItem)target;
                return;
            case 9:
                this.tabItemClientsCalcules = (System.Windows.Controls.TabItem)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
