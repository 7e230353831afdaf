namespace App.Views
{
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using GalroVik.FW.Log;
    using MyKernel.BI.Comparaison;
    using MyKernel.BI.Core.Classe;
    using MyKernel.BI.Securite.Classe;
    using MyKernel.RUI.VueModele.Comparaison;
    using MyAdministrator.RUI.VueModele;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Logique d'interaction pour DevExGridBandeAutorisation.xaml
    /// </summary>
    internal sealed class DevExGridBandeAutorisation : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Button gridButtonEditRole;
        internal System.Windows.Controls.Button gridButtonEditUsersLicenceExtension;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DevExGridBandeAutorisation"/>.
        /// </summary>
        public DevExGridBandeAutorisation()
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
            Uri resourceLocator = new Uri(StringTable.adi(774026879), UriKind.Relative);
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
                this.gridButtonEditRole = (System.Windows.Controls.Button)target;
                return;
            case 2:
                this.gridButtonEditUsersLicenceExtension = (System.Windows.Controls.Button)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
