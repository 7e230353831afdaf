// StringUtil.P(path, encoding): the whole text of a file read in the named character set (ResponseValidation
// reads a recorded HTTP test file so).
using System.IO;
using System.Text;

namespace ODataProvider {
    public static partial class StringUtil {
        public static string P(string path, string encoding) {
            return File.ReadAllText(path, Encoding.GetEncoding(encoding));
        }
    }
}
