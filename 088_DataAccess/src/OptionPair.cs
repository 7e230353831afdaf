using System;

namespace DataAccess {
    /// <summary>
    /// Define the string name-value pair.
    /// </summary>
    internal sealed class OptionPair {
        /// <summary>
        /// Get the subarray of the chars from the position 'start' to the position 'end'.
        /// The leading and tailer empty spaces would be removed from the output string with
        /// the option 'trim'. The option 'stripQuote' indicates whether char '\"' should be
        /// removed from both ends of the output string.
        /// </summary>
        private static string Slice(char[] chars, int start, int end, bool trim, bool stripQuote) {
            if (trim) {
                while (start < chars.Length && char.IsWhiteSpace(chars[start])) {
                    start++;
                }

                while (end > start && char.IsWhiteSpace(chars[end - 1])) {
                    end--;
                }
            }

            if (stripQuote) {
                if ((start < end) && (chars[start] == '\"')) {
                    start++;
                }

                if ((start < end) && (chars[end - 1] == '\"')) {
                    end--;
                }
            }

            return new string(chars, start, end - start);
        }

        /// <summary>
        /// Parse the argument list from the input string.
        /// </summary>
        /// <param name="argstr">the input string</param>
        public static ObjectList3 ParseParameters(string argstr) {
            return ParseParameterList(argstr, ';');
        }

        /// <summary>
        /// Parse the argument list from the input string.
        /// </summary>
        /// <param name="argstr">the input string</param>
        /// <param name="sep">the separator of arguments</param>
        public static ObjectList3 ParseParameterList(string argstr, char sep) {
            ObjectList3 list = new ObjectList3();
            bool bhsIndex = false;
            int st = 0;
            int ln = 0;
            int jj = 0;
            string name = "";
            string val = "";
            bool com = false;
            char[] ary = new char[0];

            if (argstr != null && argstr.Length > 0) {
                ary = argstr.ToCharArray();
            }

            ln = jj = 0;
            for (; jj < ary.Length; jj++) {
                char c = ary[jj];
                switch (st) {
                    case 0: //gets the arg name
                        if (c == ';') {
                            ln = jj + 1;
                        } else if (c == '=') {
                            name = Slice(ary, ln, jj, true, false);
                            ln = jj + 1;
                            st = 1;
                            if (name.EndsWith("*", StringComparison.Ordinal) || name.Contains("*0")) {
                                bhsIndex = true;
                            }
                        }

                        break;

                    case 1: //gets the arg value
                        if (c == '\"') {
                            com = !com;
                        } else if (c == sep && !com) {
                            val = Slice(ary, ln, jj, true, true);
                            list.Add(new OptionPair(name, val));
                            ln = jj + 1;
                            st = 0;
                        }

                        break;
                }
            }

            if (st == 1) {
                val = Slice(ary, ln, jj, true, true);
                list.Add(new OptionPair(name, val));
            }

            if (bhsIndex) {
                list = MergeIndexed(list);
            }

            return list;
        }

        /// <summary>
        /// Merge the array of NameValuePair parsed from the charset parameter with
        /// the format of "argname0*=utf-8'en-us'tom's%20file;argname0*1=smith.txt;argname1=v1.txt".
        /// </summary>
        /// <param name="args">the input array</param>
        /// <returns>the merged array</returns>
        private static ObjectList3 MergeIndexed(ObjectList3 args) {
            ObjectList3 rt = new ObjectList3();
            while (args.Count > 0) {
                OptionPair nv = (OptionPair) args[0];
                if (!nv.key.Contains("*")) {
                    rt.Add(nv);
                    args.RemoveAt(0);
                    continue;
                }

                //all arguments containing const component 'key'
                string baseKey = GetBaseName(nv.key);
                ObjectList3 alst = new ObjectList3();
                int xhs = args.Count;
                for (int jj = 0; jj < xhs; jj++) {
                    string cs1 = ((OptionPair) args[jj]).key;
                    if (baseKey.Equals(GetBaseName(cs1))) {
                        alst.Add(args[jj]);
                        args.RemoveAt(jj);
                        xhs--;
                        jj--;
                    }
                }

                SortByKey(alst);

                //calculate the combined value from the arguments of 'alst'
                rt.Add(new OptionPair(baseKey, CombineValues(alst)));
            }

            return rt;
        }

