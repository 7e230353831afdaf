/*
 * Parameterless ICommand that runs a supplied Action and asks an optional Func<bool> whether it
 * may run. Listeners to CanExecuteChanged are recorded in a WeakReference list through
 * CommandManagerHelper and, unless automatic requery is disabled, also hooked to WPF's
 * CommandManager.RequerySuggested. RaiseCanExecuteChanged notifies the recorded list directly. The
 * IsAutomaticRequeryDisabled setter moves the recorded handlers on or off RequerySuggested, so the
 * flag can be changed after handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace GalroVik.RUI.VueModele
{
  public sealed class DelegateCommand : ICommand
  {
    #region Properties
    /// <summary>
    /// Flag to set automatic requery in case e.g. canexecute function
    /// needs reevaluation event depends on some timer or something else.
    /// </summary>
    public bool IsAutomaticRequeryDisabled {
      get {
        return m_IsAutomaticRequeryDisabled;
      }
      // Acts only on a real change, so setting the same value twice does not add or remove the
      // handlers twice.
      set {
        if (m_IsAutomaticRequeryDisabled != value) {
          if (value) {
            CommandManagerHelper.RemoveHandlersFromRequerySuggested(_canExecuteChangedHandlers);
          } else {
            CommandManagerHelper.AddHandlersToRequerySuggested(_canExecuteChangedHandlers);
          }
          m_IsAutomaticRequeryDisabled = value;
        }
      }
    }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Both public constructors leave automatic requery enabled; only the setter can disable it.
    /// </summary>
    public DelegateCommand(Action executeMethod) : this(executeMethod, null, false) {
    }
    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : this(executeMethod, canExecuteMethod, false) {
    }

    private DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, bool isAutomaticRequeryDisabled) {
      // A null action is rejected here, so Execute always has a delegate to call.
      if (executeMethod == null) {
        throw new ArgumentNullException(nameof(executeMethod));
      }

      _executeMethod = executeMethod;
      _canExecuteMethod = canExecuteMethod;
      m_IsAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// With no predicate the command is always executable.
    /// </summary>
    public bool CanExecute() {
      return _canExecuteMethod == null || _canExecuteMethod();
    }
    public void Execute() {
      _executeMethod?.Invoke();
    }
    /// <summary>
    /// Raises <see cref="CanExecuteChanged"/> so every 
    /// command invoker can requery <see cref="CanExecute"/> to check if the
    /// <see cref="DelegateCommand"/> can execute.
    /// </summary>    
    public void RaiseCanExecuteChanged() {
            OnCanExecuteChanged();
    }

    #endregion Public Methods

    #region Private Methods

    private void OnCanExecuteChanged() {
      CommandManagerHelper.CallWeakReferenceHandlers(_canExecuteChangedHandlers);
    }
    #endregion Private Methods





    #region ICommand Members

    public event EventHandler CanExecuteChanged {
      add {
        // The handler joins RequerySuggested only while automatic requery is on, but it is
        // recorded in the weak list either way, so a later flag change can move it.
        if (!m_IsAutomaticRequeryDisabled) {
          CommandManager.RequerySuggested += value;
        }
        CommandManagerHelper.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
      }
      remove {
        if (!m_IsAutomaticRequeryDisabled) {
          CommandManager.RequerySuggested -= value;
        }
        CommandManagerHelper.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
      }
    }

    /// <summary>
    /// Both ICommand members ignore the command parameter.
    /// </summary>
    bool ICommand.CanExecute(object parameter) {
      return CanExecute();
    }

    void ICommand.Execute(object parameter) {
      Execute();
    }
    #endregion Private Fields

    private readonly Action _executeMethod = null;
    private readonly Func<bool> _canExecuteMethod = null;
    private List<WeakReference> _canExecuteChangedHandlers;
    private bool m_IsAutomaticRequeryDisabled = false;
  }
}
