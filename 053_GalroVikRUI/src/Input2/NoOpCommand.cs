using System;
using System.Windows.Input;

namespace Input2;

///<summary>
/// Commande qui ne peut jamais être exécutée
///</summary>
internal sealed class NoOpCommand : ICommand
{
  public NoOpCommand()
  {
  }

  public event EventHandler CanExecuteChanged;

  /// <summary>
  /// Always false, so bound controls stay disabled; Execute does nothing.
  /// </summary>
  public bool CanExecute(object parameter) => false;

  public void Execute(object parameter)
  {
  }
}
