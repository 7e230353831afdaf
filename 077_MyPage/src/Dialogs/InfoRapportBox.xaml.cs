/*
 * Dialog window that takes a DashboardEditVM when it is constructed and binds it as its data
 * context once it is activated.
 */
using GalroVik.RUI.Vue.Fenetres;

namespace Dialogs;

/// <summary>
/// Logique d'interaction pour InfoRapportBox.xaml
/// </summary>
internal sealed partial class DateRangeWindow
{
    private readonly DashboardEditVM _dashboardEditVM;

    public DateRangeWindow(DashboardEditVM pDashboardEditVM)
    {
        this._dashboardEditVM = pDashboardEditVM;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => "Info_RapportBox";

    protected override void OnActivated(System.EventArgs e)
    {
        base.OnActivated(e);

        // This only fills an empty DataContext, so a context the caller set before activation is
        // kept.
        if (DataContext == null)
            DataContext = this._dashboardEditVM;
    }
}
