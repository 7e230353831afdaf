using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;

namespace SqlFunctions {
internal sealed class RequestHost  {


      private string dataPath;
      private string scriptExtension;
      private ErrorLogger errorLogger;
      private EventQueue eventQueue;
      private ConfigurationSource configurationSource;
      private string serialNumber = "INVALID_UNDEFINED_SNO";
      /// <summary>
      ///  Constructor taking the location of the xrsb.ini file as a parameter.
      ///  Any arguments set to null will cause the standard directory
      ///  structure to be assumed.
      /// 
      /// @param data_path Directory where app's data is located - .\
      /// 
      /// </summary>
      public RequestHost(string properties_path,string scriptExt) {
        if (properties_path == null) {
          this.dataPath = "";
        }else {
          this.dataPath = properties_path;
        }
          this.scriptExtension = scriptExt;

        GlobalProfileLoader config = new GlobalProfileLoader(this.dataPath);
        eventQueue = new EventQueue(this);
        errorLogger = new ErrorLogger(eventQueue);
        configurationSource = new AssemblyConnectorLoader(this.scriptExtension, errorLogger);

        {
          string _s = config.GetSetting("use_managed_security_api");
          string _value = StringUtil2.cB(_s, AppConstants.O("use_managed_security_api"));
          if (!StringUtil2.ge(_value)) {
            (new SecurityLogger()).b("UseManagedSecurityAPI=" + _value);
          }
        }

        {
          string _s=config.GetSetting("parse_querystring_for_post_request");
          string parse_querystring=StringUtil2.cB(_s, AppConstants.O("parse_querystring_for_post_request"));
          if (!StringUtil2.ge(parse_querystring)) {
            parseQueryStringForPost=StringUtil2.cc(parse_querystring, true);
          }
        }
      }

      // PUBLIC


	 public ConfigurationSource GetConfiguration() {
		 return configurationSource;
	 }
	 
      public string GetApplicationName() {
        return this.dataPath;
      }

      public ErrorLogger GetCache() {
        return errorLogger;
      }

      public EventQueue GetDispatcher() {
        return eventQueue;
      }

      public ConnectionProperties CreateRequest(ItemCollector callback, DataStream inPayload, DataStream outPayload,
        DataSource parameters, int OperationMode) {
        RequestContext ctx = null;

        ctx = new RequestContext(this, callback, inPayload, outPayload,
                parameters, OperationMode);

        HttpContext hts = HostLocator.GetCurrentHost();
        // hack in Http Method setting from HTTP request process
        if (hts != null && hts.F() != null && OperationMode != 8) {
          SetupMetaLink(ctx);
          string _method = hts.F().p().ToLower();
          string _xhttpmethod = hts.F().T("X-HTTP-Method");
          if (StringHelper.n(_method, "post")
           && _xhttpmethod != null
           ) {
            ctx.GetCurrentData().ReplaceAttribute("data:httpmethod", _xhttpmethod.ToLower());
          } else {
            ctx.GetCurrentData().ReplaceAttribute("data:httpmethod", _method.ToLower());
          }
          string _useragent = hts.F().T("User-Agent");
          if (_useragent != null) {
            ctx.GetCurrentData().ReplaceAttribute("data:useragent", _useragent.ToLower());
          }
        }
          
        // implant dataurl
        ctx.options.Template = this.scriptExtension;

        GlobalProfileLoader config = new GlobalProfileLoader(this.dataPath);
        string proxy;

        // HTTP Proxy options
        proxy = config.GetSetting("proxy_server");
        if (proxy != null) {
          ctx.options.Culture = proxy;
        }
        proxy = config.GetSetting("proxy_port");
        if (proxy != null) {
          ctx.options.Mode = proxy;
        }
        proxy = config.GetSetting("proxy_user");
        if (proxy != null) {
          ctx.options.Endpoint = proxy;
        }
        proxy = config.GetSetting("proxy_password");
        if (proxy != null) {
          ctx.options.Label = proxy;
        }

        // HTTPS Proxy options
        proxy = config.GetSetting("proxy_ssl");
        if (proxy != null) {
          ctx.options.SessionId = proxy;
        }
        proxy = config.GetSetting("proxy_ssl_port");
        if (proxy != null) {
          ctx.options.Owner = proxy;
        }
        proxy = config.GetSetting("proxy_auto");
        if (proxy != null) {
          ctx.options.Signature = proxy;
        }
        proxy = config.GetSetting("ssl_enabled_protocols");
        if (proxy != null) {
          ctx.options.Timeout = MirorelUtils.ParseSslProtocols(proxy);
        }

        // PSEUDO ADD-ON VARS
        ctx.options.DefaultDirectory = this.dataPath;
        ctx.options.Scheme = this.serialNumber;
        
        return new OperationContext(ctx);
      }

