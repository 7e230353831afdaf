/*
 * Wraps another storage so failures from its calls pass through ErrorHelpers and a pending error
 * on the shared response handler is rethrown after each call. Each operation runs the inner call,
 * hands any exception to HandleError, then ThrowPendingError throws whatever the handler holds in
 * kkg, clearing it first so it is raised once. Close makes later operations other than Upload
 * throw "Source is closed.", and both Close and Abort let HandleError drop errors that
 * ErrorHelpers.W accepts.
 */
using System;

namespace OAuthClient
{
	internal partial class ErrorTranslatingStorage : StorageBase, IStorage
	{
		private readonly StorageBase inner;

		private readonly ConnectionContext context;

		private readonly HttpResponseHandler responseHandler;

		private bool closed;

		private bool aborted;

		public ErrorTranslatingStorage(StorageBase inner, ConnectionContext context, HttpResponseHandler responseHandler)
		{
			this.inner = inner;
			this.context = context;
			this.responseHandler = responseHandler;
		}

		public void Download(StorageItem item)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Download(item);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			this.EnsureOpen();
			try
			{
				return this.inner.ListChildren(item);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
			// Reached only when an error was handled without leaving a pending error, in which
			// case an empty list is returned.
			return UriParser.EmptyFileFilter();
		}

		public void Abort()
		{
			this.aborted = true;
			this.inner.Abort();
		}

		public bool Delete(StorageItem item)
		{
			this.EnsureOpen();
			bool result;
			try
			{
				result = this.inner.Delete(item);
				return result;
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
			// Likewise, a handled error with nothing pending gives false.
			result = false;
			return result;
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Copy(source, target);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void Move(StorageItem source, StorageItem target)
		{
			this.EnsureOpen();
			try
			{
				this.inner.Move(source, target);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			try
			{
				this.inner.Upload(item, content);
			}
			catch (Exception ex)
			{
				this.HandleError(ex);
			}
			this.ThrowPendingError();
		}

		public void Close()
		{
			this.closed = true;
			this.inner.Close();
		}

		private void EnsureOpen()
		{
			if (this.closed)
			{
				throw new Exception("Source is closed.");
			}
		}

		private void ThrowPendingError()
		{
			if (this.responseHandler.kkg != null)
			{
				Exception pending = this.responseHandler.kkg;
				this.ClearPendingError();
				throw ErrorHelpers.l(pending);
			}
		}

		private void HandleError(Exception error)
		{
			// After Close or Abort, errors passing ErrorHelpers.W are dropped without touching the
			// pending error.
			if (this.closed || this.aborted)
			{
				if (ErrorHelpers.W(error))
				{
					return;
				}
			}
			// Any older pending error is cleared before ErrorHelpers.D receives the new one, so an
			// earlier error is not rethrown for this failure.
			this.ClearPendingError();
			ErrorHelpers.D(error, this.context, this.responseHandler);
		}

		private void ClearPendingError()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.kkg = null;
			}
		}
	}
}
