// TemplateWriter.P(data, position): the byte that two hexadecimal digits at the position stand for (an LDAP
// filter's \XX escape, as FilterParser reads it).
namespace ODataProvider {
    internal partial class TemplateWriter {
        public static byte P(byte[] data, int position) {
            return System.Convert.ToByte(System.Text.Encoding.ASCII.GetString(data, position, 2), 16);
        }
    }
}
