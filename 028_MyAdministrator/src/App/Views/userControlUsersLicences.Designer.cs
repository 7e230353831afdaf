namespace App.Views
{
    using MyTranslation.FW;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for userControlUsersLicences.xaml
    /// </summary>
    internal sealed class UserControlUsersLicences : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal UserControlUsersLicences userControlUsersLicences;
        internal System.Windows.Controls.TextBlock nbUserCalculatedUsersActive;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="UserControlUsersLicences"/>.
        /// </summary>
        public UserControlUsersLicences()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(StringTable.adi(774023241), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.userControlUsersLicences = (UserControlUsersLicences)target;
                return;
            case 2:
                this.nbUserCalculatedUsersActive = (System.Windows.Controls.TextBlock)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
