/*
 * Window whose data context is the zone properties given to it, assigned on first activation
 * rather than in the constructor.
 */
using System;

using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helper;

namespace App.Views;

sealed partial class ReportWindow : MyWindow
{
    private readonly ValeurZoneProprietes _valeurZone;

    public ReportWindow(ValeurZoneProprietes valeurZone)
    {
        _valeurZone = valeurZone;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => INomIdentifiableHelper.DonnerNomIdentifiant(typeof(ReportWindow));

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // Only an empty data context is filled, so later activations keep whatever context is
        // present.
        if (DataContext == null)
        {
            DataContext = _valeurZone;
        }
    }
}
