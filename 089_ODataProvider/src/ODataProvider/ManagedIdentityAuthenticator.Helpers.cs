// The helpers ManagedIdentityAuthenticator calls by short names, like its twin 090's ManagedIdentityTokenOperation:
// StringUtil.NI copies the input row's fields into the settings row (StringUtil2.CopyAttributes: a field is copied
// with all its values when overwrite is asked or the settings row holds no value for it), HashUtil.WJ the logger of
// the context's connection (ProviderUtilities.GetLogger) and HashUtil.m the query string "?name=value&..." with the
// values escaped (ProviderUtilities.BuildQueryString).
using System;

namespace ODataProvider {
    public static partial class StringUtil {
        public static void NI(DataRow2 source, DataRow2 target, bool overwrite) {
            if (source == null || target == null) return;
            foreach (string name in source.ps()) {
                if (overwrite || target.Dc(name) == 0 || string.IsNullOrEmpty(target.Lq(name, 0))) {
                    int count = source.Dc(name);
                    target.Lc(name, source.Lq(name, 0));
                    for (int i = 1; i < count; i++) target.Le(name, source.Lq(name, i));
                }
            }
        }
    }

    internal static partial class HashUtil {
        public static EvdeFen.Sql.ILogger WJ(IStreamContext context) {
            EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)context.DV("connection");
            return connection == null ? null : connection.GetLogger();
        }

        public static string m(ItemList2<TextPair> list) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < list.Count; i++) {
                sb.Append(i == 0 ? "?" : "&").Append(list[i].First).Append('=').Append(StringUtil.Nw(list[i].Second));
            }
            return sb.ToString();
        }
    }
}
