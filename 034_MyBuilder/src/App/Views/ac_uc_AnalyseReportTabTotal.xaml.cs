/*
 * User control hosting a totals list. Each time its data context changes, it sets up dragging of
 * TotalVM items from the list and dropping onto it.
 */
namespace App.Views {

    using MyBuilder.RUI.VueModele;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportTabTotal.xaml
    /// </summary>
    internal sealed partial class TotalListView : UserControl
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public TotalListView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // New drag and drop managers are created on every change; when the context is not a
            // ProprieteSousTotalVM, both receive null as their target.
            _ = FabriqueDragManager.Create<TotalVM>(TotalsList, DataContext as ProprieteSousTotalVM, EnumComposant.TableSousTotal);
            _ = new DropItemsControlManager<ListViewItem>(TotalsList, DataContext as ProprieteSousTotalVM);
        }
    }
}
