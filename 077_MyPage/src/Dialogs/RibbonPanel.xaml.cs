/*
 * Code-behind for a WPF user control whose command handlers report each routed command reaching
 * them as executable.
 */
#nullable disable
using System.Windows.Controls;
using System.Windows.Input;

namespace Dialogs;

/// <summary>
/// Logique d'interaction pour RibbonPanel.xaml
/// </summary>
internal sealed partial class RibbonPanel : UserControl
{
  /// <summary>
  /// Builds the child elements declared in the control's XAML markup.
  /// </summary>
  public RibbonPanel() => InitializeComponent();

  private void OnCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = true;

  private void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
  {
  }
}
