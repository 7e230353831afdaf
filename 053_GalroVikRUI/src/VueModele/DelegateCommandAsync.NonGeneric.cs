/*
 * Asynchronous ICommand that awaits a token-taking function and reports itself non-executable
 * while that function runs. ExecuteAsync sets the busy flag, notifies listeners, awaits the work,
 * clears the flag in finally and notifies again. The ICommand entry point creates a fresh
 * CancellationTokenSource on each call and hands the task to SafeFireAndForget with the stored
 * exception callback. Cancel signals only the most recent source created through ICommand.Execute,
 * so callers that pass their own token to ExecuteAsync must cancel it themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.VueModele
{
  public sealed partial class DelegateCommandAsync : IAsyncCommand
  {
    #region Constructors

    public DelegateCommandAsync(Func<CancellationToken, Task> executeMethod, Func<bool> canExecuteMethod = null, Action<Exception> onException = null, bool isAutomaticRequeryDisabled = false, bool continueOnCapturedContext = true) {
      _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
      // A missing predicate becomes an always-true lambda, so CanExecute then depends only on the
      // busy flag.
      _canExecuteMethod = canExecuteMethod ?? (() => true);
      _isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
      _onException = onException;
      _continueOnCapturedContext = continueOnCapturedContext;
    }

    #endregion Constructors

    #region Public Methods

    public bool CanExecute() {
      return !_isExecuting && (_canExecuteMethod?.Invoke() ?? true);
    }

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
        if (!_isAutomaticRequeryDisabled) {
          CommandManager.RequerySuggested += value;
        }

        CommandManagerHelper.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
      }
      remove {
        if (!_isAutomaticRequeryDisabled) {
          CommandManager.RequerySuggested -= value;
        }

        CommandManagerHelper.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
      }
    }

    public async Task ExecuteAsync(CancellationToken token) {
      if (CanExecute()) {
        try {
          _isExecuting = true;
          // Notifying before the await lets bound controls see CanExecute turn false while the
          // work runs.
          RaiseCanExecuteChanged();
          await _executeMethod(token);
        } finally {
          _isExecuting = false;
        }
      }

      // Runs after a normal completion, or when nothing was started; if the awaited work throws,
      // finally clears the flag but the exception skips this notification.
      RaiseCanExecuteChanged();
    }
    bool ICommand.CanExecute(object parameter) {
      return CanExecute();
    }

    void ICommand.Execute(object parameter) {
      if (!CanExecute()) {
        return;
      }
      TokenSource = new CancellationTokenSource();
      // Through ICommand, CanExecute and the busy flag are checked; the task runs
      // fire-and-forget.
      ExecuteAsync(TokenSource.Token).SafeFireAndForget(_continueOnCapturedContext, _onException);
    }

    public void Cancel() {
      if (TokenSource != null && !TokenSource.IsCancellationRequested) {
        TokenSource.Cancel();
      }
    }
    #endregion Private Fields

    private readonly Func<CancellationToken, Task> _executeMethod;
    private readonly Func<bool> _canExecuteMethod;
    private readonly bool _isAutomaticRequeryDisabled;
    private List<WeakReference> _canExecuteChangedHandlers;
    private readonly bool _continueOnCapturedContext;
    private readonly Action<Exception> _onException;
    private bool _isExecuting;
  }
}
