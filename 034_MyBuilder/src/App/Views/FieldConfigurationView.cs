#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 219
#pragma warning disable 1591

namespace App.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Windows.Markup;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using MyKernel.RUI.VueModele;

    /// <summary>
    /// Interaction logic for TransfertFormulaireView.xaml
    /// </summary>
    internal sealed class FieldConfigurationView : System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {

        private DragManager<ChampBaseLocalBaseVM> dragManager;

        private DropManager dropManager;

        private DropItemsControlManager<ListViewItem> itemsDropManager;
        
        internal global::App.Views.FieldConfigurationView Root;
        
        internal System.Windows.Controls.TextBox NameTextBox;
        
        internal System.Windows.Controls.ListBox FieldList;
        
        internal System.Windows.Controls.ComboBox FirstComboBox;
        
        internal System.Windows.Controls.ComboBox SecondComboBox;
        
        internal System.Windows.Controls.ComboBox ThirdComboBox;
        
        internal System.Windows.Controls.ComboBox FourthComboBox;
        
        internal System.Windows.Controls.ComboBox FifthComboBox;
        
        internal System.Windows.Controls.TextBox FirstTextBox;
        
        internal System.Windows.Controls.TextBox SecondTextBox;

        internal GalroVik.RUI.Composant.MultipleSelectionTreeView SelectionTree;
        
        private bool contentLoaded;

        public FieldConfigurationView() {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private ChampMaskEditorVM GetVueModele() {
            return this.DataContext as ChampMaskEditorVM;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (this.GetVueModele()?.ConfigurationVM != null)
            {
                if (this.dragManager == null)
                {
                    this.dropManager = new DropManagerPreview<ListViewItem>(this.SelectionTree, this.GetVueModele().ConfigurationVM);
                    this.itemsDropManager = new DropItemsControlManager<ListViewItem>(this.SelectionTree, this.GetVueModele().ConfigurationVM);
                    this.dragManager = FabriqueDragManager.Create(this.SelectionTree, this.GetVueModele().ConfigurationVM, EnumComposant.TreeView);
                }
                else
                {
                    this.dropManager.SetDroppable(this.GetVueModele().ConfigurationVM);
                    this.itemsDropManager.SetDroppable(this.GetVueModele().ConfigurationVM);
                    this.dragManager.Draggable = this.GetVueModele().ConfigurationVM;
                }
            }
        }


        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            string resourceLocator = "RUI/View/Fenetre/TransfertFormulaire/TransfertFormulaireView.xaml";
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
            this.Root = ((global::App.Views.FieldConfigurationView)(target));
            return;
            case 2:
            this.NameTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 3:
            this.FieldList = ((System.Windows.Controls.ListBox)(target));
            return;
            case 4:
            this.FirstComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 5:
            this.SecondComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 6:
            this.ThirdComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 7:
            this.FourthComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 8:
            this.FifthComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 9:
            this.FirstTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 10:
            this.SecondTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.SelectionTree = ((GalroVik.RUI.Composant.MultipleSelectionTreeView)(target));
            return;
            }
            this.contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
