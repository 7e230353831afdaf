/*
 * Base for readers that keep an error to be thrown later. SetError stores the first error under a
 * lock on syncRoot, and ThrowPendingError throws and clears the pending error, or otherwise the
 * secondary one. ReportResult turns an ExceptionFormatter into an OnError status code and text,
 * using 0 and "OK" when there is none; OnError does nothing unless overridden.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal class MarkupReaderBase {
	public static byte[] CR = new byte[] { 13 };
	public static byte[] LF = new byte[] { 10 };
	public static byte[] CRLF = new byte[] { 13, 10 };
	public static byte[] DoubleCRLF = new byte[] { 13, 10, 13, 10 };

	protected internal ExceptionFormatter pendingError;
	protected internal ExceptionFormatter secondaryError;
	protected internal object syncRoot;

	protected internal MarkupReaderBase(object o) {
		SetSyncRoot(o);
	}

	/// <summary>
	/// A null sync object throws ExceptionFormatter with code 202, because every later lock depends
	/// on it.
	/// </summary>
	public void SetSyncRoot(object o) {
		if (o == null) {
			throw new ExceptionFormatter(202, "Synchronization object cannot be null.");
		}
		this.syncRoot = o;
	}

	/// <summary>
	/// Null clears the pending error. While one is pending, later errors are ignored, and other
	/// exception types are wrapped in ExceptionFormatter.
	/// </summary>
	public virtual void SetError(Exception e) {
		lock (this.syncRoot) {
			if (e == null) {
				this.pendingError = null;
			} else if (pendingError == null) {
				pendingError = e is ExceptionFormatter ? (ExceptionFormatter)e : new ExceptionFormatter(e);
			}
		}
	}

	/// <summary>
	/// The finally block clears each field as it is thrown, so every error surfaces once. Since a
	/// throw leaves the method, the secondary error is thrown only on a call made when no pending
	/// error remains.
	/// </summary>
	protected internal void ThrowPendingError() {
		lock (this.syncRoot) {
			if (pendingError != null) {
				try {
					throw pendingError;
				} finally {
					pendingError = null;
				}
			}
			if (secondaryError != null) {
				try {
					throw secondaryError;
				} finally {
					secondaryError = null;
				}
			}
		}
	}

	/// <summary>
	/// Rejects every option with code 202 unless a subclass overrides it.
	/// </summary>
	protected internal virtual string ReadOption(IOptionReader prop) {
		throw new ExceptionFormatter(202, "Unknown config property name \"" + prop.GetName() + "\".");
	}

	public void ReportResult(ExceptionFormatter result) {
		if (result != null) {
			this.OnError(result.GetCode(), result.GetText());
		} else {
			this.OnError(0, "OK");
		}
	}

	public virtual void OnError(int status, string comment) {
	}
}
}
