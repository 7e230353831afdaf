/*
 * Wraps a data access in a retrying invoker when that access also implements an exception policy.
 * The invoker calls a delegate repeatedly. Failures that StringUtil.ab matches against
 * FilterException or LogErrorRecord are logged, waited on and retried while the policy allows and
 * the retry count lasts. Other failures go to the policy and are rethrown one level unwrapped.
 */
using EvdeFen.Sql;
using System;
using System.Threading;

namespace DataAccess
{
	internal class RetryingCommand : ClusterDataAccessBase
	{
		public override void Initialize()
		{
			// Without an exception policy, jav is set to null.
			if (this.c is IExceptionPolicy)
			{
				jav = new RetryingDelegateInvoker(this.c, (IExceptionPolicy)this.c, this.R);
			}
			else
			{
				jav = null;
			}
		}

		internal sealed class RetryingDelegateInvoker : InvocationHandlerBase
		{
			private int retryWaitTime;

			private int maxRetries;

			private IDataAccess dataAccess;

			private IExceptionPolicy exceptionPolicy;

			private IDataConnection connection;

			public RetryingDelegateInvoker(IDataAccess access, IExceptionPolicy policy, IDataConnection dataConnection)
			{
				dataAccess = access;
				this.exceptionPolicy = policy;
				connection = dataConnection;
				retryWaitTime = RetryingRequest.GetRetryWaitTime(dataConnection);
				maxRetries = RetryingRequest.GetMaxRetries(dataConnection);
			}

			public override object Invoke(Delegate method, object[] args)
			{
				object result = null;
				int attempt = 0;
				// Starts at the configured retry wait. A FilterException with a positive position
				// replaces it for this and later waits, and the wait is never doubled here.
				int waitTime = retryWaitTime;
				Exception failure = null;
				Exception retryCause = null;
				while (true)
				{
					try
					{
						attempt++;
						result = method.DynamicInvoke(args);
						failure = null;
					}
					catch (Exception ex)
					{
						// Example: with maxRetries 4 and a policy that keeps allowing retries, a
						// delegate that always fails retryably runs five times, since the fifth
						// failure has attempt 5 > 4.
						if (attempt > maxRetries || (!StringUtil.ab(ex, typeof(FilterException)) && !StringUtil.ab(ex, typeof(LogErrorRecord))))
						{
							// DynamicInvoke wraps errors thrown by the target in a
							// TargetInvocationException, so the inner exception is the real error
							// handed to the policy and thrown.
							if (ex.InnerException != null)
							{
								this.exceptionPolicy.HandleException(ex.InnerException);
								failure = ex.InnerException;
							}
							else
							{
								this.exceptionPolicy.HandleException(ex);
								failure = ex;
							}
							break;
						}
						retryCause = StringUtil.aG(ex, typeof(FilterException));
						if (retryCause != null)
						{
							if (((FilterException)retryCause).GetPosition() > 0)
							{
								waitTime = ((FilterException)retryCause).GetPosition();
							}
						}
						else
						{
							retryCause = StringUtil.aG(ex, typeof(LogErrorRecord));
						}
						if (retryCause == null)
						{
							this.exceptionPolicy.HandleException(ex);
							break;
						}
						if (connection.GetLogger() != null)
						{
							connection.GetLogger().Log(LogLevel.Info, (ILogModule)LogEntry2.Blank.WithPayload("Core"), MessageCatalog.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, StringUtil.sw(retryCause) }), new object[0]);
						}
						// The sleep comes before the policy's ShouldRetry check.
						Thread.Sleep(waitTime);
						// When the policy declines, the unwrapped error is thrown without passing
						// through HandleException.
						if (!this.exceptionPolicy.ShouldRetry(retryCause))
						{
							if (ex.InnerException != null)
							{
								failure = ex.InnerException;
							}
							else
							{
								failure = ex;
							}
							break;
						}
						continue;
					}
					break;
				}
				if (failure != null)
				{
					throw failure;
				}
				return result;
			}
		}

	}
}
