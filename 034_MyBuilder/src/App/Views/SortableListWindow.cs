#pragma warning disable 1591

namespace App.Views {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    
    
    internal sealed class SortableListWindow : GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {

        private readonly ChampReportTriVM vueModele;

        internal global::App.Views.SortableListWindow Root;

        internal System.Windows.Controls.ListBox CustomSortList;

        internal System.Windows.Controls.DockPanel ListDockPanel;

        internal MyKernel.RUI.Vue.Composants.MrListView MainListView;

        internal System.Windows.Controls.GridView ColumnsGridView;

        internal MyKernel.RUI.Vue.Composants.MrGridViewColumn RemovableColumn;

        private bool contentLoaded;

        public SortableListWindow(ChampReportTriVM aVariabilisee) {
            this.vueModele = aVariabilisee;
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public override string NomUniquePourSizeForm {
            get {
                return "FormulaireTableauBordView";
            }
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if (this.vueModele.IsTriSurChamp()) {
                _ = this.ColumnsGridView.Columns.Remove(this.RemovableColumn);
            }
        }

        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            this.DataContext = this.vueModele;
        }

        private void OnTriSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (this.vueModele.IsTriIndicateur) {
                _ = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create(this.MainListView, this.vueModele.TriDC as IndicatorSortViewModel, MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.ListView);
                _ = new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<System.Windows.Controls.ListViewItem>(this.MainListView, this.vueModele.TriDC as IndicatorSortViewModel);
            }
            else if (this.vueModele.IsTriPersonnalised) {
                _ = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create(this.CustomSortList, this.vueModele.TriDC as MyKernel.RUI.VueModele.TriPersonnaliseDC, MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.ListBox);
                _ = new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<System.Windows.Controls.ListBoxItem>(this.CustomSortList, this.vueModele.TriDC as MyKernel.RUI.VueModele.TriPersonnaliseDC);
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/Fenetre/TableauBord/FormulaireTableauBordView.xaml";
            System.Uri resourceLocater = new System.Uri(resourceLocator, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this.Root = ((global::App.Views.SortableListWindow)(target));
                return;
            case 2:
                ((System.Windows.Controls.Primitives.Selector)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnTriSelectionChanged);
                return;
            case 3:
                this.CustomSortList = ((System.Windows.Controls.ListBox)(target));
                return;
            case 4:
                this.ListDockPanel = ((System.Windows.Controls.DockPanel)(target));
                return;
            case 5:
                this.MainListView = ((MyKernel.RUI.Vue.Composants.MrListView)(target));
                return;
            case 6:
                this.ColumnsGridView = ((System.Windows.Controls.GridView)(target));
                return;
            case 7:
                this.RemovableColumn = ((MyKernel.RUI.Vue.Composants.MrGridViewColumn)(target));
                return;
            }
            this.contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
