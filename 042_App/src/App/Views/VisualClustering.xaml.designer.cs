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
    
    
    internal sealed class ComboTabWindow : global::GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {
        
        internal ComboTabWindow RootWindow;
        
        internal System.Windows.Controls.TabItem FirstTab;
        
        internal System.Windows.Controls.ComboBox FirstCombo;
        
        internal System.Windows.Controls.TabItem SecondTab;
        
        internal System.Windows.Controls.ComboBox SecondCombo;
        
        internal System.Windows.Controls.TabItem ThirdTab;
        
        internal System.Windows.Controls.ComboBox ThirdCombo;
        
        private bool _contentLoaded;
        
        public ComboTabWindow(ImpactDependanceViewModel viewModel) {
            this.DataContext = viewModel;
            this.InitializeComponent();
        }
        public override string NomUniquePourSizeForm {
            get {
                return $"{nameof(ComboTabWindow)}_{nameof(MyWindow)}";
             }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/mywindow/visualclustering.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\MyWindow\VisualClustering.xaml"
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
                this.RootWindow = ((ComboTabWindow)(target));
                return;
            case 2:
                this.FirstTab = ((System.Windows.Controls.TabItem)(target));
                return;
            case 3:
                this.FirstCombo = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 4:
                this.SecondTab = ((System.Windows.Controls.TabItem)(target));
                return;
            case 5:
                this.SecondCombo = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 6:
                this.ThirdTab = ((System.Windows.Controls.TabItem)(target));
                return;
            case 7:
                this.ThirdCombo = ((System.Windows.Controls.ComboBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
