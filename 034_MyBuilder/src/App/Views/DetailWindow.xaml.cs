/*
 * Window bound to a ListVM, with an identifier for the base window derived from its type.
 */
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helper;

namespace App.Views;

sealed partial class DetailWindow : MyWindow
{
    internal DetailWindow(ListVM vm)
    {
        InitializeComponent();
        DataContext = vm;
    }

    public override string NomUniquePourSizeForm => INomIdentifiableHelper.DonnerNomIdentifiant(typeof(DetailWindow));
}
