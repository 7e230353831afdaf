/*
 * Window bound to an AlerteBornesProprieteVM, with an identifier for the base window derived from
 * its type.
 */
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helper;

namespace App.Views;

sealed partial class ContextWindow : MyWindow
{
    internal ContextWindow(AlerteBornesProprieteVM vm)
    {
        InitializeComponent();
        DataContext = vm;
    }

    public override string NomUniquePourSizeForm => INomIdentifiableHelper.DonnerNomIdentifiant(typeof(ContextWindow));
}
