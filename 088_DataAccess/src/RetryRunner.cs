/*
 * Runs one write operation for a row, either through a CacheHandlerBase or through a string looked
 * up as an ObjectLocation, and retries after FilterExceptions. The retries can come from a
 * FilterException thrown directly or one nested inside a ProviderException. Before each retry the
 * thread sleeps for the current wait, and NotifyRetry counts the attempt and may double the wait.
 * ProviderExceptions carrying a LogErrorRecord instead trigger an immediate rerun, after
 * reauthenticating if the record is a WrappedException. Initialize supplies the connection, the
 * wait time and the retry limit; without it, maxRetries stays 1 and context stays null.
 */
using System;

namespace DataAccess
{
	/// <summary>
	/// This class provides the logic to implement operations having delayed retries.
	/// </summary>
	internal class RetryRunner : IStatementVisitor
	{
		/// <summary>
		/// Counts failed tries; it is reset to 0 at the start of each visit and after a success.
		/// </summary>
		private int attemptCount;
		private int waitTime;
		private int maxRetries;
		/// <summary>
		/// Not reset per visit, so at most two LogErrorRecord reruns happen over this object's
		/// lifetime.
		/// </summary>
		private int reauthCount;
		private string operationType;
		private ConnectionProperties2 row;
		private Exception lastError;

		protected internal ProviderConnection context;

		/// <summary>
		/// Initialize the retry operation object with the operation type and the row to apply.
		/// </summary>
		/// <param name="operationType"> </param>
		/// <param name="rs"> </param>
		public RetryRunner(string operationType, ConnectionProperties2 rs) : base()
		{
			this.row = rs;
			this.operationType = operationType;
			this.attemptCount = 0;
			this.reauthCount = 0;
			this.maxRetries = 1;
		}

		/// <summary>
		/// Runs the operation, retrying it after temporary errors.
		/// </summary>
		public void VisitStatement(IContext dbCommand)
		{
			bool runSuccess = false;
			// The command state must be JobArguments, or the cast throws.
			ParallelPageReader.JobArguments request = (ParallelPageReader.JobArguments)dbCommand.GetState();
			attemptCount = 0;
			lastError = null;
			while (attemptCount < maxRetries)
			{
				FilterException bE = null;
				try
				{
					Run(request);
					attemptCount = 0;
					waitTime = RetryingRequest.GetRetryWaitTime(context);
					runSuccess = true;
					break;
				}
				catch (FilterException be)
				{
					bE = be;
				}
				catch (ProviderException ge)
				{
					// This will indicate failure in Request Execution.
					Exception ex = StringUtil.aG(ge, typeof(LogErrorRecord));
					// A rerun from this branch is outside the try, so its exceptions leave the
					// method directly.
					if (ex is object && reauthCount < 2)
					{
						if (ex is WrappedException)
						{
							RetryingDataAccess nae = new RetryingDataAccess(context, null);
							nae.AuthenticateWithMode(AuthMode.ACCEPTED);
						}
						Run(request);
						reauthCount++;
						attemptCount = 0;
						waitTime = RetryingRequest.GetRetryWaitTime(context);
						runSuccess = true;
						break;
					}
					else
					{
						// Any other ProviderException counts as retryable only if it wraps a
						// FilterException; otherwise it is rethrown unchanged.
						bE = FindFilterException(ge);
						if (bE is null)
						{
							throw;
						}
					}
				}
				if (bE is object)
				{
					// A positive position overrides the wait. For example, with a wait of 500 and
					// a position of -1, the thread sleeps 500 and NotifyRetry then doubles the
					// wait to 1000.
					if (bE.GetPosition() > 0)
					{
						this.waitTime = bE.GetPosition();
					}
					System.Threading.Thread.Sleep(waitTime);
					NotifyRetry(bE);
				}
			}
			// When every attempt fails, the last FilterException is rethrown; if maxRetries is 0
			// or less, the loop never runs and nothing is thrown.
			if (!runSuccess && this.lastError is object)
			{
				throw lastError;
			}
		}

		/// <summary>
		/// Returns the operation type.
		/// </summary>
		public string GetStatementText()
		{
			return operationType;
		}

		internal void Initialize(ProviderConnection connection)
		{
			context = connection;
			this.waitTime = RetryingRequest.GetRetryWaitTime(context);
			this.maxRetries = RetryingRequest.GetMaxRetries(context);
		}

		private void Run(ParallelPageReader.JobArguments request)
		{
			// Dispatches on the runtime type of request.D.
			if (request.D is CacheHandlerBase)
			{
				Run((CacheHandlerBase)request.D, request);
			}
			else if (request.D is string)
			{
				Run((string)request.D, request);
			}
			else
			{
				throw ErrorFactory.Y("CoreException", "Unsupported operation.", Array.Empty<object>());
			}
		}

		private void Run(CacheHandlerBase gaSqlcommand, ParallelPageReader.JobArguments request)
		{
			request.Y.Wd(gaSqlcommand, this.row);
		}

		private void Run(string sqelequery, ParallelPageReader.JobArguments request)
		{
			ObjectLocation iOTable = request.jgw.a(sqelequery);
			if (iOTable is null)
			{
				throw ErrorFactory.Y("CoreException", "Unsupported operation.", Array.Empty<object>());
			}
			// The item is writable only while QM is applied with the row.
			ConnectionProperties2 item = request.Y.PH();
			((MirorelItemView)(object)item).SetWritable(true);
			StringUtil.QM(this.row, item, false);
			((MirorelItemView)(object)item).SetWritable(false);

			// With no script, the location's Resource goes to dB; otherwise the script is parsed
			// and bound to the request's execution context.
			if (StringUtil.IsNullOrEmpty(iOTable.Script))
			{
				request.Y.dB(iOTable.Resource);
			}
			else
			{
				MirorelScriptRunner runner = new MirorelScriptRunner((string)null);
				ExecutionContext executionContext = ((ListenerHost)(object)request.Y).Y();
				runner.ParseScript(iOTable.Directory, iOTable.FileName, iOTable.Script, null, null);

				runner.BindRecord(executionContext);
			}
		}

		/// <summary>
		/// Notified whenever the operation fails with Temporary error/Difficulty.
		/// </summary>
		private void NotifyRetry(FilterException wE)
		{
			this.attemptCount++;
			if (wE.GetPosition() < 0)
			{
				// Gives exponential backoff, for example 500, then 1000, then 2000.
				this.waitTime *= 2;
			}
			lastError = wE;
			if (this.context is object)
			{
				this.context.LogEvent(2, LogEntry2.InfoConnect, MessageCatalog.Format("Retrying the request attempt number [{0}] after finding error: {1}", attemptCount, StringUtil.sw(wE)), Array.Empty<object>());
			}
		}

		/// <summary>
		/// Finds the filter error nested in the given exception.
		/// </summary>
		/// <param name="e"> </param>
		private FilterException FindFilterException(ProviderException e)
		{
			// The outer exception itself is never checked; the first FilterException found among
			// the inner exceptions wins.
			Exception oo = e.InnerException;
			while (oo is object)
			{
				if (oo is FilterException)
				{
					return (FilterException)oo;
				}
				oo = oo.InnerException;
			}
			return null;
		}
	}
}
