/*
 * Retries work that fails with retryable errors, in two forms. RetryingRequestExecutor wraps
 * another row source and repeats its start and fetch steps, sleeping between attempts. When
 * retries run out, it returns quietly and keeps the errors in GetRetryErrors. RetryProxyFactory's
 * invoker does the same around a delegate call and rethrows the last error. Both read the wait
 * time and retry limit from the connection property first, then the global config, then built-in
 * defaults of 2000 ms and 4 retries.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient
{
    internal class RetryingRequestExecutor : IRowSource
    {
        private IDataConnection connection;
        /// <summary>
        /// attempt counts retries since the last success and recoveryAttempts counts recovery
        /// errors. Both reset on success and are shared by the start and fetch steps.
        /// </summary>
        private int attempt;
        private int waitTime;
        private int maxRetries;
        private int recoveryAttempts;
        private IRowSource inner;
        /// <summary>
        /// Holds the errors from the retries of the current step; it is cleared when the step
        /// succeeds and kept when retries run out.
        /// </summary>
        private ItemList<FilterCondition> retryErrors;
        public RetryingRequestExecutor(IDataConnection connection, IRowSource inner)
        {
            this.connection = connection;
            this.inner = inner;
            this.retryErrors = new ItemList<FilterCondition>();
            this.attempt = 0;
            this.waitTime = RetryingRequestExecutor.GetRetryWaitTime(connection);
            this.maxRetries = RetryingRequestExecutor.GetMaxRetries(connection);
            this.recoveryAttempts = 0;
        }
        /// <summary>
        /// Loops until the inner start succeeds, an error is rethrown, retries run out or
        /// IsExhausted becomes true. A MIRORELException for which StringUtil2.Ed with
        /// RetryableErrorType returns an exception takes the recovery path. Otherwise a
        /// FilterCondition, thrown directly or found among its inner exceptions, is retried after a
        /// wait, and without one the error is rethrown. Other exception types are not caught.
        /// </summary>
        public void GetRowSourceName()
        {
            bool flag = false;
            while (!this.IsExhausted())
            {
                FilterCondition retryError = null;
                try
                {
                    this.inner.GetRowSourceName();
                    flag = true;
                    this.attempt = 0;
                    this.waitTime = RetryingRequestExecutor.GetRetryWaitTime(this.connection);
                    this.recoveryAttempts = 0;
                    break;
                }
                catch (FilterCondition ex)
                {
                    retryError = ex;
                }
                catch (MIRORELException ex)
                {
                    Exception exception = StringUtil2.Ed(ex, typeof(RetryableErrorType));
                    bool flag2 = false;
                    if (exception != null)
                    {
                        if (exception is WrapperException)
                        {
                            flag2 = true;
                            LoggingDataAccess recovery = this.FindLoggingAccess(this.connection);
                            if (recovery != null)
                            {
                                recovery.Xg();
                                recovery.i(AccessKind.qAg);
                            }
                        }
                        // This path has no sleep: the first such error repeats the start at once
                        // and the second is rethrown, so recoveryAttempts never passes 2 here.
                        this.recoveryAttempts++;
                        if (this.recoveryAttempts >= 2)
                        {
                            if (flag2)
                            {
                                // Rethrown as a new MIRORELException with only the code and
                                // message, so the inner exceptions of the original are not passed
                                // on.
                                throw new MIRORELException(ex.GetCode(), ex.GetMessage());
                            }
                            throw;
                        }
                    }
                    else
                    {
                        retryError = this.FindRetryError(ex);
                        if (retryError == null)
                        {
                            throw;
                        }
                    }
                }
                if (retryError != null)
                {
                    // With maxRetries 4, the step runs at most five times. Attempts 0 to 3 each
                    // wait and retry, and a fifth failure, at attempt 4, stores the error and
                    // leaves the loop without throwing.
                    if (this.attempt >= this.maxRetries)
                    {
                        this.retryErrors.Add(retryError);
                        break;
                    }
                    // A positive GetRowLimit() value replaces the wait. A negative value keeps the
                    // current wait and doubles it afterwards, and zero leaves it unchanged.
                    // Example: starting at 2000 with negative values, the waits are 2000, 4000,
                    // 8000 and 16000 ms.
                    if (retryError.GetRowLimit() > 0)
                    {
                        this.waitTime = retryError.GetRowLimit();
                    }
                    Thread.Sleep(this.waitTime);
                    if (retryError.GetRowLimit() < 0)
                    {
                        this.waitTime *= 2;
                    }
                    this.RecordRetry(retryError);
                }
            }
            // On success, earlier errors are dropped; when retries run out they stay, so the
            // caller can inspect them through GetRetryErrors.
            if (flag)
            {
                this.retryErrors.Clear();
            }
        }
        public void RunInner()
        {
            this.inner.GetRowSourceName();
        }
        /// <summary>
        /// Follows the same retry rules as GetRowSourceName. After a retry wait, the inner start
        /// runs again before the next fetch, and the result is null when retries run out.
        /// </summary>
        public ItemList<MIRORELItem> GetRowSourceItems()
        {
            bool flag = false;
            bool rerun = false;
            ItemList<MIRORELItem> result = null;
            while (!this.IsExhausted())
            {
                FilterCondition retryError = null;
                try
                {
                    if (rerun)
                    {
                        rerun = false;
                        this.RunInner();
                    }
                    result = this.inner.GetRowSourceItems();
                    flag = true;
                    this.attempt = 0;
                    this.recoveryAttempts = 0;
                    this.waitTime = RetryingRequestExecutor.GetRetryWaitTime(this.connection);
                    break;
                }
                catch (FilterCondition ex)
                {
                    retryError = ex;
                }
                catch (MIRORELException ex)
                {
                    Exception exception = StringUtil2.Ed(ex, typeof(RetryableErrorType));
                    if (exception != null)
                    {
                        if (exception is WrapperException)
                        {
                            LoggingDataAccess recovery = this.FindLoggingAccess(this.connection);
                            if (recovery != null)
                            {
                                recovery.Xg();
                                recovery.i(AccessKind.qAg);
                            }
                        }
                        // The inner start reruns at once, outside the try, so an error from it
                        // propagates immediately. Only then is the recovery counted, and a second
                        // recovery error rethrows the original exception unchanged, unlike the
                        // start step.
                        this.RunInner();
                        this.recoveryAttempts++;
                        if (this.recoveryAttempts >= 2)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        retryError = this.FindRetryError(ex);
                        if (retryError == null)
                        {
                            throw;
                        }
                    }
                }
                if (retryError != null)
                {
                    if (this.attempt >= this.maxRetries)
                    {
                        this.retryErrors.Add(retryError);
                        break;
                    }
                    if (retryError.GetRowLimit() > 0)
                    {
                        this.waitTime = retryError.GetRowLimit();
                    }
                    Thread.Sleep(this.waitTime);
                    if (retryError.GetRowLimit() < 0)
                    {
                        this.waitTime *= 2;
                    }
                    this.RecordRetry(retryError);
                    rerun = true;
                }
            }
            if (flag)
            {
                this.retryErrors.Clear();
            }
            return result;
        }
        public ItemList<FilterCondition> GetRetryErrors()
        {
            return this.retryErrors;
        }
        private bool IsExhausted()
        {
            return this.recoveryAttempts > 2 || this.attempt > this.maxRetries;
        }
        /// <summary>
        /// Counts the attempt before logging it, so the first retry is logged as number 1. The log
        /// entry is written only when the connection is also an IConnection.
        /// </summary>
        private void RecordRetry(FilterCondition retryError)
        {
            this.attempt++;
            this.retryErrors.Add(retryError);
            if (this.connection is IConnection)
            {
                ((IConnection)this.connection).ExecuteWithArgs(2, LogCategory.InfoConnect, MessageFormatter.r("Retrying the request attempt number [{0}] after finding error: {1}", new object[]{
                    this.attempt,
                    StringUtil2.wZ(retryError)
                }), new object[0]);
            }
        }
        /// <summary>
        /// A property that kW turns into a negative number, or that makes it throw a
        /// MIRORELException, falls back to the global RetryWaitTime. A negative global value falls
        /// back to 2000.
        /// </summary>
        public static int GetRetryWaitTime(IDataConnection connection)
        {
            int result;
            int num = 0;
            try
            {
                num = StringUtil2.kW(connection.GetConnectionProperty("RetryWaitTime"), -1);
            }
            catch (MIRORELException)
            {
                num = -1;
            }
            if (num > -1)
            {
                result = num;
            }
            else if (DataAccessFactory.GlobalConfig.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1)
            {
                result = DataAccessFactory.GlobalConfig.GetConfigAsInteger(DbOptions.RetryWaitTime);
            }
            else
            {
                result = 2000;
            }
            return result;
        }
        /// <summary>
        /// Uses the same lookup order as GetRetryWaitTime for MaximumRequestRetries, with 4 as the
        /// default; a value of 0 allows no retries at all.
        /// </summary>
        public static int GetMaxRetries(IDataConnection connection)
        {
            int result;
            int num = 0;
            try
            {
                num = StringUtil2.kW(connection.GetConnectionProperty("MaximumRequestRetries"), -1);
            }
            catch (MIRORELException)
            {
                num = -1;
            }
            if (num > -1)
            {
                result = num;
            }
            else if (DataAccessFactory.GlobalConfig.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1)
            {
                result = DataAccessFactory.GlobalConfig.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
            }
            else
            {
                result = 4;
            }
            return result;
        }
        /// <summary>
        /// Walks the inner exception chain, skipping the exception itself, and returns the first
        /// FilterCondition, or null when none is found.
        /// </summary>
        private FilterCondition FindRetryError(MIRORELException error)
        {
            for (Exception innerException = error.InnerException; innerException != null; innerException = innerException.InnerException)
            {
                if (innerException is FilterCondition)
                {
                    return (FilterCondition)innerException;
                }
            }
            return null;
        }
        /// <summary>
        /// Follows the data access chain from GetDataAccess through GetNext and returns the first
        /// LoggingDataAccess. A connection that is not an IConnection gives null.
        /// </summary>
        private LoggingDataAccess FindLoggingAccess(IDataConnection connection)
        {
            if (!(connection is IConnection))
            {
                return null;
            }
            for (IDataAccess next = ((IConnection)connection).GetDataAccess(); next != null; next = next.GetNext())
            {
                if (next is LoggingDataAccess)
                {
                    return (LoggingDataAccess)next;
                }
            }
            return null;
        }
    }
    internal class RetryProxyFactory : ProxyFactoryBase
    {
        /// <summary>
        /// A retrying invoker is created only when N is a RetryPolicy; N is then passed both as the
        /// target and as the policy. Otherwise iwx is cleared.
        /// </summary>
        public override void CreateInvoker()
        {
            if (this.N is RetryPolicy)
            {
                this.iwx = new RetryProxyFactory.RetryingDelegateInvoker(this.N, (RetryPolicy)this.N, this.a);
                return;
            }
            this.iwx = null;
        }
        internal sealed class RetryingDelegateInvoker : DelegateInvokerBase
        {
            private int defaultWaitTime;
            private int maxRetries;
            private IDataAccess target;
            private RetryPolicy policy;
            private IDataConnection connection;
            public RetryingDelegateInvoker(IDataAccess target, RetryPolicy policy, IDataConnection connection)
            {
                this.target = target;
                this.policy = policy;
                this.connection = connection;
                this.defaultWaitTime = RetryingRequestExecutor.GetRetryWaitTime(connection);
                this.maxRetries = RetryingRequestExecutor.GetMaxRetries(connection);
            }
            /// <summary>
            /// num counts invocations and num2 is the wait. num2 starts at the configured time and
            /// changes only when a FilterCondition carries a positive GetRowLimit(); there is no
            /// doubling here. With maxRetries 4, the fifth failed invocation stops the loop.
            /// </summary>
            public override object InvokeWithRetry(Delegate method, object[] args)
            {
                object result = null;
                int num = 0;
                int num2 = this.defaultWaitTime;
                Exception ex = null;
                for (;;)
                {
                    try
                    {
                        num++;
                        // DynamicInvoke wraps an exception thrown by the method in a
                        // TargetInvocationException, which is why the inner exception is the one
                        // rethrown.
                        result = method.DynamicInvoke(args);
                        ex = null;
                    }
                    catch (Exception ex2)
                    {
                        // Stops when the retry limit is passed or when both StringUtil2.Em checks
                        // return false, handing the error to policy.P before leaving the loop.
                        if (num > this.maxRetries || (!StringUtil2.Em(ex2, typeof(FilterCondition)) && !StringUtil2.Em(ex2, typeof(RetryableErrorType))))
                        {
                            if (ex2.InnerException != null)
                            {
                                this.policy.P(ex2.InnerException);
                                ex = ex2.InnerException;
                            }
                            else
                            {
                                this.policy.P(ex2);
                                ex = ex2;
                            }
                            break;
                        }
                        // A FilterCondition found with StringUtil2.Ed takes precedence over a
                        // RetryableErrorType when choosing the error that sets the wait, is logged
                        // and is passed to policy.s.
                        Exception exception = StringUtil2.Ed(ex2, typeof(FilterCondition));
                        if (exception != null)
                        {
                            if (((FilterCondition)exception).GetRowLimit() > 0)
                            {
                                num2 = ((FilterCondition)exception).GetRowLimit();
                            }
                        }
                        else
                        {
                            exception = StringUtil2.Ed(ex2, typeof(RetryableErrorType));
                        }
                        if (exception == null)
                        {
                            this.policy.P(ex2);
                            break;
                        }
                        if (this.connection.GetLogger() != null)
                        {
                            this.connection.GetLogger().Log(1, LogCategory.Unspecified.WithMessage("Core"), MessageFormatter.r("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
                            {
                                num,
                                StringUtil2.wZ(exception)
                            }), new object[0]);
                        }
                        Thread.Sleep(num2);
                        // After the wait, policy.s decides whether to try again. When it returns
                        // false, the loop ends and the unwrapped error is thrown without a call to
                        // policy.P.
                        if (!this.policy.s(exception))
                        {
                            if (ex2.InnerException != null)
                            {
                                ex = ex2.InnerException;
                            }
                            else
                            {
                                ex = ex2;
                            }
                            break;
                        }
                        continue;
                    }
                    // Reached only after a successful call.
                    break;
                }
                if (ex != null)
                {
                    throw ex;
                }
                return result;
            }
        }
    }
}
