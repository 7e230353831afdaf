// StringUtil's names that EntityProvider uses: Tf(path), a file's full path (087's StringUtil2.gv at the same log
// line of MetadataCacheManager; an IOException leaves the caller the bare name), and rf(format, value), the text with
// its one value put in (the one-value form of rf(format, values)).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Tf(string path) {
            return System.IO.Path.GetFullPath(path);
        }

        public static string rf(string format, object value) {
            return rf(format, new object[] { value });
        }
    }
}
