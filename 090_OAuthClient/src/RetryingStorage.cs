/*
 * Wraps another storage and retries each forwarded call when the failure carries a
 * FilterCondition, waiting between attempts. The wait and retry limit come from the connection, or
 * fall back to 2000 ms and 4 retries. A positive GetRowLimit replaces the wait, and a negative one
 * doubles it after each sleep. If responseHandler.E() grew during a failed attempt, the call
 * restarts with fresh counters. CheckRetryable can end the retries early.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class RetryingStorage : ReflectiveStorage {
		private readonly ConnectionContext context;
		private readonly IConnection connection;
		private readonly HttpResponseHandler responseHandler;
		
		private int attempt;
		private int waitTime;
		private int maxRetries;
		private System.Exception firstError;
		private readonly bool isTestRun;
		
		public RetryingStorage(StorageBase storage, ConnectionContext context, HttpResponseHandler responseHandler) : base(storage) {
			this.context = context;
			connection = context.GetConnection();
			this.responseHandler = responseHandler;
			isTestRun = ProviderUtilities.HasHttpTestFileSettings(context.GetContext());
		}
		private void ResetRetries() {
			attempt = 0;
			firstError = null;
			if (connection != null) {
				waitTime = RetryingRequestExecutor.GetRetryWaitTime( connection);
				maxRetries = RetryingRequestExecutor.GetMaxRetries( connection);
			} else {
				waitTime = 0x7d0;
				maxRetries = 4;
			}
		}
		/// <summary>
		/// Example with the fallbacks and a GetRowLimit of 0: attempts 1 to 3 each sleep 2000 ms,
		/// and after attempt 4 the loop ends and the first error is thrown as a 500 error. With a
		/// negative GetRowLimit, the sleeps are 2000, 4000 and 8000 ms.
		/// </summary>
		public override Object Invoke3(Object method, params Object[] args) {
			ResetRetries();
			do {
				FilterCondition failure;
				long progress = responseHandler.E();
				try {
					Object result = base.Invoke3(method, args);
					firstError = null;
					return result;
				} catch (System.Exception ex) {
					// An exception in which Ed finds RetryableErrorType is rethrown at once, as is
					// one with no FilterCondition.
					if (StringUtil2.Ed(ex, typeof(RetryableErrorType)) != null) {
						throw ErrorHelpers.l(ex);
					}
					failure = (FilterCondition) StringUtil2.Ed(ex, typeof(FilterCondition));
					if (failure == null) {
						throw ErrorHelpers.l( ex);
					}
					if (firstError == null) {
						firstError = failure;
					}
					CheckRetryable(failure);
					// When kkf is set on the handler, the failure is rethrown without further
					// retries.
					if (responseHandler.kkf) {
						throw failure;
					}
					// The recursive call runs ResetRetries, so the attempt count and first error
					// start over.
					if (responseHandler.E() > progress) { 
						return Invoke3(method, args);
					}
				}
				attempt++;
				if (IsRetryLimitReached()) {
					break;
				}
				// The wait from GetRowLimit replaces the current wait for this and later sleeps,
				// unless a later failure replaces it again.
				if (failure.GetRowLimit() > 0) {
					waitTime = failure.GetRowLimit();
				}
				
				// Test runs skip the sleep but still count attempts.
				if (!isTestRun) {
					System.Threading.Thread.Sleep(waitTime);
				}
				
				if (failure.GetRowLimit() < 0) {
					waitTime *= 2;
				}
				
				if (connection != null) {
					String message = MessageFormatter.r("Retrying the request attempt number [{0}] after finding error: {1}",
						new object[]{attempt, StringUtil2.wZ(failure)}
					);
					connection.O(message, 2, "INFO", "Connec");
				}
			} while(!IsRetryLimitReached());
			
			throw new MelmeTro.MIRORELException(@"500", StringUtil2.wZ(firstError));
		}
		private bool IsRetryLimitReached() {
			return attempt >= maxRetries;
		}
		private void CheckRetryable(FilterCondition failure) {
			String dataSource = ProviderInfo.dataSourceName;
			ConnectionType type = context.GetConnectionType();
	
			bool isTextFormat = StringUtil2.ET(new string[]{@"CSV", @"XML", @"JSON"}, dataSource, true);
			bool isLocalFile = type == ConnectionType.File;
			bool hasProgress = responseHandler.E() != 0L;

			if (isTextFormat && !isLocalFile && hasProgress) {
				throw new MIRORELException(@"500", StringUtil2.wZ(failure));
			}
			if (!isLocalFile && hasProgress && responseHandler.GetCookieValues() != null) {
				throw failure;
			}
		}
	}
}