        /// <summary>
        /// Get the const sub name of name.
        /// </summary>
        /// <param name="name">the input name</param>
        /// <returns>the sub const name</returns>
        private static string GetBaseName(string name) {
            int idx = name.IndexOf('*');
            if (idx > 0) {
                name = StringUtil2.o(name, 0, idx);
            }

            return name;
        }

        /// <summary>
        /// Sort the arguments by key from lesser to greater.
        /// </summary>
        private static void SortByKey(ObjectList3 args) {
            int xhs = args.Count;
            for (int jj = 0; jj < xhs - 1; jj++) {
                for (int i0 = jj + 1; i0 < xhs; i0++) {
                    string v1 = ((OptionPair) args[jj]).GetKey();
                    string v0 = ((OptionPair) args[i0]).GetKey();

                    if (string.Compare(v1, v0, StringComparison.Ordinal) > 0) {
                        object tmp = args[jj];
                        args.V(args[i0], jj);
                        args.V(tmp, i0);
                    }
                }
            }
        }

        /// <summary>
        /// Get the combined value from all argument values.
        /// </summary>
        /// <param name="alst">the argument list</param>
        private static string CombineValues(ObjectList3 alst) {
            string cs0 = "";
            string cs1 = "";

            for (int jj = 0; jj < alst.Count; jj++) {
                cs0 += ((OptionPair) alst[jj]).GetValue();
            }

            int f1 = cs0.IndexOf('\'', 0);
            int f0 = cs0.IndexOf('\'', f1 + 1);
            if (f1 > 0 && f0 > f1) {
                cs1 = StringUtil2.o(cs0, 0, f1);
                StringUtil2.o(cs0, f1 + 1, f0);
                cs0 = StringUtil2.GO(cs0, f0 + 1);
            }

            byte[] bts = StringUtil2.xI(cs0);
            ByteBuilder sb = new ByteBuilder();
            sb.x(cs1);
            int jj0 = 0;
            while (jj0 < bts.Length) {
                byte bt = bts[jj0++];
                if (bt == '%') {
                    bt = HexCodec.w(bts, jj0);
                    jj0 += 2;
                }

                sb.f(bt);
            }

            return sb.C();
        }

        /// <summary>
        /// Check whether there is argument containing the key.
        /// </summary>
        /// <param name="list">the key-value list</param>
        /// <param name="name">the key value prefix</param>
        public static bool ContainsMatch(ObjectList3 list, string name) {
            for (int ii = 0; ii < list.Count; ii++) {
                if (((OptionPair) list[ii]).MatchesKey(name)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the value according to the key starting from a key-value list.
        /// </summary>
        /// <param name="list">the key-value lsit</param>
        /// <param name="name">the key value prefix</param>
        public static string FindValue(ObjectList3 list, string name) {
            for (int ii = 0; ii < list.Count; ii++) {
                OptionPair nv = (OptionPair) list[ii];
                if (nv.MatchesKey(name)) {
                    return nv.GetValue();
                }
            }

            return "";
        }

        //argument name
        private string key = "";

        //argument value
        private string value = "";

        /// <summary>
        /// Initializes a new instance of <see cref="OptionPair"/> class to the specified key and value.
        /// </summary>
        /// <param name="name">the key</param>
        /// <param name="value">the value</param>
        public OptionPair(string name, string value) {
            key = name;
            this.value = value;
        }

        /// <summary>
        /// Get the name.
        /// </summary>
        public string GetKey() {
            return key;
        }

        /// <summary>
        /// Get the value.
        /// </summary>
        public string GetValue() {
            return value;
        }

        /// <summary>
        /// Check whether the argument name has the string prefix.
        /// </summary>
        /// <param name="prefix">the string prefix</param>
        public bool MatchesKey(string prefix) {
            return StringUtil2.Gd(prefix, key);
        }

        /// <summary>
        /// Convert to the string representation.
        /// </summary>
        public override string ToString() {
            return key + "=\"" + value + "\"";
        }
    }
}
