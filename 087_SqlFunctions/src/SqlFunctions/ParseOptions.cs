/*
 * Holds a flat set of parsing settings whose defaults are fixed in the constructor. Four int
 * fields act as bit sets read through the Has*Flag methods; the other fields are plain values that
 * callers read and write directly. Clone copies every field into a new instance.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal partial class ParseOptions {
        public int parseFlags;
        public int resolveFlags;
        public int validationFlags;
        public bool isStrict;
        public int depth;
        public int maxItems;
        public int timeout;
        public int maxLength;
        public string prefix;
        public string suffix;
        public bool allowEmpty;
        public int priority;
        public bool enabled;
        public int retries;
        public bool verbose;
        public bool useCache;
        public int limit;
        public int mode;
        public bool trace;
        public string label;
        public int extraFlags;
        public bool useAlias;
        public string path;
        public string root;
        public bool recursive;
        public string filter;
        public bool ordered;
        public int level;
        public bool strict;
        public bool normalizeNames;
        public bool compact;
        public bool quoted;
        public bool trimValues;
        public bool qualifyColumns;
        public string separator;
        public ColumnInfoCollection dialectSettings;
        public int offset;
        public int size;
        public string[] columnNames;
        public string[] aliases;
        public string alias;
        public bool debug;

        /// <summary>
        /// timeout, priority and limit start at -1, maxItems at 100 and maxLength at 300. Of the
        /// bit sets only parseFlags and validationFlags start non-zero, so HasResolveFlag and
        /// HasExtraFlag are false for any flag until a caller sets bits.
        /// </summary>
        public ParseOptions() {
            parseFlags = 3;

            resolveFlags = 0;

            // 58 is 32 + 16 + 8 + 2, so HasValidationFlag(8) is true and HasValidationFlag(4) is
            // false.
            validationFlags = 58;
            isStrict = false;

            depth = 0;

            maxItems = 100;
            timeout = -1;
            maxLength = 300;

            prefix = null;
            suffix = null;
            allowEmpty = false;
            priority = -1;
            enabled = true;
            retries = 1;
            verbose = false;
            useCache = true;
            limit = -1;
            mode = 1;
            trace = true;
            label = null;
            extraFlags = 0;
            useAlias = false;
            path = null;
            root = null;
            recursive = false;
            filter = null;
            ordered = false;
            level = 0;
            strict = true;
            normalizeNames = true;
            compact = false;
            quoted = false;
            trimValues = false;
            qualifyColumns = true;
            separator = null;
            dialectSettings = null;
            offset = 0;
            size = 0;
            // alias starts as a non-null empty string, unlike the other string fields, which start
            // as null.
            alias = "";
            debug = false;

            aliases = null;
            columnNames = null;
        }

        /// <summary>
        /// True when any bit of flag is set. With the default 3, HasParseFlag(2) gives 3 &amp; 2 =
        /// 2, true; a combined mask such as 6 is true if either of its bits is set.
        /// </summary>
        public bool HasParseFlag(int flag) {
            return (parseFlags & flag) > 0;
        }

        public bool HasValidationFlag(int flag) {
            return (validationFlags & flag) > 0;
        }

        public bool HasResolveFlag(int flag) {
            return (resolveFlags & flag) > 0;
        }

        public bool HasExtraFlag(int flag) {
            return (extraFlags & flag) > 0;
        }

        /// <summary>
        /// Every field is overwritten, so the constructor defaults do not survive. Arrays, strings
        /// and dialectSettings are reference copies: the clone and the original share the same
        /// columnNames and aliases arrays and the same settings object, so changing an element of
        /// one array shows in both.
        /// </summary>
        public ParseOptions Clone() {
            ParseOptions dvar = new ParseOptions();
            dvar.parseFlags = parseFlags;
            dvar.resolveFlags = resolveFlags;
            dvar.validationFlags = validationFlags;
            dvar.isStrict = isStrict;
            dvar.depth = this.depth;
            dvar.maxItems = maxItems;
            dvar.timeout = timeout;
            dvar.maxLength = maxLength;
            dvar.prefix = prefix;
            dvar.suffix = suffix;
            dvar.allowEmpty = allowEmpty;
            dvar.priority = priority;
            dvar.enabled = this.enabled;
            dvar.retries = retries;
            dvar.verbose = this.verbose;
            dvar.useCache = this.useCache;
            dvar.limit = limit;
            dvar.mode = mode;
            dvar.trace = trace;
            dvar.label = label;
            dvar.extraFlags = extraFlags;
            dvar.useAlias = useAlias;
            dvar.path = path;
            dvar.root = root;
            dvar.recursive = recursive;
            dvar.filter = filter;
            dvar.ordered = ordered;
            dvar.level = level;
            dvar.strict = this.strict;
            dvar.normalizeNames = normalizeNames;
            dvar.compact = compact;
            dvar.quoted = quoted;
            dvar.trimValues = trimValues;
            dvar.qualifyColumns = qualifyColumns;
            dvar.separator = separator;
            dvar.dialectSettings = dialectSettings;
            dvar.offset = this.offset;
            dvar.size = this.size;
            dvar.alias = this.alias;
            dvar.debug = debug;
            dvar.aliases = aliases;
            dvar.columnNames = columnNames;
            return dvar;
        }
    }
}
