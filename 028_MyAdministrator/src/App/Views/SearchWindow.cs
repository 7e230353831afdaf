/*
 * Window that loads its XAML and binds it to the given LicenceTraitementVM. It overrides
 * NomUniquePourSizeForm with a fixed string taken from the string table.
 */
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;

namespace App.Views;

/// <summary>
/// Interaction logic for SearchWindow.xaml
/// </summary>
internal sealed partial class SearchWindow : MyWindow
{
    public SearchWindow(LicenceTraitementVM p_vmModele)
    {
        this.InitializeComponent();
        this.DataContext = p_vmModele;
    }

    public override string NomUniquePourSizeForm => StringTable.adi(774026035);
}
