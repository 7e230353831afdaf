namespace App.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    
    
    internal sealed class TabbedSettingsWindow : GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {

        private readonly ReportPreferencesVM vueModele;

        internal global::App.Views.TabbedSettingsWindow Root;

        internal System.Windows.Controls.TabControl MainTabs;

        internal System.Windows.Controls.ComboBoxItem FirstTabItem;

        internal System.Windows.Controls.ComboBoxItem SecondTabItem;

        internal System.Windows.Controls.ComboBoxItem ThirdTabItem;

        private bool contentLoaded;

        public TabbedSettingsWindow(ReportPreferencesVM vueModele) {
            this.vueModele = vueModele;
            this.InitializeComponent();
        }

        public override string NomUniquePourSizeForm {
            get {
                return "FormulaireRO_VSTO";
            }
        }

        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            if ((this.DataContext == null)) {
                this.DataContext = this.vueModele;
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/Fenetre/RegroupementRemoteOperationFormulaire/RegroupementRemoteOperationF" +
                "ormulaireView.xaml";
            System.Uri resourceLocater = new System.Uri(resourceLocator, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this.Root = ((global::App.Views.TabbedSettingsWindow)(target));
                return;
            case 2:
                this.MainTabs = ((System.Windows.Controls.TabControl)(target));
                return;
            case 3:
                this.FirstTabItem = ((System.Windows.Controls.ComboBoxItem)(target));
                return;
            case 4:
                this.SecondTabItem = ((System.Windows.Controls.ComboBoxItem)(target));
                return;
            case 5:
                this.ThirdTabItem = ((System.Windows.Controls.ComboBoxItem)(target));
                return;
            }
            this.contentLoaded = true;
        }
    }
}
