namespace App.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using GalroVik.RUI.Vue.Fenetres;
    
    
    internal sealed class ColumnsGridWindow : global::GalroVik.RUI.Vue.Fenetres.MyWindow, global::System.Windows.Markup.IComponentConnector {
        
        private readonly VisualisationRecordVM viewModel;
        
        internal System.Windows.Controls.TreeView LeftTree;
        
        internal System.Windows.Controls.TreeView RightTree;
        
        internal System.Windows.Controls.TextBox FilterBox;

        internal System.Windows.Controls.Primitives.ToggleButton FilterToggle;
        
        private System.Windows.Controls.DataGrid RecordsGrid;
        
        private bool _contentLoaded;
        
        public ColumnsGridWindow(VisualisationRecordVM viewModel) {
            this.viewModel = viewModel;
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
        }
        public override string NomUniquePourSizeForm {
            get {
                return $"{nameof(ColumnsGridWindow)}_{nameof(MyWindow)}";
             }
        }
        
        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            if ((this.DataContext == null)) {
                this.DataContext = this.viewModel;
            }
        }
        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs args) {
            base.OnClosing(sender, args);
            this.viewModel.FermerConnexion();
            this.DataContextChanged -= OnDataContextChanged;
            this.viewModel.DemandeRafraichissementColonnes -= OnColumnsRefreshRequested;
            this.viewModel.WorkerManager.LancerProcessusFermeture(args, this);
        }
        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs args) {
            this.Close();
        }
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs args) {
            this.viewModel.DemandeRafraichissementColonnes += OnColumnsRefreshRequested;
        }
        
        private void Grid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args) {
            if ((this.RecordsGrid.SelectedItem != null)) {
                this.RecordsGrid.ScrollIntoView(this.RecordsGrid.SelectedItem);
            }
        }

        private void OnColumnsRefreshRequested(object sender, System.EventArgs args) {
            this.RecordsGrid.Columns.Clear();
            this.RecordsGrid.SelectedIndex = -1;
            System.Collections.Generic.List<string> columnNames = this.viewModel.Colonnes;
            System.Collections.Generic.List<MyDatabase.Interface.MetaChamp> fields = this.viewModel.Champs;
            if ((columnNames != null)) {
                this.RecordsGrid.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = MyTranslation.FW.Traduction.rs_Ligne, Binding = new System.Windows.Data.Binding(nameof(MyKernel.RUI.VueModele.EnregistrementVM.NoLigne)) { Mode = System.Windows.Data.BindingMode.OneTime }, CanUserSort = false, Width = System.Windows.Controls.DataGridLength.Auto, IsReadOnly = true });
                for (int index = 0; (index < columnNames.Count); index = (index + 1)) {
                    MyKernel.BI.BI.MyEnum.EnumChamp fieldType = default(MyKernel.BI.BI.MyEnum.EnumChamp);
                    if (((fields != null) 
                                && (index < fields.Count))) {
                        fieldType = MyKernel.BI.BI.Classe.Champ.ConvertToEnumChamp(fields[index].Type);
                    }
                    System.Windows.Controls.DataGridTextColumn column = new System.Windows.Controls.DataGridTextColumn { Header = columnNames[index] };
                    column.Binding = new System.Windows.Data.Binding($"{nameof(MyKernel.RUI.VueModele.EnregistrementVM.Valeurs)}[{index.ToString()}]") {
                            Mode = System.Windows.Data.BindingMode.OneTime, Converter = MyKernel.RUI.Vue.Resources.Converters.ConverterTimeSpanToDateTime, StringFormat = (MyKernel.BI.BI.MyEnum.EnumChampHelper.IsDateOuHeure(fieldType) ? MyKernel.RUI.Helper.MasqueAffichageVMHelper.GetMasqueAffichage(fieldType)
                            : null)
                        };
                    column.Width = System.Windows.Controls.DataGridLength.Auto;
                    column.MinWidth = 150;
                    column.CanUserSort = true;
                    column.SortMemberPath = columnNames[index];
                    column.IsReadOnly = true;
                    System.Windows.Style headerStyle = new System.Windows.Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader)) {
                            BasedOn = (base.FindResource($"{nameof(global::GalroVik.RUI.Consts.ResourceKeys)}.{nameof(global::GalroVik.RUI.Consts.ResourceKeys.DataGridColumnHeaderStyle)}") as System.Windows.Style)
                        };
                    headerStyle.Setters.Add(new System.Windows.Setter(System.Windows.FrameworkElement.ToolTipProperty, MyKernel.BI.BI.MyEnum.EnumChampHelper.GetLibelle(fieldType)));
                    column.HeaderStyle = headerStyle;
                    this.RecordsGrid.Columns.Add(column);
                }
            }
        }
        
        private void Grid_ColumnReordered(object sender, System.Windows.Controls.DataGridColumnEventArgs args) {
            if ((sender is System.Windows.Controls.DataGrid grid)) {
                this.viewModel.OrdreColonnesVisiblesFromGrille = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(grid.Columns, DelegateCache.DisplayIndexSelector ?? (DelegateCache.DisplayIndexSelector = new System.Func<System.Windows.Controls.DataGridColumn, int>(DelegateCache.Instance.GetDisplayIndex))), DelegateCache.HeaderSelector ?? (DelegateCache.HeaderSelector = new System.Func<System.Windows.Controls.DataGridColumn, string>(DelegateCache.Instance.GetHeader))), DelegateCache.NonEmptyFilter ?? (DelegateCache.NonEmptyFilter = new System.Func<string, bool>(DelegateCache.Instance.IsNotEmpty))));
            }
        }
        
        private void Grid_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs args) {
            args.Handled = true;
            this.viewModel.TrierSurColonne(args.Column.SortMemberPath);
        }
        
        private void FilterBox_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs args) {
            if (((bool)(args.NewValue))) {
                GalroVik.RUI.Helper.FocusHelper.MyFocus(((System.Windows.Controls.TextBox)(sender)));
                ((System.Windows.Controls.TextBox)(sender)).CaretIndex = ((System.Windows.Controls.TextBox)(sender)).Text.Length;
            }
        }
            
        private void FilterBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs args) {
            if ((args.Key == System.Windows.Input.Key.Return)) {
                if ((this.FilterBox != null)) {
                    System.Windows.Data.BindingExpression bindingExpression = this.FilterBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    bindingExpression?.UpdateSource();
                }
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/mywindow/windowmetamodeles.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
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
                this.LeftTree = ((System.Windows.Controls.TreeView)(target));
                return;
            case 2:
                this.RightTree = ((System.Windows.Controls.TreeView)(target));
                return;
            case 3:
                this.FilterBox = ((System.Windows.Controls.TextBox)(target));
                
                #line 48 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                ((System.Windows.UIElement)(this.FilterBox)).KeyDown += new System.Windows.Input.KeyEventHandler(this.FilterBox_KeyDown);
                
                #line default
                #line hidden
                return;
            case 4:
                this.FilterToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                return;
            case 5:
                
                #line 57 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                ((System.Windows.UIElement)(target)).IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.FilterBox_IsVisibleChanged);
                
                #line default
                #line hidden
                return;
            case 6:
                this.RecordsGrid = ((System.Windows.Controls.DataGrid)(target));
                
                #line 158 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                ((System.Windows.Controls.Primitives.Selector)(this.RecordsGrid)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.Grid_SelectionChanged);
                
                #line default
                #line hidden
                
                #line 159 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                this.RecordsGrid.ColumnReordered += new System.EventHandler<System.Windows.Controls.DataGridColumnEventArgs>(this.Grid_ColumnReordered);
                
                #line default
                #line hidden
                
                #line 167 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                this.RecordsGrid.Sorting += new System.Windows.Controls.DataGridSortingEventHandler(this.Grid_Sorting);
                
                #line default
                #line hidden
                return;
            case 7:
                
                #line 174 "..\..\..\..\RUI\Vue\MyWindow\WindowMetaModeles.xaml"
                ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseButton_Click);
                
                #line default
                #line hidden
                return;
            }
            this._contentLoaded = true;
        }

        [System.Serializable()]
        private sealed class DelegateCache {
            public static readonly DelegateCache Instance = new DelegateCache();
            public static System.Func<System.Windows.Controls.DataGridColumn, int> DisplayIndexSelector;

            public static System.Func<System.Windows.Controls.DataGridColumn, string> HeaderSelector;

            public static System.Func<string, bool> NonEmptyFilter;

            public int GetDisplayIndex(System.Windows.Controls.DataGridColumn column) {
                return (column.DisplayIndex + 1);
            }

            public string GetHeader(System.Windows.Controls.DataGridColumn column) {
                return ((string)(column.Header));
            }

            public bool IsNotEmpty(string header) {
                return !(string.IsNullOrWhiteSpace(header));
            }
        }
    }
}
