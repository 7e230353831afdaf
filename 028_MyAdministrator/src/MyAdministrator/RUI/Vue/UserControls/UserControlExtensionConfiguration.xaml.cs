/*
 * Code-behind for a XAML-defined user control, which only loads its markup when constructed.
 */
namespace MyAdministrator.RUI.Vue.UserControls;

/// <summary>
/// Interaction logic for UserControlExtensionConfiguration.xaml
/// </summary>
public sealed partial class UserControlExtensionConfiguration
{
    #region Constructeurs

    public UserControlExtensionConfiguration()
    {
        // Builds the elements declared in the XAML; named elements stay null until this runs.
        InitializeComponent();
    }

    #endregion
}
