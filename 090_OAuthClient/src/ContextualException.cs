/*
 * Exceptions that keep a context label and a detail string joining context and message; the
 * subclass fixes the context to "Cluster" and the message to "No more channels." and requires an
 * inner cause.
 */
using System;
namespace OAuthClient
{
    internal class ContextualException : Exception
    {
        private string context;
        private string detail;
        public ContextualException(string context, string message) : base(message)
        {
            this.context = context;
            // A null context leaves the detail as " -- " followed by the message, never a null
            // prefix.
            this.detail = (context ?? "") + " -- " + message;
        }
        public ContextualException(string context, string message, Exception inner) : base(message, inner)
        {
            this.context = context;
            this.detail = (context ?? "") + " -- " + message;
        }
    }
    internal sealed class ChannelsExhaustedException : ContextualException
    {
        public ChannelsExhaustedException(Exception inner) : base("Cluster", "No more channels.", inner)
        {
        }
    }
}
