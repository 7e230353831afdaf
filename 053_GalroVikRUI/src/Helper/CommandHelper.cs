/*
 * Asks WPF to re-query CanExecute on commands by running the invalidation synchronously on the
 * application dispatcher. It does nothing when there is no current Application.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace GalroVik.RUI.Helper
{
  public static class CommandHelper
  {
    public static void MettreAJourCanExecute()
    {
      if (Application.Current == null)
        return;
      Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, (DispatcherOperationCallback) (arg =>
      {
        CommandManager.InvalidateRequerySuggested();
        return (object) null;
      }), (object) null);
    }
  }
}
