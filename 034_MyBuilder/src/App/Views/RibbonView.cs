namespace App.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Windows.Input;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    
    
    internal sealed class RibbonView : System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {

        internal System.Windows.Controls.Ribbon.Ribbon MainRibbon;

        internal MyKernel.RUI.Vue.Composants.RibbonUtilisateurConnected UserRibbon;

        internal System.Windows.Controls.Ribbon.RibbonQuickAccessToolBar QuickAccessToolBar;

        internal System.Windows.Controls.Ribbon.RibbonSplitButton SplitButton;

        private bool contentLoaded;

        public RibbonView() {
            this.InitializeComponent();
        }
        
        private void OnCacherFenetreCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
        
        private void OnCacherFenetreExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            MyBuilder.RUI.AppHelper.CacherFenetrePrincipale();
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/Ribbon/RibbonFenetreView.xaml";
            System.Uri resourceLocater = new System.Uri(resourceLocator, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.OnCacherFenetreCanExecute);
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OnCacherFenetreExecuted);
            return;
            case 2:
            this.MainRibbon = ((System.Windows.Controls.Ribbon.Ribbon)(target));
            return;
            case 3:
            this.UserRibbon = ((MyKernel.RUI.Vue.Composants.RibbonUtilisateurConnected)(target));
            return;
            case 4:
            this.QuickAccessToolBar = ((System.Windows.Controls.Ribbon.RibbonQuickAccessToolBar)(target));
            return;
            case 5:
            this.SplitButton = ((System.Windows.Controls.Ribbon.RibbonSplitButton)(target));
            return;
            }
            this.contentLoaded = true;
        }
    }
}
