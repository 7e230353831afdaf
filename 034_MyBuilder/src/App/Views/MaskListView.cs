namespace App.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    
    
    internal sealed class MaskListView : System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {

        private MyKernel.RUI.Vue.DragAndDropManager.DropManager dropManager;

        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyKernel.RUI.VueModele.MasqueAffichageVM> dragManager;

        internal global::App.Views.MaskListView Root;

        internal MyKernel.RUI.Vue.Composants.MrListView MaskList;

        private bool contentLoaded;

        public MaskListView() {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private ReportPreferencesVM GetVueModele() {
            return (this.DataContext as ReportPreferencesVM);
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if ((this.dragManager == null)) {
                this.dragManager = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create<MyKernel.RUI.VueModele.MasqueAffichageVM>(this.MaskList, this.GetVueModele(), MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.ListView);
                this.dropManager = new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<System.Windows.Controls.ListViewItem>(this.MaskList, this.GetVueModele());
            }
            else {
                this.dragManager.Draggable = this.GetVueModele();
                this.dropManager.SetDroppable(this.GetVueModele());
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/UserControl/corpsOngletView.xaml";
            System.Uri resourceLocater = new System.Uri(resourceLocator, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this.Root = ((global::App.Views.MaskListView)(target));
                return;
            case 2:
                this.MaskList = ((MyKernel.RUI.Vue.Composants.MrListView)(target));
                return;
            }
            this.contentLoaded = true;
        }
    }
}
