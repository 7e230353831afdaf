/*
 * Window for editing a field mask, bound to a ChampMaskEditorVM. Once the content is first
 * rendered, it shows a loading indicator while an Excel configuration reads its zone.
 */
using System;
using System.Windows;

using MyKernel.RUI.VueModele;

using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helper;

using MyTranslation.FW;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour ConfigExcelWindow.xaml
/// </summary>
sealed partial class ConfigExcelWindow : MyWindow
{
    internal ConfigExcelWindow(ChampMaskEditorVM vm)
    {
        // The data context is set before the markup loads, so bindings resolve against the view
        // model at once.
        DataContext = vm;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => INomIdentifiableHelper.DonnerNomIdentifiant(typeof(ConfigExcelWindow));

    private ChampMaskEditorVM GetVueModele() => (ChampMaskEditorVM)DataContext;

    protected override async void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        IsChargementEnCours = true;
        LibelleChargementEnCours = Traduction.rs_ChargementClasseurEnCours;

        // For any other configuration type the loading indicator is set and cleared with no work
        // in between.
        if (GetVueModele().ConfigurationVM is ConfigurationExcelVM vm)
        {
            await vm.RecupererZoneAsync(false);
        }

        IsChargementEnCours = false;
    }
}
