/*
 * Decorates an inner batch runner with retries. RunBatch and GetBatchResults each loop until the
 * inner call succeeds or IsExhausted reports the shared attempt or auth-failure count used up. A
 * FilterException, thrown directly or found in a ProviderException's inner chain, makes the loop
 * wait, record the error and try again. A ProviderException for which StringUtil.aG with
 * LogErrorRecord is non-null instead raises the auth-failure count, first requesting a refresh
 * authentication when that record is a WrappedException. Success resets both counters and the wait
 * time and clears the recorded errors.
 */
using EvdeFen.Sql;
using System;
using System.Threading;
using System.Transactions;

namespace DataAccess
{
	internal class RetryingRequest : IBatchRunner
	{
		private IDataConnection connection;

		private int attempt;

		private int waitTime;

		private int maxRetries;

		/// <summary>
		/// Counts auth failures since the last success. Reaching 2 ends both loops.
		/// </summary>
		private int authFailures;

		private IBatchRunner inner;

		/// <summary>
		/// FilterExceptions seen since the last success, in order, and cleared on success.
		/// </summary>
		private ItemList2<FilterException> errors;

		public RetryingRequest(IDataConnection dataConnection, IBatchRunner runner)
		{
			connection = dataConnection;
			this.inner = runner;
			errors = new ItemList2<FilterException>();
			attempt = 0;
			this.waitTime = GetRetryWaitTime(dataConnection);
			maxRetries = GetMaxRetries(dataConnection);
			this.authFailures = 0;
		}

		public void RunBatch()
		{
			bool succeeded = false;
			// When the counts run out the loop just ends: RunBatch returns without throwing and
			// the errors stay readable through GetErrors.
			while (!IsExhausted())
			{
				FilterException retryError = null;
				try
				{
					this.inner.RunBatch();
					succeeded = true;
					// Resetting here gives a following GetBatchResults the full retry budget.
					attempt = 0;
					this.waitTime = GetRetryWaitTime(connection);
					this.authFailures = 0;
					break;
				}
				catch (FilterException ex)
				{
					retryError = ex;
				}
				catch (ProviderException ex)
				{
					Exception logError = StringUtil.aG(ex, typeof(LogErrorRecord));
					bool reauthenticated = false;
					if (logError != null)
					{
						// The retrying data access is told a refresh is pending and
						// re-authenticates in refresh mode. The next attempt follows at once,
						// since no retry error is set and so no sleep happens.
						if (logError is WrappedException)
						{
							reauthenticated = true;
							RetryingDataAccess dataAccess = this.FindRetryingDataAccess(connection);
							if (dataAccess != null)
							{
								dataAccess.MarkRefreshPending();
								dataAccess.AuthenticateWithMode(AuthMode.Refresh);
							}
						}
						this.authFailures++;
						// The second auth failure since the last success ends the call. After a
						// refresh the error is rethrown as a new ProviderException with only the
						// original code and message text; otherwise the original is rethrown.
						if (this.authFailures >= 2)
						{
							if (reauthenticated)
							{
								throw new ProviderException(ex.GetErrorCode(), ex.GetMessageText());
							}
							throw;
						}
					}
					else
					{
						// Only the inner chain is searched, and a ProviderException with no nested
						// FilterException is rethrown.
						retryError = FindFilterException(ex);
						if (retryError == null)
						{
							throw;
						}
					}
				}
				if (retryError != null)
				{
					// Example: with a wait of 2000 and a position of -1, the sleep lasts 2000 ms
					// and RecordRetry doubles the next wait to 4000. A position of 500 sets the
					// wait to 500 ms with no doubling, and a position of 0 leaves the wait as it
					// was.
					if (retryError.GetPosition() > 0)
					{
						this.waitTime = retryError.GetPosition();
					}
					Thread.Sleep(this.waitTime);
					this.RecordRetry(retryError);
				}
			}
			if (succeeded)
			{
				errors.Clear();
			}
		}

		public void ExecuteInner()
		{
			this.inner.RunBatch();
		}