      // setup link to .mirorel output in level-0 meta
      private static void SetupMetaLink(RequestContext ctx) {
        string _reserved_path_ = MirorelUtils.BuildQueryString(ctx.GetCurrentInput());
        ctx.GetOrCreateInput("_meta").ReplaceAttribute("rss:link", MirorelUtils.GetCurrentHostUrl() + "?@html");
            ctx.options.Category = _reserved_path_;
      }

      /// <summary>
      /// Insert request values to _input as qualified values with Context.
      /// </summary>
      /// <param name="request_values"></param>
      public static void PopulateInput(RequestContext ctx, IDictionary request_values) {

        AttributeItem _input=ctx.GetOrCreateInput("_input");

        // clean up our common space
        _input.RemoveAttributes("*");

        if (request_values != null) {
          IEnumerator it=request_values.Keys.GetEnumerator();
          while (it.MoveNext()) {
            string _key=(string)it.Current;
            object _value = DictionaryAccess.c(request_values, _key);
            // ENSURE URI-ENCODED NAMES
            if (MirorelUtils.ParseItemName(_key) == null) {
              _key = StringUtil2.gz(_key);
            }

            if (_value is string) { // invalid if _value is a byte array
              _input.AddAttribute(_key, (string)_value);
            } else if (_value is IList) {
              foreach(object _elem in (IList)_value) {
                _input.AddAttribute(_key + "#", (string)_elem);
              }
            } else if (_value is DataStream) {
              ctx.SetObject("stream:" + _key, (DataStream)_value);
            }
          }
        }
        
        // replace reserved _input derivatives
        ctx.ProcessInputParameters();
        SetupMetaLink(ctx);
      }
      
      /// <summary>
      /// Clear static members.  This method facilitates
      /// memory garbage collection.  Everything cleaned on this
      /// method should be from the CoreProperties.ini file.
      /// 
      /// This method should only be called if the server
      /// is being shutdown.  Applications will likely
      /// be instantiating new AppInstance objects.
      /// </summary>
      public void Release() {

        if (eventQueue != null) {
          eventQueue.Stop();
        }
        eventQueue = null;
        errorLogger = null;
      }

      ~RequestHost() {
        try { this.Release(); } catch {} // GC calls this, don't throw
      }

      public static SynchronizedHashtable GetSharedVariables() {
        return sharedVariables;
      }

      /**
        * Code to support PHYSICAL sharing of persistent database connections
        * between (reserved) subroutine stacks.
        */

      /* Returns the index in the database connection list that is of the same
       * type as "db_con". If no such database is present, -1 is returned.
       */
      public static int IndexOfType(OperationBase c) {
        int _c=-1;
        for (int _i = 0; _i < typeList.GetCount(); _i++) {
          OperationBase _ic=(OperationBase)typeList.Fetch(_i);
          if (c.GetType() == _ic.GetType()) {
            _c = _i;
          }
        }
        return _c;
      }

      /* Gets the array of persistent database connections at the index in the
       * database connection list. If the list is null, which may be the case
       * if "db_con" is not properly registered, null is returned.
       */
      public static DataRow2[] GetHandlers(int c) {
        DataRow2[] _d=null;
        if (c != -1) {
          _d = (DataRow2[])connectionList.Fetch(c);
          if (_d == null) {
            _d = new DataRow2[0];
          }
        }
        return _d;
      }

      public static void AddHandler(DataRow2 d, int a) {
        handlerList.ReplaceAt(a, d);
      }

      public static bool IsDebug = false;
      public static string legacyMode = "";
      public static string ProxyPort = "";
      public static string fallbackValue = "";
      public static string emptyValue = "";
      public static string secureValue = "";
      public static string extraValue = "";
      public static string ProxyUser = "";
      public static string internalValue = ""; // we may not need these anymore
      public static string reservedValue = "";
      public static bool parseQueryStringForPost = true;
      public static string PlatformName = ".NET";
      private static SynchronizedHashtable sharedVariables=new SynchronizedHashtable();
      private static ObjectList typeList = new ObjectList(); // DS RW'ed in <reserved>
      private static ObjectList connectionList = new ObjectList(); // Array of JDBC connections
      private static ObjectList handlerList = new ObjectList(); // Array of persistent subroutine stacks
      }
}
