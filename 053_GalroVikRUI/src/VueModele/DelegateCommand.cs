/*
 * Typed ICommand that casts the command parameter to T and passes it to an Action<T> and an
 * optional Func<T, bool>. CanExecuteChanged listeners are kept in a WeakReference list through
 * CommandManagerHelper and, while automatic requery is on, also on
 * CommandManager.RequerySuggested. The IsAutomaticRequeryDisabled setter moves the recorded
 * handlers between those two states. The class is not sealed, so derived commands can call the
 * protected OnCanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace GalroVik.RUI.VueModele
{
  public class DelegateCommand<T> : ICommand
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
    /// Unlike the non-generic command, this constructor lets callers start with automatic requery
    /// already disabled.
    /// </summary>
    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null, bool isAutomaticRequeryDisabled = false) {
      if (executeMethod == null) {
        throw new ArgumentNullException(nameof(executeMethod));
      }

      _executeMethod = executeMethod;
      _canExecuteMethod = canExecuteMethod;
      m_IsAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
    }
    #endregion Constructors

    #region Public Methods
    public bool CanExecute(T parameter) {
      // With no predicate, every parameter is accepted.
      return _canExecuteMethod == null || _canExecuteMethod(parameter);
    }

    public void Execute(T parameter) {
      _executeMethod?.Invoke(parameter);
    }
    public void RaiseCanExecuteChanged() {
      OnCanExecuteChanged();
    }
    #endregion Public Methods
    #region Protected Methods

    protected void OnCanExecuteChanged() {
      CommandManagerHelper.CallWeakReferenceHandlers(_canExecuteChangedHandlers);
    }
    #endregion Protected Methods

    public event EventHandler CanExecuteChanged {
      add {
        // A handler added while requery is disabled goes only into the weak list.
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

    bool ICommand.CanExecute(object parameter) {
      // if T is of value type and the parameter is not
      // set yet, then return true
      if (parameter == null && typeof(T).IsValueType) {
        return true;
      }
      // For a reference type T, a null parameter is passed on as null, and a parameter of another
      // type throws InvalidCastException; with T = int, a boxed 5 reaches CanExecute(5).
      return CanExecute((T)parameter);
    }

    void ICommand.Execute(object parameter) {
      // A null parameter maps to default(T), so a value-type T does not throw on the cast.
      Execute(parameter == null ? default(T) : (T)parameter);
    }

    private readonly Action<T> _executeMethod = null;
    private readonly Func<T, bool> _canExecuteMethod = null;
    private List<WeakReference> _canExecuteChangedHandlers = null;
    private bool m_IsAutomaticRequeryDisabled = false;
  }
}
