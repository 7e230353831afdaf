using System;

namespace SqlFunctions
{
    /// <summary>
    /// Base for column value converters. source parses raw strings and formatter renders values as
    /// text.
    /// </summary>
    internal abstract partial class ValueConverter2
    {
        protected internal ConnectionTypeConverter source;

        protected internal ConnectionTypeConverter formatter;

        protected internal EvdeFen.Sql.ColumnInfo column;

        protected internal bool useMirorelTime;

        public abstract object ConvertValue(string value, int targetType, int scale);

        protected internal void Initialize(EvdeFen.Sql.ColumnInfo column, ConnectionTypeConverter formatter, ConnectionTypeConverter source)
        {
            this.column = column;
            this.formatter = formatter;
            this.source = source;
        }

        protected internal void SetUseMirorelTime(bool value)
        {
            this.useMirorelTime = value;
        }

        /// <summary>
        /// Without a context both helpers return ConnectionTypeConverter.Default.
        /// </summary>
        protected internal static ConnectionTypeConverter GetSource(IDataContext context)
        {
            bool hasContext = context != null;
            ConnectionTypeConverter result;
            if (hasContext)
            {
                result = context.GetNamingRules();
            }
            else
            {
                result = ConnectionTypeConverter.Default;
            }
            return result;
        }

        protected internal static ConnectionTypeConverter GetFormatter(IDataContext context)
        {
            bool hasContext = context != null;
            ConnectionTypeConverter result;
            if (hasContext)
            {
                result = context.GetCaseRules();
            }
            else
            {
                result = ConnectionTypeConverter.Default;
            }
            return result;
        }

        /// <summary>
        /// Checks for exact membership in a comma list, with spaces trimmed around each item. The
        /// match is case-sensitive. For example, "DATE, TIME" contains "TIME" but not "TIM".
        /// </summary>
        protected internal static bool ListContains(string list, string item)
        {
            bool anyEmpty = StringUtil2.IsNullOrEmpty(list) || StringUtil2.IsNullOrEmpty(item);
            bool result;
            if (anyEmpty)
            {
                result = false;
            }
            else
            {
                int start = 0;
                while (start < list.Length)
                {
                    int end = list.IndexOf(",", start);
                    bool isLast = end == -1;
                    if (isLast)
                    {
                        end = list.Length;
                    }
                    int i = end - 1;
                    while (start < end && list[start] == ' ')
                    {
                        start++;
                    }
                    while (i >= start && list[i] == ' ')
                    {
                        i--;
                    }
                    // The trimmed item length is i - start + 1, so this checks lengths are equal
                    // before comparing characters.
                    bool matches = item.Length - 1 == i - start && StringUtil2.RegionMatches(item, 0, list, start, item.Length);
                    if (matches)
                    {
                        result = true;
                        return result;
                    }
                    start = end + 1;
                }
                result = false;
            }
            return result;
        }
    }
}
