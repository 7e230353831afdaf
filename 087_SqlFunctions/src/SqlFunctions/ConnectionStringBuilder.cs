using System.Text.RegularExpressions;

namespace SqlFunctions
{
    internal class ConnectionStringBuilder
    {
        private TextBuilder builder = new TextBuilder();

    /// <summary>
    /// Values made only of characters other than quotes, '=', ';', whitespace and control
    /// characters are written without quotes.
    /// </summary>
    private static Regex SafeValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

    public void Add(string key, string value)
    {
      ConnectionStringBuilder.AppendPair(this.builder, key, value);
    }

    public string ToConnectionString()
    {
      return this.builder.ToString();
    }

        private static void AppendPair(TextBuilder target, string key, string value)
        {
            bool noKey = key == null;
            if (!noKey)
            {
                bool needsSeparator = target.GetLength() > 0 && target.CharAt(target.GetLength() - 1) != ';';
                if (needsSeparator)
                {
                    target.Append(";");
                }
                // An '=' inside a key is doubled so the parser does not read it as the separator.
                target.Append(key.Replace("=", "=="));
                target.Append("=");
                bool hasValue = value != null;
                if (hasValue)
                {
                    bool isSafe = ConnectionStringBuilder.SafeValuePattern.IsMatch(value);
                    if (isSafe)
                    {
                        // An empty value is written as '' so it stays distinct from a missing one.
                        target.Append(value.Equals("") ? "''" : value);
                    }
                    else
                    {
                        // Single quotes are used only when the value contains a double quote and
                        // no single quote. Otherwise the value is wrapped in double quotes with
                        // inner double quotes doubled.
                        bool useSingleQuotes = value.IndexOf('"') > -1 && value.IndexOf('\'') == -1;
                        if (useSingleQuotes)
                        {
                            target.Append('\'');
                            target.Append(value);
                            target.Append('\'');
                        }
                        else
                        {
                            target.Append('"');
                            target.Append(value.Replace("\"", "\"\""));
                            target.Append('"');
                        }
                    }
                }
            }
        }
    }
}
