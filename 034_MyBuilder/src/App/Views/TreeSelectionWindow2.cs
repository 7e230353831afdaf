#pragma warning disable 1591

namespace App.Views {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    using MyKernel.RUI.Vue;
    using MyKernel.RUI.VueModele;
    
    
    internal sealed class TreeSelectionWindow2 : GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {

        private readonly ReportUpdateVM vueModele;

        private readonly System.Func<MyException.FW.Classe.RetourAvecErreur<System.Tuple<bool, System.Collections.Generic.List<MyTableur.FW.FW.Interface.IMyRange>>>> fonctionListeOnglets;

        internal GalroVik.RUI.Composant.MultipleSelectionTreeView SelectionTree;

        private bool contentLoaded;

        internal TreeSelectionWindow2(ReportUpdateVM vueModele, System.Func<MyException.FW.Classe.RetourAvecErreur<System.Tuple<bool, System.Collections.Generic.List<MyTableur.FW.FW.Interface.IMyRange>>>> listeOnglet) {
            this.vueModele = vueModele;
            this.fonctionListeOnglets = listeOnglet;
            this.InitializeComponent();
            this.DataContext = this.vueModele;
        }

        public override string NomUniquePourSizeForm {
            get {
                return "FormulaireSelectionOngletView";
            }
        }

        /// <inheritdoc />
        protected override void CloseClick(object sender, System.Windows.RoutedEventArgs e) {
            this.vueModele.AnnulerCommand.Execute(null);
        }

        private async void OnContentRendered(object sender, System.EventArgs e) {
            await this.vueModele.Initialiser(this.fonctionListeOnglets);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/Fenetre/SelectionOngletFormulaire/SelectionOngletFormulaireView.xaml";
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
            ((global::App.Views.TreeSelectionWindow2)(target)).ContentRendered += new System.EventHandler(this.OnContentRendered);
            return;
            case 2:
            this.SelectionTree = ((GalroVik.RUI.Composant.MultipleSelectionTreeView)(target));
            return;
            }
            this.contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
