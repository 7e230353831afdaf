using GalroVik.FW;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Abstraction;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Filtres.Abstraction;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlFiltreValeur.xaml
    /// </summary>
    public sealed partial class UserControlFiltreValeur : UserControl
    {
        public UserControlFiltreValeur()
        {
            InitializeComponent();
            mySearchTextBoxUnOperande.IsVisibleChanged += MySearchTextBox_OnIsVisibleChanged;
            mySearchTextBoxValeur1.IsVisibleChanged += MySearchTextBox_OnIsVisibleChanged;
            mySearchTextBoxValeur2.IsVisibleChanged += MySearchTextBox_OnIsVisibleChanged;
            Loaded += MySearchTextBox_OnIsVisibleChanged;
        }

        /// <summary>
        /// Handles Loaded with a RoutedEventArgs signature; it replays the visibility handler for
        /// each search box already visible, since IsVisibleChanged does not fire for boxes that
        /// start out visible.
        /// </summary>
        private void MySearchTextBox_OnIsVisibleChanged(object sender, RoutedEventArgs e)
        {
            if (mySearchTextBoxUnOperande.IsVisible)
                MySearchTextBox_OnIsVisibleChanged(mySearchTextBoxUnOperande, default(DependencyPropertyChangedEventArgs));
            if (mySearchTextBoxValeur1.IsVisible)
                MySearchTextBox_OnIsVisibleChanged(mySearchTextBoxValeur1, default(DependencyPropertyChangedEventArgs));
            if (mySearchTextBoxValeur2.IsVisible)
                MySearchTextBox_OnIsVisibleChanged(mySearchTextBoxValeur2, default(DependencyPropertyChangedEventArgs));
            // Unsubscribes so the replay happens only on the first load, not on every later reload
            // of the control.
            Loaded -= MySearchTextBox_OnIsVisibleChanged;
        }

        /// <summary>
        /// Shared by the three search boxes; the replay calls it with a default event argument, so
        /// only sender is read here.
        /// </summary>
        private void MySearchTextBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox searchTextBox = sender as AutoCompleteBox;

            if (searchTextBox != null)
            {
                // Capture is queued at Render priority so it happens after the box is laid out and
                // shown, not during the visibility change itself.
                if (searchTextBox.IsVisible)
                    Dispatcher.BeginInvoke(() => Mouse.Capture(searchTextBox, CaptureMode.Element), System.Windows.Threading.DispatcherPriority.Render);

                RechercheValeurVM vm = searchTextBox.DataContext as RechercheValeurVM;

                // The search is started when the box becomes visible and stopped, via false, when
                // it is hidden.
                if (vm != null)
                    vm.LancerRechercheValeur(searchTextBox.IsVisible);
            }
        }

        private void ListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            //Dans le cas d'une liste non IsMultiSelect :
            //la gestion de la selection de l'item ne prend pas en compte le Ctrl
            //on est obligé de le faire nous meme dans ce cas

            ListBox listeControl = sender as ListBox;

            if (listeControl != null)
            {
                // SelectedItems holds only the items the click selected, so each one's IsSelected
                // flag is flipped to give a Ctrl-like toggle.
                foreach (ValeurTexteVM item in listeControl.SelectedItems)
                {
                    if (item != null)
                        item.IsSelected = !item.IsSelected;
                }
            }

            (DataContext as FiltreValeurVM)?.VerifierReglesEtRecalculer();
        }

        //Lorsqu'une liste est rendu non visble, elle ne gère plus les raccourcis clavier,
        //il n'y plus d'items selectionné dans cette liste, où peut etre que l'on ne peut plus les
        //selectionné avec la souris
        private void ListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ListBox)?.UnselectAll();
        }

        /// <summary>
        /// Any mouse press on the block that raises this puts its item into edition; it never sets
        /// IsInEdition back to false.
        /// </summary>
        private void EditableTextBlock_IsEditableChanged(object sender, MouseButtonEventArgs e)
        {
            ValeurTexteModifiableVM vm = (sender as Composants.EditableTextBlock)?.DataContext as ValeurTexteModifiableVM;

            if (vm != null)
                vm.IsInEdition = true;
        }
    }
}
