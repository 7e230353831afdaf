// A configuration setting as the driver's components receive it ("Name=Value" sets, "Name" asks
// for the current value; "Name[i]" addresses item i): pa(name) tells
// whether the setting is that one (ignoring case), pJ gives its name, pb its index, pM whether it
// only asks; pq/pc give the value as text, pe as a boolean, ph as an int, pL as a long.
using System;
using System.Globalization;

namespace ODataProvider {
    internal sealed class ArgumentReader {
        private readonly string name;
        private readonly int index = -1;
        private readonly string value;

        public ArgumentReader(string setting) {
            setting = setting ?? "";
            int eq = setting.IndexOf('=');
            string key = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
            value = eq < 0 ? null : setting.Substring(eq + 1);
            int open = key.IndexOf('[');
            if (open > 0 && key.EndsWith("]", StringComparison.Ordinal)) {
                index = int.Parse(key.Substring(open + 1, key.Length - open - 2), CultureInfo.InvariantCulture);
                key = key.Substring(0, open);
            }
            name = key;
        }

        public bool pa(string settingName) { return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase); }

        public string pJ() { return name; }

        public int pb() { return index; }

        public bool pM() { return value == null; }

        public string pq() { return value; }

        public string pc() { return value; }

        public bool pe() {
            string v = (value ?? "").Trim();
            return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1" || v.Equals("yes", StringComparison.OrdinalIgnoreCase) || v.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        public int ph() { return int.Parse(value.Trim(), CultureInfo.InvariantCulture); }

        public long pL() { return long.Parse(value.Trim(), CultureInfo.InvariantCulture); }
    }
}
