/*
 * Obtains an authentication cookie by running GetAuthCookieOperation with this object as its
 * callback. It then reads the cookie and its expiry from the first row that callback collected.
 * The connection setup code calls FetchAuthCookie, then copies AuthCookie and CookieExpires onto
 * the item and into persisted connection properties.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal class SharePointAuthCookieOperation : SharePointOperationBase, MIRORELCallback
  {
    public string AuthCookie;
    public string CookieExpires;
    /// <summary>
    /// Holds rows delivered through FireItem during the Call, and is cleared at the end of a
    /// successful fetch.
    /// </summary>
    private ItemList2 items = new ItemList2();

    /* Connects to the Sharepoint server and sets field 'authCookie' to the value of cookie returned by the server. */
    public void FetchAuthCookie(MIRORELContext context, MIRORELItem item1)
    {
      Connection = (IConnection)context.GetObject("connection");

      ((ScriptContext)context).Call(new GetAuthCookieOperation(), item1, this);

      try
      {
        if (items.D() > 0)
        {
          OAuthClient.Item outitem = (OAuthClient.Item)items.q(0);
          if (outitem.CountAttributeValues("cookie") > 0)
          {
            this.AuthCookie = outitem.GetValue("cookie");
          }
          if (outitem.CountAttributeValues("expires") > 0)
          {
            this.CookieExpires = outitem.GetValue("expires");
          }
          else
          {
            // When no expiry comes back, the default is one day ahead, as whole minutes since the
            // Unix epoch, which is the unit GetCookieSessionMode compares with its 30-minute
            // margin.
            long time = (long)TimeSpan.FromTicks(DateTime.UtcNow.AddDays(1).Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
            this.CookieExpires = time + "";
          }
        }
      }
      catch (System.Exception)
      {
        throw ResourceStrings.CreateException("SharePoint Exception", "Connection set property failed.");
      }

      items.Clear();
    }

    public void FireItem(MIRORELItem item)
    {
      OAuthClient.Item row = ((ItemWrapper)item).GetRecord();
      items.Add(row);
    }
  }
}
