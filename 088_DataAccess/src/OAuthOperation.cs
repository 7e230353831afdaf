/*
 * Runs one of two OAuth operations, chosen by the Operation input, and passes this object as the
 * page handler, so each returned item is stored as auth tokens and written as a row.
 */
using System;

namespace DataAccess {
    /*
     * Runs the OAuth access token or authorization URL request.
     */
    partial class OAuthOperation : CacheHandlerBase, IPageHandler
    {
        protected internal CacheContext request;
        protected internal string operation;

        public string GetDescription()
        {
            return "";
        }

        public void Execute(CacheContext context)
        {
            operation = "";
            this.request = context;
            ConnectionProperties2 input = context.GetInputItem();
            // Defaults are copied into the input item before the operation name is read.
            input.CopyFrom(context.GetDefaultItem());
            operation = context.GetInputValue("Operation");

            CacheHandlerBase handler;
            if (operation.Equals("googleauthGetOAuthAccessToken"))
            {
                handler = new GoogleCertProcedure();
            }
            else if (operation.Equals("googleauthGetOAuthAuthorizationURL"))
            {
                handler = new GoogleAuthorizationUrlBuilder();
            }
            else
            {
                // Any other operation name fails before anything is configured or sent.
                throw LocalizedErrorMessages.CreateException("OAuthException", "Unknown operation: {0}", new object[] { operation });
            }

            PrepareRequest(context, input);
            OAuthSettings2.NormalizeAuthParameters(input);
            try
            {
                // request must already be set here, because HandleItem pushes rows through it.
                context.InvokeWithPaging(handler, input, (IPageHandler)this);
            }
            catch (ProviderException ex)
            {
                // A 401 in the message text is turned into a credentials message; other provider
                // errors are thrown again unchanged.
                if (ex.GetMessageText().Contains("401 Unauthorized"))
                {
                    throw LocalizedErrorMessages.CreateException("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.", Array.Empty<object>());
                }
                throw;
            }
        }

        /* store the returned tokens and emit the row */
        public void HandleItem(ConnectionProperties2 item)
        {
            OAuthSettings2.ImportAuthTokens(item);
            this.request.PushItem();
        }

        /// <summary>
        /// Virtual, so a subclass can change how the input is configured before the call.
        /// </summary>
        protected internal virtual void PrepareRequest(CacheContext context, ConnectionProperties2 input)
        {
            ConnectionConfigurator.Configure(context, input);
        }
    }
}
