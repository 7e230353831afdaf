/*
 * Fills a request item for a drive connection. Connection attributes go first, then OAuth 2
 * settings with one of two built-in client pairs, then provider options copied from the
 * connection, with fixed defaults where a property fails the Tk check. ConfigureDrive only fetches
 * the connection from the context and calls ConfigureDriveItem.
 */
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class DriveConnectionHelper
  {
    private static readonly string defaultClientId = "CKFyEjzp4Ic/0TrIXX4+UjElQGX+0JoKoOLGz76sCi//901XUgp3NhxBw52uoBmXSuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4=";
    private static readonly string defaultClientSecret = "kcowevQO3NhxB0Cb4JtJX2qr0lcZwmjc9Z93FA/pS+F=";

    public static void ConfigureDrive(MIRORELContext context, MIRORELItem item)
    {
      DriveConnectionHelper.ConfigureDriveItem((IDataConnection) context.GetObject("connection"), item);
    }

    public static void ConfigureDriveItem(IDataConnection connection, MIRORELItem item)
    {
      ProviderUtilities.ApplyConnectionAttributes(item, connection);
      // Items that set IsEvdeFenApp use the alternate client pair and its callback. All others
      // use the default pair.
      if (StringUtil2.kd(item.GetAttr("IsEvdeFenApp"), false))
      {
        item.SetAttr("UseEvdeFenCallback", "true");
        OAuthAttributes.ApplyOAuthV2Settings(connection, item, "Ojq3DuCe6yW9U/LtA4D3oT5jv9WrxuyJ6oHALCQiB3bmLUrdXgNE/fA1pdX6b79EBwAq5FPQvKViZroYRZ8GCai9LLmstL/L04XqVsOG9a1=", "HJjbO2iTB9vMQ4BaZNsjZ5ezYI56braN9TMBbC0MBt8=", (string) null);
      }
      else
        OAuthAttributes.ApplyOAuthV2Settings(connection, item, DriveConnectionHelper.defaultClientId, DriveConnectionHelper.defaultClientSecret, (string) null);
      // SupportsAllDrives is lower-cased, so TRUE arrives as true; when Tk holds for the property
      // it is set to false.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("SupportsAllDrives")))
        item.SetAttr("SupportsAllDrives", connection.GetConnectionProperty("SupportsAllDrives").ToLower());
      else
        item.SetAttr("SupportsAllDrives", "false");
      // The access token is copied only when Tk rejects it; unlike the options below it gets no
      // default value.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("oauthaccesstoken")))
        item.SetAttr("oauthaccesstoken", connection.GetConnectionProperty("oauthaccesstoken"));
      if (!StringUtil2.Tk(connection.GetConnectionProperty("OfflineTestsTcl")))
        item.SetAttr("OfflineTestsTcl", connection.GetConnectionProperty("OfflineTestsTcl"));
      else
        item.SetAttr("OfflineTestsTcl", "false");
      // Defaults used when Tk holds for the property: port 2000, 5 request retries and a
      // RetryWaitTime of 2, all stored as strings.
      if (!StringUtil2.Tk(connection.GetConnectionProperty("RandomTclServerPort")))
        item.SetAttr("RandomTclServerPort", connection.GetConnectionProperty("RandomTclServerPort"));
      else
        item.SetAttr("RandomTclServerPort", "2000");
      if (!StringUtil2.Tk(connection.GetConnectionProperty("MaximumRequestRetries")))
        item.SetAttr("MaximumRequestRetries", connection.GetConnectionProperty("MaximumRequestRetries"));
      else
        item.SetAttr("MaximumRequestRetries", "5");
      if (!StringUtil2.Tk(connection.GetConnectionProperty("RetryWaitTime")))
        item.SetAttr("RetryWaitTime", connection.GetConnectionProperty("RetryWaitTime"));
      else
        item.SetAttr("RetryWaitTime", "2");
      // skipChildren is copied with no check or default, so the item receives whatever the
      // connection returns for it.
      item.SetAttr("skipChildren", connection.GetConnectionProperty("skipChildren"));
    }
  }
}
