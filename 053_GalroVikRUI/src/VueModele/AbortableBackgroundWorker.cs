using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace GalroVik.RUI.VueModele;

/// <summary>
/// BackgroundWorker registered with WorkerManager while running, which Abort marks as aborted when
/// its window closes without waiting for it.
/// </summary>
public sealed partial class AbortableBackgroundWorker : BackgroundWorker
{
	private readonly WorkerManager _workerManager;
	private readonly string _descriptionTache;
	private readonly bool _isAbortableSansDemanderConfirmation;
	private readonly bool _isAfficherCursorWait;
	private Thread? _thread;
	private bool _isAborted;

	public AbortableBackgroundWorker(WorkerManager workerManager, string descriptionTache, bool isAbortableSansDemanderConfirmation, bool isAfficherCursorWait)
	{
		_workerManager = workerManager;
		_descriptionTache = descriptionTache;
		_isAbortableSansDemanderConfirmation = isAbortableSansDemanderConfirmation;
		_isAfficherCursorWait = isAfficherCursorWait;
		SetIsAborted(isVal: false);
	}

	internal string GetDescriptionTache() => _descriptionTache;
	internal bool GetIsAbortableSansDemanderConfirmation() => _isAbortableSansDemanderConfirmation;

	public bool IsAborted
	{
		get => _isAborted;
	}

	private void SetIsAborted(bool isVal)
	{
		_isAborted = isVal;
	}

	protected override void OnDoWork(DoWorkEventArgs e)
	{
		_workerManager.AjouterBackground(this);
		// Keeps the worker thread so Abort can target it; cleared once aborted.
		_thread = Thread.CurrentThread;

		try
		{
			if (_isAfficherCursorWait && Application.Current is not null)
			{
				WindowHelper.SetCursorWait();
			}

			base.OnDoWork(e);
		}
		catch (ThreadAbortException ex)
		{
			Journal.EcrireException(ex);
			e.Cancel = true;
			Thread.ResetAbort();
		}
	}

	protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
	{
		_workerManager.RetirerBackground(this);
		base.OnRunWorkerCompleted(e);
		if (_isAfficherCursorWait)
		{
			WindowHelper.SetCursorNull();
		}
	}

	internal void Abort()
	{
		if (_thread != null)
		{
			SetIsAborted(isVal: true);
			_thread = null;
			// The runtime cannot stop a thread by force, so the work runs to its end and its normal
			// completion, raised once, unregisters the worker and resets the cursor.
		}
	}
}
