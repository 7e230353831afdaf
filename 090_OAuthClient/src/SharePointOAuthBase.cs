/*
 * Base for connection handlers that copy OAuth or SSO settings from a parent connection onto a
 * request item. HandleConnection runs Prepare, which stores the context, connection and item and
 * copies the parent's connection attributes. It then runs ApplyAuthSettings, which writes OAuth v2
 * or v1 endpoint attributes depending on Flow, then ApplySsoProperties for the Custom flow only,
 * and finally ReleaseConnection. Subclasses supply endpoint URLs, client credentials and Flow
 * through the protected fields, and every ApplyProperty overload ends in ApplyPropertyCore with
 * item values preferred.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal abstract partial class SharePointOAuthBase : IConnectionHandler
  {
    protected internal string AuthorizeUrl;
    protected internal string RequestTokenUrl;
    protected internal string AccessTokenUrl;
    protected internal string Scope;
    protected internal SharePointOAuthBase.OAuthFlow Flow;
    protected internal MIRORELContext Context;
    protected internal IDataConnection Connection;
    protected internal MIRORELItem Item;
    protected internal string ClientId;
    protected internal string ClientSecret;
    protected internal bool UseEvdeFenCallback;

    /// <summary>
    /// This callback URL is passed to the OAuth settings unless a subclass replaces it.
    /// </summary>
    protected internal string RedirectUrl = OAuthAttributes.DefaultCallbackUrl;
    public virtual void HandleConnection(MIRORELContext parentContext, IDataConnection parentConnection, MIRORELItem item)
    {
      this.Prepare(parentContext, parentConnection, item);

      this.ApplyAuthSettings();

      if (this.Flow == SharePointOAuthBase.OAuthFlow.Custom)
      {
        this.ApplySsoProperties();
      }

      this.ReleaseConnection();
    }

    public virtual void Prepare(MIRORELContext parentContext, IDataConnection parentConnection, MIRORELItem item)
    {
      this.Context = parentContext;
      this.Connection = parentConnection;
      Item = item;

      // Automatically set the parent's auth properties
      ProviderUtilities.ApplyConnectionAttributes(item, parentConnection);
    }

    // Used to get acess_token
    public virtual void ApplyAuthSettings()
    {
      // This attribute is written for every flow, including flows that set no OAuth endpoints
      // below.
      Item.SetAttr("useEvdeFenCallback", StringUtil2.Tc(this.UseEvdeFenCallback));
      if (Flow == SharePointOAuthBase.OAuthFlow.OAuth)
      {
        OAuthAttributes.ApplyOAuthV2Settings(Connection, Item, ClientId, ClientSecret, RedirectUrl);
        Item.SetAttr("access_token_url", AccessTokenUrl);
        Item.SetAttr("authorize_url", AuthorizeUrl);
      }
      else if (Flow == SharePointOAuthBase.OAuthFlow.OAuthAlt)
      {
        OAuthAttributes.ApplyOAuthV1Settings(Connection, Item, ClientId, ClientSecret, RedirectUrl);
        Item.SetAttr("authorize_url", AuthorizeUrl);
        Item.SetAttr("request_token_url", RequestTokenUrl);
        Item.SetAttr("access_token_url", AccessTokenUrl);
        Item.SetAttr("scope", Scope);
      }
    }

    // Used for SSO
    public virtual void ApplySsoProperties()
    {
      // Requirted to authenticate against SSO Providers
      ApplyProperty("usesso");
      ApplyProperty("SSOProvider");
      ApplyProperty("SSOLoginUrl");
      ApplyProperty("SSOUser");
      ApplyProperty("SSOPassword");

      // These are optional, but will be passed to the callback procedure if set
      try
      {
        // Keys and values parsed from the SSOProperties connection property are copied onto the
        // item as they are. Any exception while parsing or copying is swallowed, so these extras
        // stay optional.
        HeaderCollection properties = ProviderUtilities.ParseKeyValues(Connection.GetConnectionProperty("SSOProperties"));
        AttributeEnumerator enumerator = properties.E();
        while (enumerator.nwb())
        {
          string key = (string)enumerator.nwm();
          string val = (string)(properties.k(key));
          Item.SetAttr(key, val);
        }
      }
      catch (System.Exception)
      {
        // no properties set!
      }
    }

    public virtual void ReleaseConnection()
    {
      // NO OP
    }

    protected internal bool ApplyProperty(string name)
    {
      return this.ApplyProperty(name, false);
    }

    protected internal bool ApplyProperty(string name, string allowed)
    {
      return this.ApplyProperty(name, false, allowed);
    }

    protected internal bool ApplyProperty(string name, bool required)
    {
      return ApplyProperty(name, required, (string)null, false);
    }

    protected internal bool ApplyProperty(string name, bool required, string allowed)
    {
      return this.ApplyProperty(name, required, allowed, false);
    }

    protected internal bool ApplyProperty(string name, bool required, string allowed, bool trimSlash)
    {
      return this.ApplyProperty(name, required, allowed, trimSlash, (string)null);
    }

    protected internal bool ApplyProperty(string name, bool required, string allowed, bool trimSlash, string defaultValue)
    {
      return this.ApplyPropertyCore(name, required, allowed, trimSlash, defaultValue, true);
    }

    protected internal virtual bool ApplyPropertyCore(string name, bool req, string allowed, bool trimSlash, string defVal, bool preferItem)
    {
      bool isSet = true;

      if (!StringUtil2.Tk(Connection.GetConnectionProperty(name)))
      {
        // With preferItem set, a non-empty value already on the item wins over the connection's.
        // This holds only when the connection property is itself non-empty; otherwise the else
        // branch runs even if the item has a value.
        string val = (preferItem && !StringUtil2.Tk(Item.GetAttr(name))) ? Item.GetAttr(name) : Connection.GetConnectionProperty(name);
        val = NormalizeValue(val, trimSlash);
        ValidateAllowedValue(name, val, allowed);

        Item.SetAttr(MapPropertyName(name), val);
      }
      else
      {
        // A required property with neither a connection value nor a default raises error 500. A
        // non-empty default is written instead, and the method returns false only when nothing was
        // written.
        if (req && StringUtil2.Tk(defVal))
        {
          var code = "500";
          var s = "{0} connection property is required.";
          var args = new[] { name };
          throw ConnectionErrorFactory.E(code, s, args);
        }

        if (!StringUtil2.Tk(defVal))
        {
          Item.SetAttr(MapPropertyName(name), defVal);
        }
        else
        {
          isSet = false;
        }
      }
      return isSet;
    }

    protected internal virtual string NormalizeValue(string val, bool trimSlash)
    {
      if (!trimSlash)
      {
        return val;
      }

      // Removes one trailing slash only, so "a/b//" becomes "a/b/".
      if (val.EndsWith("/"))
      {
        return StringHelper.S(val, 0, val.Length - 1);
      }
      else
      {
        return val;
      }
    }

    /// <summary>
    /// Identity mapping; subclasses can override it to write a property under a different item
    /// attribute name.
    /// </summary>
    protected internal virtual string MapPropertyName(string name)
    {
      return name;
    }

    protected internal static void ValidateAllowedValue(string name, string value, string allowed)
    {
      if (allowed != null)
      {
        bool isValid = false;
        // The allowed parameter is a comma-separated list. For allowed "A,B", a value matching
        // neither entry raises error 500, and a null allowed list skips the check.
        foreach (string allowedValue in StringUtil2.LN(allowed, ","))
        {
          isValid = isValid || StringUtil2.kC(allowedValue, value);
        }

        if (!isValid)
        {
          var code = "500";
          var s = "The specified value: [{0}] is not valid for property: [{1}].";
          var args = new[] { value, name };
          throw ConnectionErrorFactory.E(code, s, args);
        }
      }
    }
  }
}