		public ItemList2<ConnectionProperties2> GetBatchResults()
		{
			bool succeeded = false;
			bool rerun = false;
			ItemList2<ConnectionProperties2> results = null;
			while (!IsExhausted())
			{
				FilterException retryError = null;
				try
				{
					if (rerun)
					{
						rerun = false;
						ExecuteInner();
					}
					results = this.inner.GetBatchResults();
					succeeded = true;
					attempt = 0;
					this.authFailures = 0;
					this.waitTime = GetRetryWaitTime(connection);
					break;
				}
				catch (FilterException ex)
				{
					retryError = ex;
				}
				catch (ProviderException ex)
				{
					Exception logError = StringUtil.aG(ex, typeof(LogErrorRecord));
					if (logError != null)
					{
						if (logError is WrappedException)
						{
							RetryingDataAccess dataAccess = this.FindRetryingDataAccess(connection);
							if (dataAccess != null)
							{
								dataAccess.MarkRefreshPending();
								dataAccess.AuthenticateWithMode(AuthMode.Refresh);
							}
						}
						// Here the inner request reruns at once, outside the try and before the
						// counter rises, so an exception from that rerun leaves this method
						// directly.
						ExecuteInner();
						this.authFailures++;
						if (this.authFailures >= 2)
						{
							throw;
						}
					}
					else
					{
						retryError = FindFilterException(ex);
						if (retryError == null)
						{
							throw;
						}
					}
				}
				if (retryError != null)
				{
					if (retryError.GetPosition() > 0)
					{
						this.waitTime = retryError.GetPosition();
					}
					Thread.Sleep(this.waitTime);
					this.RecordRetry(retryError);
					// The request is rerun after each wait, inside the next try, so that the next
					// fetch has fresh results and a failed rerun is retried too.
					rerun = true;
				}
			}
			if (succeeded)
			{
				errors.Clear();
			}
			// Null when the retries run out without a successful fetch.
			return results;
		}

		public ItemList2<FilterException> GetErrors()
		{
			return errors;
		}

		/// <summary>
		/// Example: with maxRetries 4 and every call failing with a FilterException, attempt goes
		/// from 0 to 4 and the inner call runs four times. Auth failures do not raise attempt.
		/// </summary>
		private bool IsExhausted()
		{
			if (this.authFailures >= 2)
			{
				return true;
			}
			if (attempt >= maxRetries)
			{
				return true;
			}
			return false;
		}

		private void RecordRetry(FilterException error)
		{
			attempt++;
			if (error.GetPosition() < 0)
			{
				// Only a negative position doubles the wait, so a wait taken from a positive
				// position is kept for the next retry.
				this.waitTime *= 2;
			}
			errors.Add(error);
			if (connection is ProviderConnection)
			{
				((ProviderConnection)connection).LogEvent(2, LogEntry2.InfoConnect, MessageCatalog.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, StringUtil.sw(error) }), new object[0]);
			}
		}

		/// <summary>
		/// Prefers the RetryWaitTime connection property when StringUtil.Kh gives a value above -1,
		/// with a ProviderException counting as -1. Next comes the app-wide RetryWaitTime setting
		/// when it is above -1, and otherwise 2000 ms; zero is accepted as is.
		/// </summary>
		public static int GetRetryWaitTime(IDataConnection dataConnection)
		{
			int result;
			int configured;
			try
			{
				configured = StringUtil.Kh(dataConnection.GetConnectionProperty("RetryWaitTime"), -1);
			}
			catch (ProviderException)
			{
				configured = -1;
			}
			if (configured > -1)
			{
				result = configured;
			}
			else if (AppConfig.l.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1)
			{
				result = AppConfig.l.GetConfigAsInteger(DbOptions.RetryWaitTime);
			}
			else
			{
				result = 2000;
			}
			return result;
		}

		/// <summary>
		/// Same lookup order for MaximumRequestRetries, with a default of 4.
		/// </summary>
		public static int GetMaxRetries(IDataConnection dataConnection)
		{
			int result;
			int configured;
			try
			{
				configured = StringUtil.Kh(dataConnection.GetConnectionProperty("MaximumRequestRetries"), -1);
			}
			catch (ProviderException)
			{
				configured = -1;
			}
			if (configured > -1)
			{
				result = configured;
			}
			else if (AppConfig.l.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1)
			{
				result = AppConfig.l.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
			}
			else
			{
				result = 4;
			}
			// Zero or negative values become 1, so a fresh runner makes at least one attempt.
			if (result <= 0)
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Walks the InnerException chain from the first inner exception and returns the first
		/// FilterException, or null.
		/// </summary>
		private FilterException FindFilterException(ProviderException error)
		{
			for (Exception exception = error.InnerException; exception != null; exception = exception.InnerException)
			{
				if (exception is FilterException)
				{
					return (FilterException)exception;
				}
			}
			return null;
		}

		/// <summary>
		/// Follows the access chain from the primary access through GetNext and returns the first
		/// RetryingDataAccess. Returns null for a connection that is not a ProviderConnection.
		/// </summary>
		private RetryingDataAccess FindRetryingDataAccess(IDataConnection dataConnection)
		{
			if (!(dataConnection is ProviderConnection))
			{
				return null;
			}
			for (IDataAccess dataAccess = ((ProviderConnection)dataConnection).GetPrimaryAccess(); dataAccess != null; dataAccess = dataAccess.GetNext())
			{
				if (dataAccess is RetryingDataAccess)
				{
					return (RetryingDataAccess)dataAccess;
				}
			}
			return null;
		}
	}
}
