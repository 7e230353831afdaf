/*
 * Builds a connection string from key/value pairs in the syntax ConnectionStringParser reads back,
 * joining pairs with ';'. Keys have each '=' doubled. A null key is skipped entirely, and a null
 * value writes only "key=".
 */
using System;
using System.Text.RegularExpressions;

namespace DataAccess
{
    internal class ConnectionStringWriter
    {
        public void Append(string keyName, string keyValue) {
            ConnectionStringWriter.AppendPair(this.buffer, keyName, keyValue);
        }

        public string Build() {
            return this.buffer.ToString();
        }

        /// <summary>
        /// Values matching this pattern need no quoting. An empty value is written as '' so that it
        /// still reads back as empty.
        /// </summary>
        private static readonly Regex SafeValuePattern = new Regex("^[^\"\'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

        private static void AppendPair(TextBuffer builder, string keyName, string keyValue) {
            if(keyName == null) {
                return;
            }
            if(0 < builder.GetLength() && ';' != builder.Y(builder.GetLength() - 1)) {
                builder.Append(';');
            }
            builder.Append(keyName.Replace("=", "=="));
            builder.Append('=');
            if(null != keyValue) {
                if(ConnectionStringWriter.SafeValuePattern.IsMatch(keyValue)) {
                    builder.Append((keyValue.Equals("")) ? "''" : keyValue);
                }
                else if((-1 < keyValue.IndexOf('"')) && (-1 == keyValue.IndexOf('\''))) {
                    builder.Append('\'');
                    builder.Append(keyValue);
                    builder.Append('\'');
                }
                else {
                    builder.Append('"');
                    builder.Append(keyValue.Replace("\"", "\"\""));
                    builder.Append('"');
                }
            }
        }

        private TextBuffer buffer = new TextBuffer();
    }
}
