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
    
    
    internal sealed class ContextWindow : global::GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        public ContextWindow(ItemSharingViewModel viewModel) {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
        public override string NomUniquePourSizeForm {
            get {
                return $"{nameof(ContextWindow)}_{nameof(MyWindow)}";
             }
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/mywindow/bscs.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\MyWindow\Bscs.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        internal System.Delegate CreateHandler(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
