/*
 * Serves the "_settings" item from a remote settings store. Every read and write builds a request
 * document with an "action" value and "settings:"-prefixed names, then hands it to context.B
 * together with EventHost.m. A static cache keyed by port id is shared by every instance and
 * guarded by the static SyncRoot lock. Reads send GET when the key has no cache entry and GETIFNEW
 * when it has one; writes send SET or DELETE and then drop the entry, so the next read asks with
 * GET. Within this class only PushSettings puts entries into the cache.
 */
using ODataProvider;

namespace ODataProvider
{

  /// <summary>
  /// Global Settings branch node.
  /// 
  /// @exclude
  /// </summary>  
  internal sealed partial class SettingsStore : ScriptItemBase, IPageLimiter {
      private RequestContext context;

      public SettingsStore(RequestContext context) {
          this.context = context;
          a = "_settings";
      }

      public override ODataEntryDocument GetChild(string name, bool flag) {
          // Any child name resolves to a fresh store over the same context.
          return new SettingsStore(context);
      }

      public override string ResolveName(string name, bool flag) {
          // parts[0] replaces name and a second part becomes the index, so "timeout#3" reads with
          // index 3; when the index conversion throws, the default of 1 stays.
          int index = 1;
          if (!StringUtil.Nm(name)) {
              string[] parts = StringUtil.TP(name, true, '#');
              name = parts[0];
              if (parts.Length > 1) {
                  try {
                      index = StringUtil.Tk(parts[1], 1);
                  } catch (System.Exception) {
                  }
              }
          }
          return ReadSetting(name, flag, index);
      }

      public override string ReadSetting(string name, bool flag, int index) {
          return FetchSettings(context, this)
                  .X("settings:" + name,index);
      }

      public override ObjectList ReadSettingList(string name, bool flag) {
          try {
              return FetchSettings(context, this).ReadSettingList(
                      "settings:" + name, flag);
          } catch (ConnectorException) {
              return null;
          }
      }

      public override void WriteSetting(string name, string value) {
          ODataEntryDocument request = context.A();
          request.WriteSetting("action", "SET");
          request.WriteSetting("settings:" + name, value);
          // The request and the cache drop happen under one lock, so no read can send its request
          // between them. C# locks are reentrant, so Invalidate taking SyncRoot again does not
          // block.
          lock (SyncRoot) {
              SendRequest(context, request, (IPageLimiter) this);
              Invalidate(GetCacheKey(context));
          }
      }

      public override ObjectList ListNames(string name, bool flag) {
          ObjectList produceNode = new ObjectList();
          if (StringUtil.Nm(name)) {
              name = "*";
          }
          try {
              ObjectList names = FetchSettings(context, this).g(
                      "settings:" + name);
              foreach (object entry in names)
              {
                  // Drops the first 9 characters, "settings".Length + 1, so "settings:timeout"
                  // becomes "timeout".
                  produceNode.Add(((string) entry)
                      .Substring("settings".Length+1));
              }                  
              
          } catch (System.Exception ee) {
              ((IErrorSink) context.yw("log.service")).zO(ee);
          }
          return produceNode;
      }

      public override void DeleteSetting(string name) {
          // A ':' in the name is refused, so each call deletes exactly one "settings:"-prefixed
          // attribute.
          if (name.IndexOf(':') > - 1) {
              throw new ConnectorException("clearAttr",
                      "The Settings item only supports delete one attribute at one time.");
          }
          ODataEntryDocument request = context.A();
          request.WriteSetting("action", "DELETE");
          request.WriteSetting("settings:" + name, "");
          lock (SyncRoot) {
              SendRequest(context, request, (IPageLimiter) this);
              Invalidate(GetCacheKey(context));
          }
      }

      public override void CopyItems(ODataEntryDocument items, bool flag) {
          ODataEntryDocument request = context.A();
          request.WriteSetting("action", "SET");
          foreach (object key in items.g("*")) {
              string attrName = key.ToString();
              // Values are read at 1-based positions j + 1, the same convention as the default
              // index 1 in ResolveName, and every value of every attribute goes into one SET
              // request.
              for (int j = 0; j < items.A(attrName); j++) {
                  string value = items
                          .X(key.ToString(), j + 1);
                  request
                          .WriteSetting("settings:" + attrName + "#",
                                  value);
              }
          }
          lock (SyncRoot) {
              SendRequest(context, request, (IPageLimiter) this);
              Invalidate(GetCacheKey(context));
          }
      }

      public override int CountValues(string name, bool flag) {
          return FetchSettings(context, this).A("settings:"
                  + name);
      }

      public void PushSettings(RequestContext requestContext, ODataEntryDocument settings) {
          lock (SyncRoot) {
              ODataEntryDocument copy = context.A();
              copy.CopyItems(settings, false);
              // The copy is stored under the cache key for requestContext's port.
              cache.N(GetCacheKey(requestContext), copy);
          }
      }

      /// <summary>
      /// Static, so one lock serializes settings traffic across all instances and threads.
      /// </summary>
      private static object SyncRoot = new object();

      private static ODataEntryDocument FetchSettings(RequestContext context, IPageLimiter handler) {
          lock (SyncRoot) {
              ODataEntryDocument request = context.A();
              request.WriteSetting(
                      "action",
                      GetCached(GetCacheKey(context)) == null ? "GET"
                              : "GETIFNEW");
              SendRequest(context, request, handler);
          }
          return ODataEntryDocument.f(GetCached(GetCacheKey(context)), false);
      }

      private static void SendRequest(RequestContext context, ODataEntryDocument request, IPageLimiter handler) {
          if (!StringUtil.Nm(EventHost.m)) {
              context.B(EventHost.m, request, handler, context.A(), null);
          }
      }

      /// <summary>
      /// Combines the connect:portid value with ":GLOBAL:", so all stores for one port share a
      /// cache entry.
      /// </summary>
      private static string GetCacheKey(RequestContext context) {
          return (StringUtil
                  .Tf(context.H().i("connect:portid"),":GLOBAL:"));
      }

      private static void Invalidate(string key) {
          lock (SyncRoot) {
              cache.C(key);
          }
      }

      private static ODataEntryDocument GetCached(string key) {
          if (!cache.ContainsKey(key)) {
              return null;
          }
          return cache.N(key);
      }
      private static KeyValueMap<string, ODataEntryDocument> cache = new KeyValueMap<string, ODataEntryDocument>();

  }
}
