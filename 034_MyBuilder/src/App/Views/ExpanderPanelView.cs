namespace App.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    
    
    internal sealed class ExpanderPanelView : System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {

        internal global::App.Views.ExpanderPanelView RootView;

        internal System.Windows.Controls.Expander FirstExpander;

        internal System.Windows.Controls.Expander SecondExpander;

        internal System.Windows.Controls.Expander ThirdExpander;

        internal System.Windows.Controls.Expander FourthExpander;

        private bool contentLoaded;

        public ExpanderPanelView() {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/UserControl/SwitchDeploy.xaml";
            System.Uri resourceLocater = new System.Uri(resourceLocator, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this.RootView = ((global::App.Views.ExpanderPanelView)(target));
                return;
            case 2:
                this.FirstExpander = ((System.Windows.Controls.Expander)(target));
                return;
            case 3:
                this.SecondExpander = ((System.Windows.Controls.Expander)(target));
                return;
            case 4:
                this.ThirdExpander = ((System.Windows.Controls.Expander)(target));
                return;
            case 5:
                this.FourthExpander = ((System.Windows.Controls.Expander)(target));
                return;
            }
            this.contentLoaded = true;
        }
    }
}
