/*
 * ResourceHolder releases its held resource on Flush and then forgets it. RetryingRequest runs the
 * job held in a JobContext's state against the context's target, using a stored row. It retries
 * when an ExecutionError is found, sleeping between attempts with a delay that either comes from
 * the error or doubles. Initialize supplies the connection, base delay and retry limit; without it
 * only one attempt is made. Transient provider errors instead get one immediate re-run outside the
 * retry loop.
 */
using System;

namespace SqlFunctions
{
    internal class ResourceHolder : IFlushable
    {
        public DisposableResource Resource;

        public void Flush()
        {
            if (this.Resource != null)
            {
                this.Resource.Release();
                // Cleared so a second Flush does not release the same resource again.
                this.Resource = null;
            }
        }
    }

    internal class RetryingRequest : IErrorReporter
    {

        private int attempt;

        private int retryDelay;

        private int maxRetries;
        /// <summary>
        /// Counts transient re-runs over this object's lifetime; Report never resets it, so after
        /// two of them transient errors take the ordinary error path.
        /// </summary>
        private int transientRetries;
        private string message;
        private DataRow2 row;
        private Exception lastError;
        protected internal ProviderConnection2 Connection;

        public RetryingRequest(string c, DataRow2 d) : base()
        {
            this.row = d;
            this.message = c;
            this.attempt = 0;
            this.transientRetries = 0;
            this.maxRetries = 1;
        }

        public void Report(IStateHolder c)
        {
            bool d = false;
            // Each Report starts its own count, and clearing lastError keeps an earlier call's
            // failure from being rethrown here.
            this.attempt = 0;
            this.lastError = null;
            ParallelPageProvider.JobContext e = (ParallelPageProvider.JobContext)c.GetState();
            // With the constructor default of one retry, a single ExecutionError ends the loop
            // after one sleep, and that error is rethrown below.
            while (this.attempt < this.maxRetries)
            {
                ExecutionError g = null;
                try
                {
                    this.ExecuteOperation(e);
                    this.attempt = 0;
                    // Success restores the connection's base delay, undoing any doubling from
                    // earlier failures.
                    this.retryDelay = RetryingRequestExecutor.GetRetryWaitMilliseconds(this.Connection);
                    d = true;
                    break;
                }
                catch (ExecutionError m)
                {
                    g = m;
                }
                catch (ProviderException j)
                {
                    Exception k = StringUtil2.FindInnerException(j, typeof(TransientError));
                    if (k != null && this.transientRetries < 2)
                    {
                        if (k is ExpiredTokenException)
                        {
                            RetryingDataAccess2 p = new RetryingDataAccess2(this.Connection, null);
                            p.Authenticate(ExecuteFlags.RefreshToken);
                        }
                        // This re-run is not inside the try, so any exception it throws leaves
                        // Report directly without further retries.
                        this.ExecuteOperation(e);
                        this.transientRetries = this.transientRetries + 1;
                        d = true;
                        break;
                    }
                    else
                    {
                        // Non-transient provider errors are retried only when an ExecutionError is
                        // wrapped inside them; otherwise the original exception propagates.
                        g = this.FindExecutionError(j);
                        if (g == null)
                        {
                            throw;
                        }
                    }
                }
                if (g != null)
                {
                    // A positive retry-after replaces the delay. RecordRetry doubles it only for a
                    // negative value, so zero keeps it. Example: with a delay of 1000 and
                    // retry-after -1, the wait is 1000 ms and the next one is 2000 ms.
                    if (g.GetRetryAfter() > 0)
                    {
                        this.retryDelay = g.GetRetryAfter();
                    }
                    System.Threading.Thread.Sleep(this.retryDelay);
                    this.RecordRetry(g);
                }
            }
            // Reached when every attempt failed with an ExecutionError; the last one is rethrown.
            if (!d && this.lastError != null)
            {
                throw this.lastError;
            }
        }

        public string GetMessage()
        {
            return this.message;
        }

        internal void Initialize(ProviderConnection2 c)
        {
            this.Connection = c;
            this.retryDelay = RetryingRequestExecutor.GetRetryWaitMilliseconds(this.Connection);
            this.maxRetries = RetryingRequestExecutor.GetMaxRetries(this.Connection);
        }

        private void ExecuteOperation(ParallelPageProvider.JobContext c)
        {
            // State that is an OperationBase runs as an API operation, a string is treated as a
            // script name, and anything else is rejected.
            if (c.State is OperationBase)
            {
                this.ExecuteApiOperation((OperationBase)c.State, c);
                return;
            }
            if (c.State is string)
            {
                this.ExecuteScript((string)c.State, c);
                return;
            }
            throw ErrorFactory2.CreateException("CoreException", "Unsupported operation.", new object[0]);
        }

        private void ExecuteApiOperation(OperationBase c, ParallelPageProvider.JobContext d)
        {
            d.Target.Execute(c, this.row);
        }

        private void ExecuteScript(string c, ParallelPageProvider.JobContext d)
        {
            SchemaLocation e = d.SchemaResolver.Resolve(c);
            if (e == null)
            {
                throw ErrorFactory2.CreateException("CoreException", "Unsupported operation.", new object[0]);
            }
            DataRow2 g = d.Target.CreateRow();
            ((MirorelItemAdapter)g).SetWritable(true);
            StringUtil2.CopyValues(this.row, g, false);
            ((MirorelItemAdapter)g).SetWritable(false);
            // With no inline content the resolved file path is executed directly. Otherwise the
            // content is parsed and run in the target's request context.
            if (StringUtil2.IsEmpty(e.Content))
            {
                d.Target.ExecuteFile(e.FilePath);
                return;
            }
            ScriptRunner k = new ScriptRunner((string)null);
            RequestContext j = ((OperationContext)d.Target).GetRequestContext();
            k.ParseScript(e.Directory, e.FileName, e.Content, null, null);
            k.Execute(j);
        }

        private void RecordRetry(ExecutionError c)
        {
            this.attempt = this.attempt + 1;
            if (c.GetRetryAfter() < 0)
            {
                // Only a negative retry-after grows the delay, so repeated such errors give waits
                // of d, 2d, 4d and so on.
                this.retryDelay = this.retryDelay * 2;
            }
            this.lastError = c;
            if (this.Connection != null)
            {
                this.Connection.LogMessage(LocalizedMessages2.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { this.attempt, StringUtil2.GetErrorMessage(c) }), 2, "INFO", "Connec");
            }
        }

        private ExecutionError FindExecutionError(ProviderException c)
        {
            // The search starts at the inner exception, so the provider exception itself is never
            // returned.
            for (Exception d = c.InnerException; d != null; d = d.InnerException)
            {
                if (d is ExecutionError)
                {
                    return (ExecutionError)d;
                }
            }
            return null;
        }
    }
}
