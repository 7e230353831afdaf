/*
 * Presents remote settings as a data item whose attribute names are sent with a "settings:"
 * prefix. Reads go through LoadSettings, which under a static lock sends GET when nothing is
 * cached for the connection's port id and GETIFNEW otherwise, then reads the cached item through
 * DataItem.i. Results come back through ApplyResult, which stores them in the static cache shared
 * by every instance. Writes send SET or DELETE and then call Invalidate for the port, all inside
 * the same lock.
 */
using System;

namespace DataAccess {
  internal sealed class SettingsStore : KHU, IResultApplier {
    private ExecutionContext context;
    public SettingsStore(ExecutionContext executionContext) {
      context = executionContext;
      w = "_settings";
    }
    /// <summary>
    /// Ignores name and flag; the new instance uses the same static cache, so it sees the same
    /// settings.
    /// </summary>
    public override DataItem jr(string name, bool flag) {
      return new SettingsStore(context);
    }
    public override string jO(string name, bool flag) {
      // index starts at 1. When StringUtil.CX returns more than one part, parts[0] becomes the
      // name and parts[1] the index, and a throwing StringUtil.Kh leaves the index at 1.
      int index = 1;
      if (!StringUtil.IsNullOrEmpty(name)) {
        string[] parts = StringUtil.CX(name, true, '#');
        name = parts[0];
        if (parts.Length > 1) {
          try {
            index = StringUtil.Kh(parts[1], 1);
          }
          catch (Exception) {
          }
        }
      }
      return rI(name, flag, index);
    }
    public override string rI(string name, bool flag, int index) {
      return LoadSettings(context, this).q("settings:" + name, index);
    }
    public override ObjectList jX(string name, bool flag) {
      try {
        return LoadSettings(context, this).jX("settings:" + name, flag);
      }
      catch (ProviderException) {
        // Failures surface as a null list rather than an exception.
        return null;
      }
    }
    public override void jQ(string name, string value) {
      DataItem request = context.Y();
      request.jQ("action", "SET");
      request.jQ("settings:" + name, value);
      lock (syncRoot) {
        SendRequest(context, request, this);
        Invalidate(GetPortId(context));
      }
    }
    public override ObjectList jy(string pattern, bool flag) {
      ObjectList names = new ObjectList();
      if (StringUtil.IsNullOrEmpty(pattern)) {
        pattern = "*";
      }
      try {
        foreach (object attribute in LoadSettings(context, this).S("settings:" + pattern)) {
          // Strips the 9 characters of "settings:", so "settings:host" is returned as host. An
          // exception is logged through the "log.service" object, and the names gathered so far
          // are returned.
          names.Add(((string) attribute).Substring("settings".Length + 1));
        }
      }
      catch (Exception ex) {
        ((RunLogService) context.xl("log.service")).ZK(ex);
      }
      return names;
    }
    public override void XtL(string name) {
      // Only a plain name is accepted; a name containing ':' throws before any request is sent.
      if (name.IndexOf(':') > -1) {
        throw new ProviderException("clearAttr", "The Settings item only supports delete one attribute at one time.");
      }
      DataItem request = context.Y();
      request.jQ("action", "DELETE");
      request.jQ("settings:" + name, "");
      lock (syncRoot) {
        SendRequest(context, request, this);
        Invalidate(GetPortId(context));
      }
    }
    public override void sd(DataItem source, bool flag) {
      DataItem request = context.Y();
      request.jQ("action", "SET");
      foreach (object attribute in source.S("*")) {
        string attrName = attribute.ToString();
        // Every value of every source attribute goes into one SET request under "settings:" plus
        // the name plus "#", read with indexes 1 through source.g(name).
        for (int i = 0; i < source.g(attrName); i++) {
          string value = source.q(attribute.ToString(), i + 1);
          request.jQ("settings:" + attrName + "#", value);
        }
      }
      lock (syncRoot) {
        SendRequest(context, request, this);
        Invalidate(GetPortId(context));
      }
    }
    public override int sZ(string name, bool flag) {
      return LoadSettings(context, this).g("settings:" + name);
    }
    public void ApplyResult(ExecutionContext executionContext, DataItem result) {
      lock (syncRoot) {
        DataItem settings = context.Y();
        settings.sd(result, false);
        cache.x(GetPortId(executionContext), settings);
      }
    }
    private static DataItem LoadSettings(ExecutionContext executionContext, IResultApplier applier) {
      lock (syncRoot) {
        DataItem request = executionContext.Y();
        request.jQ("action", GetCached(GetPortId(executionContext)) == null ? "GET" : "GETIFNEW");
        SendRequest(executionContext, request, applier);
      }
      return DataItem.i(GetCached(GetPortId(executionContext)), false);
    }
    private static void SendRequest(ExecutionContext executionContext, DataItem request, IResultApplier applier) {
      // When StringUtil.IsNullOrEmpty(ContextBinder.j) holds, no request is sent, and reads see
      // only what is already cached.
      if (!StringUtil.IsNullOrEmpty(ContextBinder.j)) {
        executionContext.a(ContextBinder.j, request, applier, executionContext.Y(), (DataItem) null);
      }
    }
    private static string GetPortId(ExecutionContext executionContext) {
      return StringUtil.II(executionContext.D().U("connect:portid"), ":GLOBAL:");
    }
    private static void Invalidate(string portId) {
      lock (syncRoot) {
        cache.k(portId);
      }
    }
    private static DataItem GetCached(string portId) {
      // Returns null when the port has no entry, which makes LoadSettings ask with GET.
      if (!cache.ContainsKey((object) portId)) {
        return null;
      }
      return cache.J(portId);
    }
    private static object syncRoot = new object();
    private static KeyValueMap<string, DataItem> cache = new KeyValueMap<string, DataItem>();
  }
}
