// HashUtil.Z(context), NavigationViewWriter's check that the listing asks views (a
// TableType input lists VIEW, case ignored, or there is no TableType input), like 090's twin ProviderUtilities.IsViewType;
// HashUtil.C asks tables so (added/Client/EntitySetTableReader.Names.cs).
namespace ODataProvider {
    internal static partial class HashUtil {
        public static bool Z(IStreamContext context) {
            int count = context.pk("TableType");
            if (count == 0) return true;
            for (int i = 0; i < count; i++) {
                if (StringUtil.EqualsIgnoreCase("VIEW", context.hD("TableType", i))) return true;
            }
            return false;
        }
    }
}
