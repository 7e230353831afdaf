/*
 * Runs one page job taken from an event's state and retries it when a FilterRule is thrown
 * directly or is nested inside a ConnectorException. Initialize has to run first to supply the
 * connection, the base wait and the attempt limit. Without it, only one attempt runs and retries
 * are not logged. Execute looks at the job's w value: a CommandBase runs with the stored row, and
 * a string key is resolved to a resource location.
 */
using ODataProvider;
using System;

namespace ODataProvider {
	internal class RetryingInvoker : IEventArgsWriter {
		private int attempt;
		private int waitTime;
		private int maxAttempts;
		private int transientRetries;
		private string eventName;
		private DataRow2 record;
		private System.Exception lastError;
		protected internal ODataConnection2 service;

		public RetryingInvoker(string name, DataRow2 row)
		{
			record = row;
			this.eventName = name;
			attempt = 0;
			this.transientRetries = 0;
			maxAttempts = 1;
		}

		public void SetEventState(IStateHolder state)
		{
			bool succeeded = false;
			ParallelPageReader.PageJobContext context = (ParallelPageReader.PageJobContext)state.GetState();
			attempt = 0;
			lastError = null;

			// Each FilterRule failure uses up one attempt. When none are left, the loop ends and
			// the error saved by RecordRetry is rethrown below.
			while (attempt < maxAttempts)
			{
				FilterRule retryable = null;
				try
				{
					this.Execute(context);
					// After a success, the attempt count and the wait go back to their starting
					// values for the next event.
					attempt = 0;
					waitTime = RetryingRequestExecutor.GetRetryWaitTime(service);
					succeeded = true;
					break;
				}
				catch (FilterRule ex)
				{
					retryable = ex;
				}
				catch (ConnectorException ex)
				{
					System.Exception transient = StringUtil.Iq(ex, typeof(TransientException));
					// transientRetries is never reset, so each instance reruns a transient failure
					// at once no more than twice. That rerun is outside the try, so its errors
					// propagate.
					if (transient != null && this.transientRetries < 2)
					{
						if (transient is ConcurrencyException)
						{
							RetryingDataAccess dataAccess = new RetryingDataAccess(service, null);
							dataAccess.P(ConnectionStage.Reauthenticate);
						}
						this.Execute(context);
						this.transientRetries++;
						succeeded = true;
						break;
					}
					else
					{
						retryable = FindRetryable(ex);
						if (retryable == null)
						{
							throw;
						}
					}
				}
				if (retryable != null) {
					// A positive m() replaces the wait, and a negative one doubles it in
					// RecordRetry after the sleep. For example, with a wait of 1000 and m() = -1,
					// the sleeps are 1000, then 2000.
					if (retryable.m() > 0)
					{
						waitTime = retryable.m();
					}
					System.Threading.Thread.Sleep(waitTime);
					RecordRetry(retryable);
				}
			}
			if (!succeeded && lastError != null)
			{
				throw lastError;
			}
		}

		public string GetEventName()
		{
			return this.eventName;
		}

		internal void Initialize(ODataConnection2 connection)
		{
			service = connection;
			waitTime = RetryingRequestExecutor.GetRetryWaitTime(service);
			maxAttempts = RetryingRequestExecutor.GetMaxRetries(service) + 1;
		}

		private void Execute(ParallelPageReader.PageJobContext context)
		{
			if (context.w is CommandBase) {
				ExecuteCommand((CommandBase)context.w, context);
				return;
			}
			if (context.w is string) {
				ExecuteResource((string)context.w, context);
				return;
			}
			throw ErrorFactory.N("CoreException", "Unsupported operation.");
		}

		private void ExecuteCommand(CommandBase command, ParallelPageReader.PageJobContext context)
		{
			context.K.LO(command, record);
		}

		private void ExecuteResource(string key, ParallelPageReader.PageJobContext context)
		{
			ResourceLocation location = context.jcw.S(key);
			if (location == null) {
				throw ErrorFactory.N("CoreException", "Unsupported operation.");
			}
			DataRow2 row = context.K.pe();
			((ODataEntryReader)(object)row).OUz(true);
			StringUtil.NI(record, row, false);
			((ODataEntryReader)(object)row).OUz(false);
			if (StringUtil.Nm(location.ContentText)) {
				context.K.Da(location.ContentPath);
				return;
			}
			FileResource resource = new FileResource((string)null);
			RequestContext requestContext = ((SourceHost)(object)context.K).N();
			resource.R(location.DirectoryPath, location.FileName, location.ContentText, null, null);
			resource.OUp(requestContext);
		}

		private void RecordRetry(FilterRule error)
		{
			attempt++;
			if (error.m() < 0) {
				waitTime *= 2;
			}
			lastError = error;
			if (service != null)
			{
				service.ExecuteWithArgs(2, LogModules.Y, LogMessages.Format("Retrying the request attempt number [{0}] after finding error: {1}", attempt, StringUtil.CJ(error)));
			}
		}

		private FilterRule FindRetryable(ConnectorException error)
		{
			// Walks the whole inner chain and returns the first FilterRule. A null result makes
			// the caller rethrow.
			for (System.Exception inner = error.InnerException; inner != null; inner = inner.InnerException)
			{
				if (inner is FilterRule)
				{
					return (FilterRule)inner;
				}
			}
			return null;
		}
	}
}
