namespace App.Views
{
    using GalroVik.FW.Extension;
    using GalroVik.RUI.Vue.Fenetres;
    using MyKernel.RUI;
    using MyTranslation.FW;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for MyWindowUtilisateurLicenceToggleExtensionLicence.xaml
    /// </summary>
    internal sealed class ResultatDialogueWindow : MyWindow, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.TextBlock textBlockTitleMessage;
        private bool _contentLoaded;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ResultatDialogueWindow"/>.
        /// </summary>
        public ResultatDialogueWindow(bool licenceIsEnable, bool isExtensionLicence)
        {
            this.InitializeComponent();
            if (isExtensionLicence)
            {
                if (licenceIsEnable)
                {
                    this.textBlockTitleMessage.Text = MyTranslation.FW.Traduction.rs_FelicitationsVosExtensionsOntEteActiveesAvecSucces;
                }
                else
                {
                    this.textBlockTitleMessage.Text = MyTranslation.FW.Traduction.rs_FelicitationsVosExtensionsOntEteDesactiveesAvecSucces;
                }
            }
            else if (licenceIsEnable)
            {
                this.textBlockTitleMessage.Text = MyTranslation.FW.Traduction.rs_FelicitationsVosLicencesOntEteActiveesAvecSucces;
            }
            else
            {
                this.textBlockTitleMessage.Text = MyTranslation.FW.Traduction.rs_FelicitationsVosLicencesOntEteDesactiveesAvecSucces;
            }
        }

        /// <summary>NomUniquePourSizeForm</summary>
        public override string NomUniquePourSizeForm { get { return StringTable.adi(774028898); } }

        private void HandleCloseButton(object sender, RoutedEventArgs e)
        {
            this.Close();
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
            Uri resourceLocator = new Uri(StringTable.adi(774028876), UriKind.Relative);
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
                ((System.Windows.Controls.Button)target).Click += this.HandleCloseButton;
                return;
            case 2:
                this.textBlockTitleMessage = (System.Windows.Controls.TextBlock)target;
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }
    }
}
