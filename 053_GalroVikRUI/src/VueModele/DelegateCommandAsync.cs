/*
 * Async ICommand that refuses to start while a run is in progress, raising CanExecuteChanged as a
 * run starts and again after it so bound controls disable and re-enable. Through ICommand.Execute
 * each run gets a new CancellationTokenSource that Cancel signals, and the task is handed to
 * SafeFireAndForget with the exception callback.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalroVik.RUI.VueModele;

public sealed class DelegateCommandAsync<T> : Interface.IAsyncCommand<T>, ICommand
{
	private readonly Func<T, CancellationToken, Task> _executeMethod;
	private readonly Func<T?, bool>? _canExecuteMethod;
	private bool _isAutomaticRequeryDisabled;
	private List<WeakReference> _canExecuteChangedHandlers;
	private bool _isExecuting;
	private readonly Action<Exception>? _onException;
	private readonly bool _continueOnCapturedContext;
	public CancellationTokenSource TokenSource;

	public DelegateCommandAsync(Func<T, CancellationToken, Task> executeMethod, Func<T?, bool>? canExecuteMethod, Action<Exception>? onException = null, bool isAutomaticRequeryDisabled = false, bool continueOnCapturedContext = true)
	{
		// The execute delegate is required; a null canExecute delegate means executable whenever
		// no run is in progress.
		_executeMethod = executeMethod ?? throw new ArgumentNullException(j.fl(-1849410731));
		_canExecuteMethod = canExecuteMethod;
		_isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
		_onException = onException;
		_continueOnCapturedContext = continueOnCapturedContext;
	}

	public bool CanExecute(T? parameter)
	{
		// Blocks starting again while a run, through ExecuteAsync or ICommand.Execute, is in
		// progress.
		if (_isExecuting)
		{
			return false;
		}

		return _canExecuteMethod?.Invoke(parameter) ?? true;
	}

	public void RaiseCanExecuteChanged()
	{
		this.OnCanExecuteChanged();
	}

	private void OnCanExecuteChanged()
	{
		CommandManagerHelper.CallWeakReferenceHandlers(_canExecuteChangedHandlers);
	}

	public event EventHandler CanExecuteChanged
	{
		// Handlers are kept as weak references for RaiseCanExecuteChanged and, unless automatic
		// requery is disabled, also attached to CommandManager.RequerySuggested.
		add
		{
			if (!this._isAutomaticRequeryDisabled)
			{
				CommandManager.RequerySuggested += value;
			}

			CommandManagerHelper.AddWeakReferenceHandler(ref _canExecuteChangedHandlers!, value, 2);
		}
		remove
		{
			if (!_isAutomaticRequeryDisabled)
			{
				CommandManager.RequerySuggested -= value;
			}

			CommandManagerHelper.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
		}
	}

	public async Task ExecuteAsync(T? parameter, CancellationToken cancellation)
	{
		if (CanExecute(parameter))
		{
			try
			{
				_isExecuting = true;
				RaiseCanExecuteChanged();
				await _executeMethod(parameter!, cancellation);
			}
			finally
			{
				_isExecuting = false;
			}
		}

		// Raised after a normal finish and also when CanExecute refused the run; an exception from
		// the delegate leaves through the finally block before this line.
		RaiseCanExecuteChanged();
	}

	bool ICommand.CanExecute(object? o)
	{
		T? val = this.ConvertirParametre(o);
		return CanExecute(val);
	}

	[return: MaybeNull]
	private T? ConvertirParametre(object? o)
	{
		// A null parameter becomes default(T), for example 0 when T is int, instead of going
		// through the cast.
		if (o == null)
		{
			return default;
		}

		return CastExtensions.Cast<T>(o);
	}

	void ICommand.Execute(object? o)
	{
		T? parameter = this.ConvertirParametre(o);
		if (!CanExecute(parameter))
		{
			return;
		}

		// Replaces the source from any earlier run, so Cancel only reaches the latest run started
		// this way; ExecuteAsync called directly uses the caller's token.
		TokenSource = new CancellationTokenSource();
		ExecuteAsync(parameter, TokenSource.Token).SafeFireAndForget(_continueOnCapturedContext, _onException);
	}

	public void Cancel()
	{
		if (TokenSource != null && !TokenSource.IsCancellationRequested)
		{
			TokenSource.Cancel();
		}
	}
}
