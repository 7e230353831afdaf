namespace MyPage.RUI.Vue;

/// <summary>
/// Interaction logic for TendanceKPIUI.xaml.
/// </summary>
public partial class TendanceKPIUI
{
}
