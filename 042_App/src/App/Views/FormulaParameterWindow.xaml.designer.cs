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
    
    
    internal sealed class FormulaParameterWindow : global::GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
        
        private readonly ModeleEtlEditVM viewModel;
        
        internal FormulaParameterWindow RootWindow;
        
        internal System.Windows.Controls.TextBox SearchBox;
        
        internal System.Windows.Controls.StackPanel FilterPanel;
        
        internal System.Windows.Controls.CheckBox ShowAllCheckBox;
        
        internal GalroVik.RUI.Composant.TextBoxExplorateur PathBox;
        
        internal System.Windows.Controls.Button BrowseButton;
        
        internal System.Windows.Controls.Button ClearButton;
        
        internal GalroVik.RUI.Composant.TextBoxExplorateur FolderPathBox;
        
        internal System.Windows.Controls.ComboBox TypeCombo;

        internal System.Windows.Controls.ComboBox UnitCombo;
        
        internal System.Windows.Controls.TextBox NameBox;
        
        internal System.Windows.Controls.TextBox FormulaBox;
        
        internal System.Windows.Controls.TextBox DescriptionBox;
        
        internal GalroVik.RUI.Composant.NumericUpDown DecimalsUpDown;
        
        private bool _contentLoaded;
        
        internal FormulaParameterWindow(ModeleEtlEditVM viewModel) {
            this.viewModel = viewModel;
            this.InitializeComponent();
        }
        public override string NomUniquePourSizeForm {
            get {
                return $"{nameof(FormulaParameterWindow)}_{nameof(MyWindow)}";
             }
        }
        
        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            if ((this.DataContext == null)) {
                this.DataContext = this.viewModel;
            }
        }
        
        private void FormulaEditor_LostFocus(object sender, System.Windows.RoutedEventArgs args) {
            FormulaParameterWindow.FormulaContext context = new FormulaParameterWindow.FormulaContext();
            MyKernel.RUI.Vue.Composants.ControlEditColorationSyntaxique editor = ((MyKernel.RUI.Vue.Composants.ControlEditColorationSyntaxique)(sender));
            context.Formula = ((MyKernel.RUI.VueModele.FormuleLightDC)(editor.DataContext));
            MyKernel.RUI.VueModele.ParametreSupplementaireCDataVM existeParametre = System.Linq.Enumerable.FirstOrDefault<MyKernel.RUI.VueModele.ParametreSupplementaireCDataVM>(((ModeleEtlEditVM)(this.DataContext)).ParametreSupplementaire, new System.Func<MyKernel.RUI.VueModele.ParametreSupplementaireCDataVM, bool>(context.Matches));
            if ((existeParametre != null)) {
                existeParametre.ObjetBinded.Valeur.SetTexteOrigine(existeParametre.ValeurDC.Formule, existeParametre.ObjetBinded.Valeur.Langue);
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/mywindow/bscdv3.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\MyWindow\BscdV3.xaml"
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
                this.RootWindow = ((FormulaParameterWindow)(target));
                return;
            case 4:
                this.SearchBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 5:
                this.FilterPanel = ((System.Windows.Controls.StackPanel)(target));
                return;
            case 6:
                this.ShowAllCheckBox = ((System.Windows.Controls.CheckBox)(target));
                return;
            case 7:
                this.PathBox = ((GalroVik.RUI.Composant.TextBoxExplorateur)(target));
                return;
            case 8:
                this.BrowseButton = ((System.Windows.Controls.Button)(target));
                return;
            case 9:
                this.ClearButton = ((System.Windows.Controls.Button)(target));
                return;
            case 10:
                this.FolderPathBox = ((GalroVik.RUI.Composant.TextBoxExplorateur)(target));
                return;
            case 11:
                this.TypeCombo = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 12:
                this.UnitCombo = ((System.Windows.Controls.ComboBox)(target));
                return;
            case 13:
                this.NameBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 14:
                this.FormulaBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 15:
                this.DescriptionBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 16:
                this.DecimalsUpDown = ((GalroVik.RUI.Composant.NumericUpDown)(target));
                return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 2:
                ((System.Windows.UIElement)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.FormulaEditor_LostFocus);
                break;
            case 3:
                ((System.Windows.UIElement)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.FormulaEditor_LostFocus);
                break;
            }
        }
        
        private sealed class FormulaContext {
            public MyKernel.RUI.VueModele.FormuleLightDC Formula;
            public FormulaContext() {
            }
            public bool Matches(MyKernel.RUI.VueModele.ParametreSupplementaireCDataVM parametre) {
                return parametre.ValeurDC == Formula;
            }
        }
    }
}
