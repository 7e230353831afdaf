/*
 * Runs one operation for an item and retries it on failure. ApplyRowSource calls Run, which
 * dispatches either a MIRORELOperation object or a named operation definition. A FilterCondition
 * thrown directly, or found in a MIRORELException's inner-exception chain, triggers a wait and
 * another attempt. Qualifying MIRORELExceptions instead get an immediate second run, limited by
 * recoveryCount. Initialize must come first: it sets the connection, the starting wait and the
 * attempt limit.
 */
using MelmeTro;
using System;
using System.Threading;

namespace OAuthClient
{
	internal class RetryExecutor : IRowSourceNamed
	{
		public RetryExecutor(string label, MIRORELItem item)
		{
			this.item = item;
			this.label = label;
			this.attempt = 0;
			this.recoveryCount = 0;
			// Before Initialize the executor makes a single attempt with a zero wait and never
			// logs, because policy is still null.
			this.maxAttempts = 1;
		}

		public void ApplyRowSource(ExecutionContext executionContext)
		{
			bool succeeded = false;
			PagedQueryReader.ExecutionContext context = (PagedQueryReader.ExecutionContext)executionContext.nmX();
			// Each call starts a fresh attempt count and forgets earlier errors. recoveryCount is
			// not reset here.
			this.attempt = 0;
			this.lastError = null;
			while (this.attempt < this.maxAttempts)
			{
				FilterCondition error = null;
				try
				{
					this.Run(context);
					this.attempt = 0;
					// After a success the wait returns to the configured base, so doubling from
					// earlier retries does not carry over.
					this.waitTime = RetryingRequestExecutor.GetRetryWaitTime(this.policy);
					succeeded = true;
					break;
				}
				catch (FilterCondition condition)
				{
					error = condition;
				}
				catch (MIRORELException ex2)
				{
					Exception ex3 = StringUtil2.Ed((Exception)ex2, typeof(RetryableErrorType));
					// A recovery runs at most twice over this executor's lifetime. Its second Run
					// is outside the try, so a failure there propagates directly.
					if (ex3 != null && this.recoveryCount < 2)
					{
						if (ex3 is WrapperException)
						{
							new LoggingDataAccess(this.policy, null).i(AccessKind.Refresh);
						}
						this.Run(context);
						this.recoveryCount++;
						succeeded = true;
						break;
					}
					else
					{
						// A MIRORELException is retried only if a FilterCondition is nested inside
						// it. Otherwise it is rethrown unchanged.
						error = this.FindRetryable(ex2);
						if (error == null)
						{
							throw;
						}
					}
				}
				if (error != null)
				{
					// A positive row limit on the error replaces the wait. A limit of zero keeps
					// the current wait.
					if (error.GetRowLimit() > 0)
					{
						this.waitTime = error.GetRowLimit();
					}
					Thread.Sleep(this.waitTime);
					this.RecordRetry(error);
				}
			}
			// Once the attempts run out, the last FilterCondition is thrown.
			if (!succeeded && this.lastError != null)
			{
				throw this.lastError;
			}
		}

		public string GetRowSourceLabel()
		{
			return this.label;
		}

		internal void Initialize(IConnection connection)
		{
			this.policy = connection;
			this.waitTime = RetryingRequestExecutor.GetRetryWaitTime(this.policy);
			// Configured retries plus the first try. For example, 3 retries give 4 attempts.
			this.maxAttempts = RetryingRequestExecutor.GetMaxRetries(this.policy) + 1;
		}

		private void Run(PagedQueryReader.ExecutionContext context)
		{
			if (context.d is MIRORELOperation)
			{
				this.CallOperation((MIRORELOperation)context.d, context);
				return;
			}
			if (context.d is string)
			{
				this.CallNamedOperation((string)context.d, context);
				return;
			}
			throw ErrorFactory.Y("CoreException", "Unsupported operation.", Array.Empty<object>());
		}

		private void CallOperation(MIRORELOperation rsboperation, PagedQueryReader.ExecutionContext context)
		{
			context.e.Call(rsboperation, this.item);
		}

		private void CallNamedOperation(string text, PagedQueryReader.ExecutionContext context)
		{
			OperationDefinition definition = context.N.W(text);
			if (definition == null)
			{
				throw ErrorFactory.Y("CoreException", "Unsupported operation.", Array.Empty<object>());
			}
			MIRORELItem inputItem = context.e.GetInputItem();
			((ItemWrapper)inputItem).SetWritable(true);
			// The input item is writable only around the StringUtil2.Ji call with this executor's
			// item.
			StringUtil2.Ji(this.item, inputItem, false);
			((ItemWrapper)inputItem).SetWritable(false);
			// Depending on StringUtil2.Tk, either call definition.d directly or parse and run a
			// script from the definition in the current execution.
			if (StringUtil2.Tk(definition.b))
			{
				context.e.Call(definition.d);
				return;
			}
			MirorelScriptRunner runner = new MirorelScriptRunner(null);
			ExecutionContext2 execution = ((ScriptContext)context.e).GetExecution();
			runner.ParseSource(definition.r, definition.E, definition.b, null, null);
			runner.Execute(execution);
		}

		private void RecordRetry(FilterCondition error)
		{
			this.attempt++;
			// A negative limit doubles the wait for the next attempt. For example, a 1000 wait
			// grows to 2000, then 4000.
			if (error.GetRowLimit() < 0)
			{
				this.waitTime *= 2;
			}
			this.lastError = error;
			if (this.policy != null)
			{
				this.policy.O(2, LogCategory.InfoConnect, MessageFormatter.r("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
				{
					this.attempt,
					StringUtil2.wZ(error)
				}), Array.Empty<object>());
			}
		}

		private FilterCondition FindRetryable(MIRORELException ex)
		{
			// Only inner exceptions are searched, nearest first. The outer exception itself is
			// skipped.
			Exception innerException = ((Exception)ex).InnerException;
			while (innerException != null)
			{
				if (innerException is FilterCondition)
				{
					return (FilterCondition)innerException;
				}
				innerException = innerException.InnerException;
			}
			return null;
		}

		private int attempt;

		private int waitTime;

		private int maxAttempts;

		private int recoveryCount;

		private string label;

		private MIRORELItem item;

		private Exception lastError;

		protected internal IConnection policy;
	}
}
