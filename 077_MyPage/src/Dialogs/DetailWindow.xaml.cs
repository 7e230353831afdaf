/*
 * Window showing a searchable list bound to the given view model; its size key is the class's full
 * name.
 */
using GalroVik.RUI.Vue.Fenetres;

namespace Dialogs
{
    internal sealed partial class DetailWindow : MyWindow
    {
        public DetailWindow(SearchableListViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        public override string NomUniquePourSizeForm => $"{this.GetType().FullName}";
    }
}
