namespace App.Views
{
    using DevExpress.Xpf.Grid;
    using MyAdministrator.RUI.VueModele;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for UserControlGestionLicences.xaml
    /// </summary>
    internal sealed class UserControlGestionLicences : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal GalroVik.RUI.Composant.ButtonPicto buttonPictoExtensionLicencesAvailable;
        internal GalroVik.RUI.Composant.ButtonPicto buttonPictoExtensionLicencesActive;
        internal System.Windows.Controls.Button button;
        internal System.Windows.Controls.ComboBox comboBoxProvider;
        internal System.Windows.Controls.Button buttonAccederAAdminMyInformer;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="UserControlGestionLicences"/>.
        /// </summary>
        public UserControlGestionLicences()
        {
            this.InitializeComponent();
            this.Loaded += this.LoadedEvent;
        }

        private void LoadedEvent(object sender, RoutedEventArgs e)
        {
            this.buttonPictoExtensionLicencesAvailable.Focusable = false;
            this.buttonPictoExtensionLicencesActive.Focusable = false;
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
            Uri resourceLocator = new Uri(StringTable.adi(774024018), UriKind.Relative);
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
                this.buttonPictoExtensionLicencesAvailable = (GalroVik.RUI.Composant.ButtonPicto)target;
                return;
            case 2:
                this.buttonPictoExtensionLicencesActive = (GalroVik.RUI.Composant.ButtonPicto)target;
                return;
            case 3:
                this.button = (System.Windows.Controls.Button)target;
                return;
            case 4:
                this.comboBoxProvider = (System.Windows.Controls.ComboBox)target;
                return;
            case 5:
                this.buttonAccederAAdminMyInformer = (System.Windows.Controls.Button)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
