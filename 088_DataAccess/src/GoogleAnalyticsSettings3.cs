/*
 * Keeps forty-five connection options as properties inherited from SyncStore, and translates
 * between three spellings of each option name: a spaced display name such as "Max Rows", a compact
 * name such as "MaxRows", and a lowercase compact key such as "maxrows". Run fills every property
 * with its default, and Contains restores the default of one option named by its display form.
 * TryGetValue and TrySetValue read and write values by lowercase key, while GetValue and Remove
 * accept either of the other two forms. Attach copies each property as text into a ColumnIndex,
 * skipping options the map already holds. Every lookup is a chain of NameComparer tests, one per
 * option, and the first match wins.
 */
using System;
using System.Collections.Generic;

namespace DataAccess {
  /// <summary>
  /// The properties written here (Title, Description, Owner and so on) are inherited, and their
  /// names do not match the options they hold, so the pairing must be read from the branches below;
  /// for example "Firewall Server" lives in Password and "Max Rows" lives in Weight. Adding an
  /// option means adding a branch to Run, Contains, GetNames, Remove, TryGetValue, TrySetValue,
  /// GetValue and Attach so that all eight agree.
  /// </summary>
  internal sealed class GoogleAnalyticsSettings3 : SyncStore {
    /// <summary>
    /// Resets every option to its default by plain assignment, in the same order GetNames lists
    /// them. Nothing is read first, so any value stored earlier through TrySetValue is lost. Each
    /// default here equals the one Contains restores for the same option, so Contains resets a
    /// single option and Run resets them all.
    /// </summary>
    public override void Run() { 
      Title = "V4";
      // "Api Version" starts as "V4" in Title and "Auth Scheme" starts as "Auto" in Description.
      this.Description = "Auto";
      Owner = "";
      // "Default Filter" starts as the literal text EndDate='Today', quotes included; it is stored
      // as a string and passed on unchanged by Attach.
      Host = "EndDate='Today'";
      Account = "";
      // "Firewall Port" defaults to 0 and is the first of the integer options; TrySetValue
      // converts these with Convert.ToInt32 and Attach writes them with int.ToString, so 0 becomes
      // "0".
      Attempts = 0;
      Password = "";
      Endpoint = "NONE";
      Scope = "";
      // Boolean defaults: "Ignore Permissions Exception" starts false in IsEnabled, while "Include
      // Empty Rows" starts true in IsVisible on the next line. Attach writes them as "False" and
      // "True", the capitalised forms bool.ToString produces.
      this.IsEnabled = false;
      IsVisible = true;
      Label = "";
      Version = "";
      // "Max Rows" defaults to -1 in Weight; Attach turns it into the string "-1".
      this.Weight = -1;
      this.Route = "";
      Checksum = "";
      Comment = "";
      Tag = "";
      // "OAuth JWT Cert Subject" defaults to "*" in Alias and "OAuth JWT Cert Type" to
      // "GOOGLEJSONBLOB" in Locale.
      Alias = "*";
      Locale = "GOOGLEJSONBLOB";
      this.Format = "";
      Encoding = "";
      Template = "";
      // "Pagesize" defaults to 10000 in Limit. Because the value is an int, TrySetValue accepts
      // anything Convert.ToInt32 can turn into one, for example the string "500", or the double
      // 499.6, which rounds to 500.
      this.Limit = 10000;
      Filter = "";
      Pattern = "";
      this.Query = "BASIC";
      IsReadOnly = true;
      Token = "";
      Secret = "";
      // "Proxy Port" defaults to 80 in Window; a few lines on, "Timeout" defaults to 60 in
      // Counter.
      Window = 80;
      Source = "";
      Target = "AUTO";
      this.Payload = "";
      this.Context = "";
      // "Report Type" defaults to "RealtimeReports" in Tenant, "Sampling Level" to "DEFAULT" in
      // Destination and "Schema" to "GoogleAnalytics4" in Channel.
      Tenant = "RealtimeReports";
      this.Destination = "DEFAULT";
      this.Channel = "GoogleAnalytics4";
      Handle = "";
      // "Support Enhanced SQL" is held in IsConnected and defaults to true; "Use Resource Quotas"
      // is held in IsDirty and defaults to false.
      IsConnected = true;
      Session = "";
      Counter = 60;
      Cursor = "";
      IsDirty = false;
      Marker = "";

    }
    /// <summary>
    /// Returns whether name is a known display name and, as a side effect, assigns that option's
    /// default (the same value Run uses) before returning true. Otherwise it changes nothing and
    /// returns false. Only the spaced display form is tested, so whether a compact name such as
    /// "MaxRows" matches depends on how NameComparer treats spaces. Calling it on a known name
    /// discards any value stored earlier for that option.
    /// </summary>
    public override bool Contains(string name) { 
      // The tests run top to bottom and the first match wins. Each display name appears once in
      // this chain, so order affects only how many comparisons are made; "Views", for example, is
      // found after forty-four failed tests.
      if (NameComparer.Compare(name, "Api Version") == 0) { 
        Title = "V4";
        return true;
      }
      if (NameComparer.Compare(name, "Auth Scheme") == 0) { 
        this.Description = "Auto";
        return true;
      }
      if (NameComparer.Compare(name, "Browsable Schemas") == 0) { 
        Owner = "";
        return true;
      }
      if (NameComparer.Compare(name, "Default Filter") == 0) { 
        Host = "EndDate='Today'";
        return true;
      }
      if (NameComparer.Compare(name, "Firewall Password") == 0) { 
        Account = "";
        return true;
      }
      if (NameComparer.Compare(name, "Firewall Port") == 0) { 
        Attempts = 0;
        return true;
      }
      if (NameComparer.Compare(name, "Firewall Server") == 0) { 
        Password = "";
        return true;
      }
      if (NameComparer.Compare(name, "Firewall Type") == 0) { 
        Endpoint = "NONE";
        return true;
      }
      if (NameComparer.Compare(name, "Firewall User") == 0) { 
        Scope = "";
        return true;
      }
      if (NameComparer.Compare(name, "Ignore Permissions Exception") == 0) { 
        this.IsEnabled = false;
        return true;
      }
      if (NameComparer.Compare(name, "Include Empty Rows") == 0) { 
        IsVisible = true;
        return true;
      }
      if (NameComparer.Compare(name, "Location") == 0) { 
        Label = "";
        return true;
      }
      if (NameComparer.Compare(name, "Log Modules") == 0) { 
        Version = "";
        return true;
      }
      // Example: Contains("Max Rows") sets Weight back to -1 and returns true, whatever
      // TrySetValue("maxrows", 250) had stored before.
      if (NameComparer.Compare(name, "Max Rows") == 0) { 
        this.Weight = -1;
        return true;
      }
      if (NameComparer.Compare(name, "OAuth Client Id") == 0) { 
        this.Route = "";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth Client Secret") == 0) { 
        Checksum = "";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Cert") == 0) { 
        Comment = "";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Cert Password") == 0) { 
        Tag = "";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Cert Subject") == 0) { 
        Alias = "*";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Cert Type") == 0) { 
        Locale = "GOOGLEJSONBLOB";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Issuer") == 0) { 
        this.Format = "";
        return true;
      }
      if (NameComparer.Compare(name, "OAuth JWT Subject") == 0) { 
        Encoding = "";
        return true;
      }
      if (NameComparer.Compare(name, "Other") == 0) { 
        Template = "";
        return true;
      }
      if (NameComparer.Compare(name, "Pagesize") == 0) { 
        this.Limit = 10000;
        return true;
      }
      if (NameComparer.Compare(name, "Profile") == 0) { 
        Filter = "";
        return true;
      }
      if (NameComparer.Compare(name, "Property Id") == 0) { 
        Pattern = "";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Auth Scheme") == 0) { 
        this.Query = "BASIC";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Auto Detect") == 0) { 
        IsReadOnly = true;
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Exceptions") == 0) { 
        Token = "";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Password") == 0) { 
        Secret = "";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Port") == 0) { 
        Window = 80;
        return true;
      }
      if (NameComparer.Compare(name, "Proxy Server") == 0) { 
        Source = "";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy SSL Type") == 0) { 
        Target = "AUTO";
        return true;
      }
      if (NameComparer.Compare(name, "Proxy User") == 0) { 
        this.Payload = "";
        return true;
      }
      if (NameComparer.Compare(name, "Pseudo Columns") == 0) { 
        this.Context = "";
        return true;
      }
      if (NameComparer.Compare(name, "Report Type") == 0) { 
        Tenant = "RealtimeReports";
        return true;
      }
      // "Sampling Level" resets to "DEFAULT" in Destination, the same literal Run assigns.
      if (NameComparer.Compare(name, "Sampling Level") == 0) { 
        this.Destination = "DEFAULT";
        return true;
      }
      if (NameComparer.Compare(name, "Schema") == 0) { 
        this.Channel = "GoogleAnalytics4";
        return true;
      }
      if (NameComparer.Compare(name, "SSL Server Cert") == 0) { 
        Handle = "";
        return true;
      }
      if (NameComparer.Compare(name, "Support Enhanced SQL") == 0) { 
        IsConnected = true;
        return true;
      }
      // Tables, User Defined Views and Views are all string options that reset to an empty string,
      // in Session, Cursor and Marker respectively.
      if (NameComparer.Compare(name, "Tables") == 0) { 
        Session = "";
        return true;
      }
      if (NameComparer.Compare(name, "Timeout") == 0) { 
        Counter = 60;
        return true;
      }
      if (NameComparer.Compare(name, "User Defined Views") == 0) { 
        Cursor = "";
        return true;
      }
      if (NameComparer.Compare(name, "Use Resource Quotas") == 0) { 
        IsDirty = false;
        return true;
      }
      if (NameComparer.Compare(name, "Views") == 0) { 
        Marker = "";
        return true;
      }
      // Reached when no display name compares equal under NameComparer; no property is touched on
      // this path.
      return false;
    }
    /// <summary>
    /// Builds a new list on each call, so callers may modify it without affecting this object. It
    /// holds the forty-five spaced display names in the order used throughout, which are the forms
    /// Contains recognises and GetValue returns.
    /// </summary>
    public override List<string> GetNames() {
      return new List<string> { "Api Version" , "Auth Scheme" , "Browsable Schemas" , "Default Filter" , "Firewall Password" , "Firewall Port" , "Firewall Server" , "Firewall Type" , "Firewall User" , "Ignore Permissions Exception" , "Include Empty Rows" , "Location" , "Log Modules" , "Max Rows" , "OAuth Client Id" , "OAuth Client Secret" , "OAuth JWT Cert" , "OAuth JWT Cert Password" , "OAuth JWT Cert Subject" , "OAuth JWT Cert Type" , "OAuth JWT Issuer" , "OAuth JWT Subject" , "Other" , "Pagesize" , "Profile" , "Property Id" , "Proxy Auth Scheme" , "Proxy Auto Detect" , "Proxy Exceptions" , "Proxy Password" , "Proxy Port" , "Proxy Server" , "Proxy SSL Type" , "Proxy User" , "Pseudo Columns" , "Report Type" , "Sampling Level" , "Schema" , "SSL Server Cert" , "Support Enhanced SQL" , "Tables" , "Timeout" , "User Defined Views" , "Use Resource Quotas" , "Views" };
    }
    /// <summary>
    /// Tests each option under both its compact and its spaced name and returns true on the first
    /// match, false otherwise. No branch changes a property or any other state, so the result only
    /// reports whether the name is known.
    /// </summary>
    public override bool Remove(string name) {
      // Example: "ApiVersion" matches the first test and "Api Version" the second, and either
      // returns true; "apiversion" matches only if NameComparer ignores case.
      if (NameComparer.Compare(name, "ApiVersion") == 0 || NameComparer.Compare(name, "Api Version") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "AuthScheme") == 0 || NameComparer.Compare(name, "Auth Scheme") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "BrowsableSchemas") == 0 || NameComparer.Compare(name, "Browsable Schemas") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "DefaultFilter") == 0 || NameComparer.Compare(name, "Default Filter") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "FirewallPassword") == 0 || NameComparer.Compare(name, "Firewall Password") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "FirewallPort") == 0 || NameComparer.Compare(name, "Firewall Port") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "FirewallServer") == 0 || NameComparer.Compare(name, "Firewall Server") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "FirewallType") == 0 || NameComparer.Compare(name, "Firewall Type") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "FirewallUser") == 0 || NameComparer.Compare(name, "Firewall User") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "IgnorePermissionsException") == 0 || NameComparer.Compare(name, "Ignore Permissions Exception") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "IncludeEmptyRows") == 0 || NameComparer.Compare(name, "Include Empty Rows") == 0) {
        return true;
      }
      // Both sides of the test use "Location" because its compact and spaced spellings are the
      // same.
      if (NameComparer.Compare(name, "Location") == 0 || NameComparer.Compare(name, "Location") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "LogModules") == 0 || NameComparer.Compare(name, "Log Modules") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "MaxRows") == 0 || NameComparer.Compare(name, "Max Rows") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthClientId") == 0 || NameComparer.Compare(name, "OAuth Client Id") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthClientSecret") == 0 || NameComparer.Compare(name, "OAuth Client Secret") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTCert") == 0 || NameComparer.Compare(name, "OAuth JWT Cert") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTCertPassword") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Password") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTCertSubject") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTCertType") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTIssuer") == 0 || NameComparer.Compare(name, "OAuth JWT Issuer") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "OAuthJWTSubject") == 0 || NameComparer.Compare(name, "OAuth JWT Subject") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Other") == 0 || NameComparer.Compare(name, "Other") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Pagesize") == 0 || NameComparer.Compare(name, "Pagesize") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Profile") == 0 || NameComparer.Compare(name, "Profile") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "PropertyId") == 0 || NameComparer.Compare(name, "Property Id") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyAuthScheme") == 0 || NameComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyAutoDetect") == 0 || NameComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyExceptions") == 0 || NameComparer.Compare(name, "Proxy Exceptions") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyPassword") == 0 || NameComparer.Compare(name, "Proxy Password") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyPort") == 0 || NameComparer.Compare(name, "Proxy Port") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyServer") == 0 || NameComparer.Compare(name, "Proxy Server") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxySSLType") == 0 || NameComparer.Compare(name, "Proxy SSL Type") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ProxyUser") == 0 || NameComparer.Compare(name, "Proxy User") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "PseudoColumns") == 0 || NameComparer.Compare(name, "Pseudo Columns") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "ReportType") == 0 || NameComparer.Compare(name, "Report Type") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "SamplingLevel") == 0 || NameComparer.Compare(name, "Sampling Level") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Schema") == 0 || NameComparer.Compare(name, "Schema") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "SSLServerCert") == 0 || NameComparer.Compare(name, "SSL Server Cert") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "SupportEnhancedSQL") == 0 || NameComparer.Compare(name, "Support Enhanced SQL") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Tables") == 0 || NameComparer.Compare(name, "Tables") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Timeout") == 0 || NameComparer.Compare(name, "Timeout") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "UserDefinedViews") == 0 || NameComparer.Compare(name, "User Defined Views") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "UseResourceQuotas") == 0 || NameComparer.Compare(name, "Use Resource Quotas") == 0) {
        return true;
      }
      if (NameComparer.Compare(name, "Views") == 0 || NameComparer.Compare(name, "Views") == 0) {
        return true;
      }
      // False is returned for any name outside the forty-five options in either spelling.
      return false;
    }
    /// <summary>
    /// Finds an option by its lowercase compact key and boxes the stored property into value:
    /// strings as string, ports, counts and sizes as int, and flags as bool. A caller reading
    /// "pagesize" after Run therefore gets the int 10000, not the string "10000".
    /// </summary>
    public override bool TryGetValue(string name, out object value) {
      // value is cleared first because C# requires every out parameter to be assigned, and so an
      // unknown name yields null together with a false result.
      value = null;
      // Keys here are lowercase with no spaces, unlike the spaced forms used by Contains and
      // GetNames; "Api Version" matches only if NameComparer ignores both case and spaces.
      if (NameComparer.Compare(name, "apiversion") == 0) {
        value = Title;
        return true;
      }
      if (NameComparer.Compare(name, "authscheme") == 0) {
        value = this.Description;
        return true;
      }
      if (NameComparer.Compare(name, "browsableschemas") == 0) {
        value = Owner;
        return true;
      }
      if (NameComparer.Compare(name, "defaultfilter") == 0) {
        value = Host;
        return true;
      }
      if (NameComparer.Compare(name, "firewallpassword") == 0) {
        value = Account;
        return true;
      }
      if (NameComparer.Compare(name, "firewallport") == 0) {
        value = Attempts;
        return true;
      }
      if (NameComparer.Compare(name, "firewallserver") == 0) {
        value = Password;
        return true;
      }
      if (NameComparer.Compare(name, "firewalltype") == 0) {
        value = Endpoint;
        return true;
      }
      if (NameComparer.Compare(name, "firewalluser") == 0) {
        value = Scope;
        return true;
      }
      if (NameComparer.Compare(name, "ignorepermissionsexception") == 0) {
        value = this.IsEnabled;
        return true;
      }
      if (NameComparer.Compare(name, "includeemptyrows") == 0) {
        value = IsVisible;
        return true;
      }
      if (NameComparer.Compare(name, "location") == 0) {
        value = Label;
        return true;
      }
      if (NameComparer.Compare(name, "logmodules") == 0) {
        value = Version;
        return true;
      }
      if (NameComparer.Compare(name, "maxrows") == 0) {
        // "maxrows" reads Weight, which Run set to -1, so the boxed value is the int -1.
        value = this.Weight;
        return true;
      }
      if (NameComparer.Compare(name, "oauthclientid") == 0) {
        value = this.Route;
        return true;
      }
      if (NameComparer.Compare(name, "oauthclientsecret") == 0) {
        value = Checksum;
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcert") == 0) {
        value = Comment;
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcertpassword") == 0) {
        value = Tag;
        return true;
      }
      // "oauthjwtcertsubject" reads Alias, which is "*" after Run.
      if (NameComparer.Compare(name, "oauthjwtcertsubject") == 0) {
        value = Alias;
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcerttype") == 0) {
        value = Locale;
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtissuer") == 0) {
        value = this.Format;
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtsubject") == 0) {
        value = Encoding;
        return true;
      }
      if (NameComparer.Compare(name, "other") == 0) {
        value = Template;
        return true;
      }
      if (NameComparer.Compare(name, "pagesize") == 0) {
        value = this.Limit;
        return true;
      }
      if (NameComparer.Compare(name, "profile") == 0) {
        value = Filter;
        return true;
      }
      if (NameComparer.Compare(name, "propertyid") == 0) {
        value = Pattern;
        return true;
      }
      if (NameComparer.Compare(name, "proxyauthscheme") == 0) {
        value = this.Query;
        return true;
      }
      if (NameComparer.Compare(name, "proxyautodetect") == 0) {
        value = IsReadOnly;
        return true;
      }
      if (NameComparer.Compare(name, "proxyexceptions") == 0) {
        value = Token;
        return true;
      }
      if (NameComparer.Compare(name, "proxypassword") == 0) {
        value = Secret;
        return true;
      }
      if (NameComparer.Compare(name, "proxyport") == 0) {
        value = Window;
        return true;
      }
      if (NameComparer.Compare(name, "proxyserver") == 0) {
        value = Source;
        return true;
      }
      if (NameComparer.Compare(name, "proxyssltype") == 0) {
        value = Target;
        return true;
      }
      if (NameComparer.Compare(name, "proxyuser") == 0) {
        value = this.Payload;
        return true;
      }
      if (NameComparer.Compare(name, "pseudocolumns") == 0) {
        value = this.Context;
        return true;
      }
      if (NameComparer.Compare(name, "reporttype") == 0) {
        value = Tenant;
        return true;
      }
      // "samplinglevel" reads Destination; "schema" further down reads Channel.
      if (NameComparer.Compare(name, "samplinglevel") == 0) {
        value = this.Destination;
        return true;
      }
      if (NameComparer.Compare(name, "schema") == 0) {
        value = this.Channel;
        return true;
      }
      if (NameComparer.Compare(name, "sslservercert") == 0) {
        value = Handle;
        return true;
      }
      if (NameComparer.Compare(name, "supportenhancedsql") == 0) {
        value = IsConnected;
        return true;
      }
      // "tables" reads Session and "timeout" reads Counter; after Run the latter is boxed as the
      // int 60.
      if (NameComparer.Compare(name, "tables") == 0) {
        value = Session;
        return true;
      }
      if (NameComparer.Compare(name, "timeout") == 0) {
        value = Counter;
        return true;
      }
      if (NameComparer.Compare(name, "userdefinedviews") == 0) {
        value = Cursor;
        return true;
      }
      if (NameComparer.Compare(name, "useresourcequotas") == 0) {
        value = IsDirty;
        return true;
      }
      if (NameComparer.Compare(name, "views") == 0) {
        value = Marker;
        return true;
      }
      // No key matched, so value stays null.
      return false;
    }
    /// <summary>
    /// Mirror of TryGetValue for writes: finds the option by lowercase compact key, converts value
    /// to the property's type with System.Convert and returns true. An unknown key returns false
    /// and leaves every property as it was. Conversion errors are not caught, so a FormatException,
    /// InvalidCastException or OverflowException from Convert reaches the caller, and because
    /// conversion happens before assignment, no property has changed by then.
    /// </summary>
    public override bool TrySetValue(string name, object value) {
      if (NameComparer.Compare(name, "apiversion") == 0) {
        // Convert.ToString stores a null value as an empty string; any other object is stored in
        // its string form, so the int 5 becomes "5".
        Title = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "authscheme") == 0) {
        this.Description = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "browsableschemas") == 0) {
        Owner = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "defaultfilter") == 0) {
        Host = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "firewallpassword") == 0) {
        Account = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "firewallport") == 0) {
        // Convert.ToInt32 gives 0 for null and parses strings such as "8080". It rounds fractional
        // numbers to the nearest integer, with ties going to the even one (2.5 becomes 2), and
        // throws for text like "abc" or for values beyond the int range.
        Attempts = Convert.ToInt32(value);
        return true;
      }
      if (NameComparer.Compare(name, "firewallserver") == 0) {
        Password = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "firewalltype") == 0) {
        Endpoint = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "firewalluser") == 0) {
        Scope = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "ignorepermissionsexception") == 0) {
        // Convert.ToBoolean gives false for null, accepts "true" or "false" in any case, and
        // treats non-zero numbers as true. It throws FormatException for other text such as "yes"
        // or "1".
        this.IsEnabled = Convert.ToBoolean(value);
        return true;
      }
      if (NameComparer.Compare(name, "includeemptyrows") == 0) {
        IsVisible = Convert.ToBoolean(value);
        return true;
      }
      if (NameComparer.Compare(name, "location") == 0) {
        Label = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "logmodules") == 0) {
        Version = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "maxrows") == 0) {
        this.Weight = Convert.ToInt32(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthclientid") == 0) {
        this.Route = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthclientsecret") == 0) {
        Checksum = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcert") == 0) {
        Comment = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcertpassword") == 0) {
        Tag = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcertsubject") == 0) {
        Alias = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtcerttype") == 0) {
        Locale = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtissuer") == 0) {
        this.Format = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "oauthjwtsubject") == 0) {
        Encoding = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "other") == 0) {
        Template = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "pagesize") == 0) {
        // Example: TrySetValue("pagesize", "2500") stores 2500 in Limit, and a later
        // TryGetValue("pagesize", out v) returns the int 2500, not the string.
        this.Limit = Convert.ToInt32(value);
        return true;
      }
      if (NameComparer.Compare(name, "profile") == 0) {
        Filter = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "propertyid") == 0) {
        Pattern = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyauthscheme") == 0) {
        this.Query = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyautodetect") == 0) {
        IsReadOnly = Convert.ToBoolean(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyexceptions") == 0) {
        Token = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxypassword") == 0) {
        Secret = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyport") == 0) {
        // "proxyport" goes to Window, and "timeout" further down goes to Counter; both follow the
        // same Convert.ToInt32 rules.
        Window = Convert.ToInt32(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyserver") == 0) {
        Source = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyssltype") == 0) {
        Target = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "proxyuser") == 0) {
        this.Payload = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "pseudocolumns") == 0) {
        this.Context = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "reporttype") == 0) {
        Tenant = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "samplinglevel") == 0) {
        this.Destination = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "schema") == 0) {
        this.Channel = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "sslservercert") == 0) {
        Handle = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "supportenhancedsql") == 0) {
        IsConnected = Convert.ToBoolean(value);
        return true;
      }
      if (NameComparer.Compare(name, "tables") == 0) {
        Session = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "timeout") == 0) {
        Counter = Convert.ToInt32(value);
        return true;
      }
      if (NameComparer.Compare(name, "userdefinedviews") == 0) {
        Cursor = Convert.ToString(value);
        return true;
      }
      if (NameComparer.Compare(name, "useresourcequotas") == 0) {
        IsDirty = Convert.ToBoolean(value);
        return true;
      }
      if (NameComparer.Compare(name, "views") == 0) {
        Marker = Convert.ToString(value);
        return true;
      }
      // No key matched, so nothing was written.
      return false;
    }
    /// <summary>
    /// Reads no stored value. It normalises an option name to its spaced display form, accepting
    /// either the compact or the spaced spelling, and returns an empty string when neither matches.
    /// Example: "MaxRows" and "Max Rows" both return "Max Rows", and "Pagesize" returns itself
    /// because its two spellings are the same.
    /// </summary>
    public override string GetValue(string name) { 
      // Each branch returns a literal equal to the string in its second test, so the result is
      // either one of the names in GetNames or the empty string.
      if (NameComparer.Compare(name, "ApiVersion") == 0 || NameComparer.Compare(name, "Api Version") == 0) {
        return "Api Version";
      }
      if (NameComparer.Compare(name, "AuthScheme") == 0 || NameComparer.Compare(name, "Auth Scheme") == 0) {
        return "Auth Scheme";
      }
      if (NameComparer.Compare(name, "BrowsableSchemas") == 0 || NameComparer.Compare(name, "Browsable Schemas") == 0) {
        return "Browsable Schemas";
      }
      if (NameComparer.Compare(name, "DefaultFilter") == 0 || NameComparer.Compare(name, "Default Filter") == 0) {
        return "Default Filter";
      }
      if (NameComparer.Compare(name, "FirewallPassword") == 0 || NameComparer.Compare(name, "Firewall Password") == 0) {
        return "Firewall Password";
      }
      if (NameComparer.Compare(name, "FirewallPort") == 0 || NameComparer.Compare(name, "Firewall Port") == 0) {
        return "Firewall Port";
      }
      if (NameComparer.Compare(name, "FirewallServer") == 0 || NameComparer.Compare(name, "Firewall Server") == 0) {
        return "Firewall Server";
      }
      if (NameComparer.Compare(name, "FirewallType") == 0 || NameComparer.Compare(name, "Firewall Type") == 0) {
        return "Firewall Type";
      }
      if (NameComparer.Compare(name, "FirewallUser") == 0 || NameComparer.Compare(name, "Firewall User") == 0) {
        return "Firewall User";
      }
      if (NameComparer.Compare(name, "IgnorePermissionsException") == 0 || NameComparer.Compare(name, "Ignore Permissions Exception") == 0) {
        return "Ignore Permissions Exception";
      }
      if (NameComparer.Compare(name, "IncludeEmptyRows") == 0 || NameComparer.Compare(name, "Include Empty Rows") == 0) {
        return "Include Empty Rows";
      }
      // Both tests use "Location" because its two spellings coincide; the same holds for Other,
      // Pagesize, Profile, Schema, Tables, Timeout and Views.
      if (NameComparer.Compare(name, "Location") == 0 || NameComparer.Compare(name, "Location") == 0) {
        return "Location";
      }
      if (NameComparer.Compare(name, "LogModules") == 0 || NameComparer.Compare(name, "Log Modules") == 0) {
        return "Log Modules";
      }
      if (NameComparer.Compare(name, "MaxRows") == 0 || NameComparer.Compare(name, "Max Rows") == 0) {
        return "Max Rows";
      }
      if (NameComparer.Compare(name, "OAuthClientId") == 0 || NameComparer.Compare(name, "OAuth Client Id") == 0) {
        return "OAuth Client Id";
      }
      if (NameComparer.Compare(name, "OAuthClientSecret") == 0 || NameComparer.Compare(name, "OAuth Client Secret") == 0) {
        return "OAuth Client Secret";
      }
      if (NameComparer.Compare(name, "OAuthJWTCert") == 0 || NameComparer.Compare(name, "OAuth JWT Cert") == 0) {
        return "OAuth JWT Cert";
      }
      if (NameComparer.Compare(name, "OAuthJWTCertPassword") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Password") == 0) {
        return "OAuth JWT Cert Password";
      }
      if (NameComparer.Compare(name, "OAuthJWTCertSubject") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        return "OAuth JWT Cert Subject";
      }
      if (NameComparer.Compare(name, "OAuthJWTCertType") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        return "OAuth JWT Cert Type";
      }
      if (NameComparer.Compare(name, "OAuthJWTIssuer") == 0 || NameComparer.Compare(name, "OAuth JWT Issuer") == 0) {
        return "OAuth JWT Issuer";
      }
      if (NameComparer.Compare(name, "OAuthJWTSubject") == 0 || NameComparer.Compare(name, "OAuth JWT Subject") == 0) {
        return "OAuth JWT Subject";
      }
      if (NameComparer.Compare(name, "Other") == 0 || NameComparer.Compare(name, "Other") == 0) {
        return "Other";
      }
      if (NameComparer.Compare(name, "Pagesize") == 0 || NameComparer.Compare(name, "Pagesize") == 0) {
        return "Pagesize";
      }
      if (NameComparer.Compare(name, "Profile") == 0 || NameComparer.Compare(name, "Profile") == 0) {
        return "Profile";
      }
      if (NameComparer.Compare(name, "PropertyId") == 0 || NameComparer.Compare(name, "Property Id") == 0) {
        return "Property Id";
      }
      if (NameComparer.Compare(name, "ProxyAuthScheme") == 0 || NameComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return "Proxy Auth Scheme";
      }
      if (NameComparer.Compare(name, "ProxyAutoDetect") == 0 || NameComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return "Proxy Auto Detect";
      }
      if (NameComparer.Compare(name, "ProxyExceptions") == 0 || NameComparer.Compare(name, "Proxy Exceptions") == 0) {
        return "Proxy Exceptions";
      }
      if (NameComparer.Compare(name, "ProxyPassword") == 0 || NameComparer.Compare(name, "Proxy Password") == 0) {
        return "Proxy Password";
      }
      if (NameComparer.Compare(name, "ProxyPort") == 0 || NameComparer.Compare(name, "Proxy Port") == 0) {
        return "Proxy Port";
      }
      if (NameComparer.Compare(name, "ProxyServer") == 0 || NameComparer.Compare(name, "Proxy Server") == 0) {
        return "Proxy Server";
      }
      if (NameComparer.Compare(name, "ProxySSLType") == 0 || NameComparer.Compare(name, "Proxy SSL Type") == 0) {
        return "Proxy SSL Type";
      }
      if (NameComparer.Compare(name, "ProxyUser") == 0 || NameComparer.Compare(name, "Proxy User") == 0) {
        return "Proxy User";
      }
      if (NameComparer.Compare(name, "PseudoColumns") == 0 || NameComparer.Compare(name, "Pseudo Columns") == 0) {
        return "Pseudo Columns";
      }
      if (NameComparer.Compare(name, "ReportType") == 0 || NameComparer.Compare(name, "Report Type") == 0) {
        return "Report Type";
      }
      if (NameComparer.Compare(name, "SamplingLevel") == 0 || NameComparer.Compare(name, "Sampling Level") == 0) {
        return "Sampling Level";
      }
      if (NameComparer.Compare(name, "Schema") == 0 || NameComparer.Compare(name, "Schema") == 0) {
        return "Schema";
      }
      if (NameComparer.Compare(name, "SSLServerCert") == 0 || NameComparer.Compare(name, "SSL Server Cert") == 0) {
        return "SSL Server Cert";
      }
      if (NameComparer.Compare(name, "SupportEnhancedSQL") == 0 || NameComparer.Compare(name, "Support Enhanced SQL") == 0) {
        return "Support Enhanced SQL";
      }
      if (NameComparer.Compare(name, "Tables") == 0 || NameComparer.Compare(name, "Tables") == 0) {
        return "Tables";
      }
      if (NameComparer.Compare(name, "Timeout") == 0 || NameComparer.Compare(name, "Timeout") == 0) {
        return "Timeout";
      }
      if (NameComparer.Compare(name, "UserDefinedViews") == 0 || NameComparer.Compare(name, "User Defined Views") == 0) {
        return "User Defined Views";
      }
      if (NameComparer.Compare(name, "UseResourceQuotas") == 0 || NameComparer.Compare(name, "Use Resource Quotas") == 0) {
        return "Use Resource Quotas";
      }
      if (NameComparer.Compare(name, "Views") == 0 || NameComparer.Compare(name, "Views") == 0) {
        return "Views";
      }
      // The empty string marks an unknown name, and no option's display form is empty, so the two
      // cases cannot be confused.
      return "";
    }
    /// <summary>
    /// Copies each option into map as text, but only when map has no entry under
    /// StringUtil.ToLookupKey of its compact name, so values already in the map win over the ones
    /// held here. The check uses ToLookupKey while the insertion uses StringUtil.ToOptionName, so
    /// whether a Put lands under the key the check looked for depends on those two helpers. Each
    /// property is turned into text with ToString, which requires every string property to be
    /// non-null at this point.
    /// </summary>
    public override void Attach(ColumnIndex map) {
      // Example: after Run, if map holds nothing for ApiVersion, this puts the text "V4" under the
      // name ToOptionName("ApiVersion") returns; if an entry already exists, map is left as it is.
      if (!map.ContainsKey(StringUtil.ToLookupKey("ApiVersion"))) {
        map.Put(StringUtil.ToOptionName("ApiVersion"), Title.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("AuthScheme"))) {
        map.Put(StringUtil.ToOptionName("AuthScheme"), this.Description.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("BrowsableSchemas"))) {
        map.Put(StringUtil.ToOptionName("BrowsableSchemas"), Owner.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("DefaultFilter"))) {
        map.Put(StringUtil.ToOptionName("DefaultFilter"), Host.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("FirewallPassword"))) {
        map.Put(StringUtil.ToOptionName("FirewallPassword"), Account.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("FirewallPort"))) {
        map.Put(StringUtil.ToOptionName("FirewallPort"), Attempts.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("FirewallServer"))) {
        map.Put(StringUtil.ToOptionName("FirewallServer"), Password.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("FirewallType"))) {
        map.Put(StringUtil.ToOptionName("FirewallType"), Endpoint.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("FirewallUser"))) {
        map.Put(StringUtil.ToOptionName("FirewallUser"), Scope.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("IgnorePermissionsException"))) {
        // Flags are written with bool.ToString, so IsEnabled's default false becomes "False".
        map.Put(StringUtil.ToOptionName("IgnorePermissionsException"), this.IsEnabled.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("IncludeEmptyRows"))) {
        map.Put(StringUtil.ToOptionName("IncludeEmptyRows"), IsVisible.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Location"))) {
        map.Put(StringUtil.ToOptionName("Location"), Label.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("LogModules"))) {
        map.Put(StringUtil.ToOptionName("LogModules"), Version.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("MaxRows"))) {
        // Weight's default -1 is written as "-1"; other int options such as Pagesize (10000) and
        // Proxy Port (80) are written the same way.
        map.Put(StringUtil.ToOptionName("MaxRows"), this.Weight.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthClientId"))) {
        map.Put(StringUtil.ToOptionName("OAuthClientId"), this.Route.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthClientSecret"))) {
        map.Put(StringUtil.ToOptionName("OAuthClientSecret"), Checksum.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTCert"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTCert"), Comment.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTCertPassword"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTCertPassword"), Tag.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTCertSubject"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTCertSubject"), Alias.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTCertType"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTCertType"), Locale.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTIssuer"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTIssuer"), this.Format.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("OAuthJWTSubject"))) {
        map.Put(StringUtil.ToOptionName("OAuthJWTSubject"), Encoding.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Other"))) {
        map.Put(StringUtil.ToOptionName("Other"), Template.ToString());
      }
      // Limit is written with int.ToString, so after TrySetValue("pagesize", "2500") the map
      // receives "2500" under the Pagesize option name, provided no entry exists yet.
      if (!map.ContainsKey(StringUtil.ToLookupKey("Pagesize"))) {
        map.Put(StringUtil.ToOptionName("Pagesize"), this.Limit.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Profile"))) {
        map.Put(StringUtil.ToOptionName("Profile"), Filter.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("PropertyId"))) {
        map.Put(StringUtil.ToOptionName("PropertyId"), Pattern.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyAuthScheme"))) {
        map.Put(StringUtil.ToOptionName("ProxyAuthScheme"), this.Query.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyAutoDetect"))) {
        map.Put(StringUtil.ToOptionName("ProxyAutoDetect"), IsReadOnly.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyExceptions"))) {
        map.Put(StringUtil.ToOptionName("ProxyExceptions"), Token.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyPassword"))) {
        map.Put(StringUtil.ToOptionName("ProxyPassword"), Secret.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyPort"))) {
        map.Put(StringUtil.ToOptionName("ProxyPort"), Window.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyServer"))) {
        map.Put(StringUtil.ToOptionName("ProxyServer"), Source.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxySSLType"))) {
        map.Put(StringUtil.ToOptionName("ProxySSLType"), Target.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ProxyUser"))) {
        map.Put(StringUtil.ToOptionName("ProxyUser"), this.Payload.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("PseudoColumns"))) {
        map.Put(StringUtil.ToOptionName("PseudoColumns"), this.Context.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("ReportType"))) {
        map.Put(StringUtil.ToOptionName("ReportType"), Tenant.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("SamplingLevel"))) {
        map.Put(StringUtil.ToOptionName("SamplingLevel"), this.Destination.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Schema"))) {
        map.Put(StringUtil.ToOptionName("Schema"), this.Channel.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("SSLServerCert"))) {
        map.Put(StringUtil.ToOptionName("SSLServerCert"), Handle.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("SupportEnhancedSQL"))) {
        // "SupportEnhancedSQL" reads IsConnected, so after Run the map gets "True".
        map.Put(StringUtil.ToOptionName("SupportEnhancedSQL"), IsConnected.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Tables"))) {
        map.Put(StringUtil.ToOptionName("Tables"), Session.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("Timeout"))) {
        map.Put(StringUtil.ToOptionName("Timeout"), Counter.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("UserDefinedViews"))) {
        map.Put(StringUtil.ToOptionName("UserDefinedViews"), Cursor.ToString());
      }
      if (!map.ContainsKey(StringUtil.ToLookupKey("UseResourceQuotas"))) {
        map.Put(StringUtil.ToOptionName("UseResourceQuotas"), IsDirty.ToString());
      }
      // This is the last option. The method returns nothing and does not report which entries it
      // added or which it skipped.
      if (!map.ContainsKey(StringUtil.ToLookupKey("Views"))) {
        map.Put(StringUtil.ToOptionName("Views"), Marker.ToString());
      }
    }
  }
}
