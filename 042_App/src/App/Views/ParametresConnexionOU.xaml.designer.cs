namespace App.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using GalroVik.RUI.Vue.Fenetres;
    
    
    internal sealed class TabbedWindow : global::GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {
        
        private readonly ProjetEditeurVM viewModel;
        
        internal TabbedWindow RootWindow;
        
        internal System.Windows.Controls.TabControl MainTabs;

        internal System.Windows.Controls.Border HeaderBorder;
        
        internal System.Windows.Controls.Grid ContentGrid;
        
        internal System.Windows.Controls.Button SaveButton;

        internal System.Windows.Controls.Border FooterBorder;
        
        internal System.Windows.Controls.StackPanel ButtonPanel;
        
        internal System.Windows.Controls.Button CancelButton;
        
        private bool _contentLoaded;
        
        public TabbedWindow(ProjetEditeurVM viewModel) {
            this.viewModel = viewModel;
            this.InitializeComponent();
        }
        public override string NomUniquePourSizeForm {
            get {
                return $"{nameof(TabbedWindow)}_{nameof(MyWindow)}";
             }
        }
        
        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            if ((this.DataContext == null)) {
                this.DataContext = this.viewModel;
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/mywindow/parametresconnexionou.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\MyWindow\ParametresConnexionOU.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this.RootWindow = ((TabbedWindow)(target));
                return;
            case 2:
                this.MainTabs = ((System.Windows.Controls.TabControl)(target));
                return;
            case 3:
                this.HeaderBorder = ((System.Windows.Controls.Border)(target));
                return;
            case 4:
                this.ContentGrid = ((System.Windows.Controls.Grid)(target));
                return;
            case 5:
                this.SaveButton = ((System.Windows.Controls.Button)(target));
                return;
            case 6:
                this.FooterBorder = ((System.Windows.Controls.Border)(target));
                return;
            case 7:
                this.ButtonPanel = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 8:
                this.CancelButton = ((System.Windows.Controls.Button)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
