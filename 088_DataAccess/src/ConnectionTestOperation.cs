/*
 * Tests the connection by configuring the given settings and calling ListAccountsProcedure against
 * the management service; on success it writes one row with success set to true.
 */
using System;

namespace DataAccess {
    /*
     * Tests the connection by listing the accounts.
     */
    class ConnectionTestOperation : ProfileResolverBase, CacheHandlerBase
    {
        public void Execute(CacheContext context)
        {
            ConnectionSettings = context.GetInputItem();
            ConnectionConfigurator.Configure(context, ConnectionSettings);
            // The token check sits outside the try, so a missing token raises its own message
            // instead of being wrapped as Connection failed.
            if (StringUtil.IsNullOrEmpty(ConnectionSettings.GetValue("oauthaccesstoken")))
            {
                throw LocalizedErrorMessages.CreateException("TestConnectionException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", Array.Empty<object>());
            }

            try
            {
                ConnectionSettings.SetValue("service", "management");
                context.Invoke((CacheHandlerBase)new ListAccountsProcedure(), ConnectionSettings);
                context.SetOutputValue("success", "true");
                context.PushItem();
            }
            catch (Exception ex)
            {
                // Any failure during the listing is thrown again with only its message kept.
                throw LocalizedErrorMessages.CreateException("TestConnectionException", "Connection failed: {0}", new object[] { ex.Message });
            }
        }

        public string GetDescription()
        {
            return "";
        }
    }
}
