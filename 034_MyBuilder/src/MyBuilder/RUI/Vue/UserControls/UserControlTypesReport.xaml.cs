/*
 * A report-type picker in which each button's context menu gets the button's data context and
 * opens to its right.
 */
namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlTypesReport.xaml
/// </summary>
public sealed partial class UserControlTypesReport : System.Windows.Controls.UserControl
{
    public UserControlTypesReport()
    {
        InitializeComponent();
    }

    private void Button_Initialized(object sender, System.EventArgs e)
    {
        System.Windows.Controls.Button l1 = (System.Windows.Controls.Button)sender;
        if (l1.ContextMenu != null)
        {
            // A ContextMenu does not inherit DataContext from its button, so it is copied here,
            // with the button set as the anchor.
            l1.ContextMenu.DataContext = l1.DataContext;
            l1.ContextMenu.PlacementTarget = l1;
            l1.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }
    }
}
