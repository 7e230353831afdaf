/*
 * Provides two lookup helpers: a fixed table from numeric code pages to encoding names, and a
 * reader that turns ini-style text into sections of key/value entries. CodePageTable fills
 * CodePageNames in its static constructor, and ResolveCodePageName maps a numeric string through
 * it, passing other input through. IniFile.Parse walks the text line by line, opening an
 * IniSection at each bracketed line and handing every other line to the current section's AddLine,
 * which records items, comments and blanks as IniEntry objects. Section and key names are
 * lower-cased both when indexed and when looked up, so lookups ignore case while GetName and
 * returned keys keep their spelling.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class EmptyStringArrayHolder
    {
        private static string[] empty = new string[0];
    }
}

namespace OAuthClient
{
    internal class CodePageTable
    {

        /// <summary>
        /// Created in the static constructor, where it guards the filling of CodePageNames; it is
        /// null before that.
        /// </summary>
        public static object LockObject = null;

        public static VariableDictionary<int, string> CodePageNames = new VariableDictionary<int, string>();
        static CodePageTable()
        {
            LockObject = new object();
            lock (LockObject)
            {
                // The table is filled only when CodePageNames.V() returns 0.
                if (CodePageNames.V() == 0)
                {
                    CodePageNames.S(37, "IBM037");
                    CodePageNames.S(437, "IBM437");
                    CodePageNames.S(500, "IBM500");
                    CodePageNames.S(708, "ASMO-708");
                    CodePageNames.S(720, "DOS-720");
                    CodePageNames.S(737, "ibm737");
                    CodePageNames.S(775, "ibm775");
                    CodePageNames.S(850, "ibm850");
                    CodePageNames.S(852, "ibm852");
                    CodePageNames.S(855, "IBM855"); 
                    CodePageNames.S(857, "ibm857"); 
                    CodePageNames.S(858, "IBM00858"); 
                    CodePageNames.S(860, "IBM860");
                    CodePageNames.S(861, "ibm861");
                    CodePageNames.S(862, "DOS-862"); 
                    CodePageNames.S(863, "IBM863");
                    CodePageNames.S(864, "IBM864"); 
                    CodePageNames.S(865, "IBM865");
                    CodePageNames.S(866, "cp866"); 
                    CodePageNames.S(869, "ibm869"); 
                    CodePageNames.S(870, "IBM870"); 
                    CodePageNames.S(874, "windows-874");
                    CodePageNames.S(875, "cp875");  
                    CodePageNames.S(932, "shift_jis"); 
                    CodePageNames.S(936, "gb2312"); 
                    CodePageNames.S(949, "ks_c_5601-1987"); 
                    CodePageNames.S(950, "big5");
                    CodePageNames.S(1026, "IBM1026");
                    CodePageNames.S(1047, "IBM01047"); 
                    CodePageNames.S(1140, "IBM01140");
                    CodePageNames.S(1141, "IBM01141");
                    CodePageNames.S(1142, "IBM01142"); 
                    CodePageNames.S(1143, "IBM01143"); 
                    CodePageNames.S(1144, "IBM01144"); 
                    CodePageNames.S(1145, "IBM01145"); 
                    CodePageNames.S(1146, "IBM01146"); 
                    CodePageNames.S(1147, "IBM01147"); 
                    CodePageNames.S(1148, "IBM01148"); 
                    CodePageNames.S(1149, "IBM01149"); 
                    CodePageNames.S(1200, "utf-16"); 
                    CodePageNames.S(1201, "unicodeFFFE");
                    CodePageNames.S(1250, "windows-1250");
                    CodePageNames.S(1251, "windows-1251");
                    CodePageNames.S(1252, "windows-1252"); 
                    CodePageNames.S(1253, "windows-1253"); 
                    CodePageNames.S(1254, "windows-1254"); 
                    CodePageNames.S(1255, "windows-1255"); 
                    CodePageNames.S(1256, "windows-1256"); 
                    CodePageNames.S(1257, "windows-1257"); 
                    CodePageNames.S(1258, "windows-1258"); 
                    CodePageNames.S(1361, "Johab"); 
                    CodePageNames.S(10000, "macintosh"); 
                    CodePageNames.S(10001, "x-mac-japanese"); 
                    CodePageNames.S(10002, "x-mac-chinesetrad");  
                    CodePageNames.S(10003, "x-mac-korean");
                    CodePageNames.S(10004, "x-mac-arabic");
                    CodePageNames.S(10005, "x-mac-hebrew"); 
                    CodePageNames.S(10006, "x-mac-greek"); 
                    CodePageNames.S(10007, "x-mac-cyrillic"); 
                    CodePageNames.S(10008, "x-mac-chinesesimp");
                    CodePageNames.S(10010, "x-mac-romanian"); 
                    CodePageNames.S(10017, "x-mac-ukrainian");
                    CodePageNames.S(10021, "x-mac-thai"); 
                    CodePageNames.S(10029, "x-mac-ce");
                    CodePageNames.S(10079, "x-mac-icelandic"); 
                    CodePageNames.S(10081, "x-mac-turkish"); 
                    CodePageNames.S(10082, "x-mac-croatian");
                    CodePageNames.S(12000, "utf-32"); 
                    CodePageNames.S(12001, "utf-32BE"); 
                    CodePageNames.S(20000, "x-Chinese_CNS"); 
                    CodePageNames.S(20001, "x-cp20001");
                    CodePageNames.S(20002, "x_Chinese-Eten"); 
                    CodePageNames.S(20003, "x-cp20003");
                    CodePageNames.S(20004, "x-cp20004");
                    CodePageNames.S(20005, "x-cp20005"); 
                    CodePageNames.S(20105, "x-IA5");
                    CodePageNames.S(20106, "x-IA5-German");
                    CodePageNames.S(20107, "x-IA5-Swedish");
                    CodePageNames.S(20261, "x-cp20261");
                    CodePageNames.S(20269, "x-cp20269");
                    CodePageNames.S(20108, "x-IA5-Norwegian"); 
                    CodePageNames.S(20127, "us-ascii"); 
                    CodePageNames.S(20273, "IBM273"); 
                    CodePageNames.S(20277, "IBM277"); 
                    CodePageNames.S(20278, "IBM278"); 
                    CodePageNames.S(20280, "IBM280");
                    CodePageNames.S(20284, "IBM284");
                    CodePageNames.S(20285, "IBM285"); 
                    CodePageNames.S(20290, "IBM290"); 
                    CodePageNames.S(20297, "IBM297"); 
                    CodePageNames.S(20420, "IBM420");
                    CodePageNames.S(20423, "IBM423");
                    CodePageNames.S(20424, "IBM424"); 
                    CodePageNames.S(20833, "x-EBCDIC-KoreanExtended");
                    CodePageNames.S(20838, "IBM-Thai"); 
                    CodePageNames.S(20866, "koi8-r");
                    CodePageNames.S(20871, "IBM871"); 
                    CodePageNames.S(20880, "IBM880"); 
                    CodePageNames.S(20905, "IBM905"); 
                    CodePageNames.S(20924, "IBM00924");
                    CodePageNames.S(20932, "EUC-JP");
                    CodePageNames.S(20936, "x-cp20936"); 
                    CodePageNames.S(20949, "x-cp20949");
                    CodePageNames.S(21025, "cp1025");
                    CodePageNames.S(21866, "koi8-u"); 
                    CodePageNames.S(28591, "iso-8859-1"); 
                    CodePageNames.S(28592, "iso-8859-2"); 
                    CodePageNames.S(28593, "iso-8859-3"); 
                    CodePageNames.S(28594, "iso-8859-4");
                    CodePageNames.S(28595, "iso-8859-5"); 
                    CodePageNames.S(28596, "iso-8859-6"); 
                    CodePageNames.S(28597, "iso-8859-7"); 
                    CodePageNames.S(28598, "iso-8859-8"); 
                    CodePageNames.S(28599, "iso-8859-9"); 
                    CodePageNames.S(28603, "iso-8859-13"); 
                    CodePageNames.S(28605, "iso-8859-15");
                    CodePageNames.S(29001, "x-Europa");
                    CodePageNames.S(38598, "iso-8859-8-i"); 
                    CodePageNames.S(50220, "iso-2022-jp");
                    CodePageNames.S(50221, "csISO2022JP");
                    // 50220 and 50222 carry the same name, as do 20932 and 51932 apart from letter
                    // case, so a name does not always lead back to a single number.
                    CodePageNames.S(50222, "iso-2022-jp");
                    CodePageNames.S(50225, "iso-2022-kr");
                    CodePageNames.S(50227, "x-cp50227"); 
                    CodePageNames.S(51932, "euc-jp"); 
                    CodePageNames.S(51936, "EUC-CN"); 
                    CodePageNames.S(51949, "euc-kr"); 
                    CodePageNames.S(54936, "GB18030");
                    CodePageNames.S(52936, "hz-gb-2312");
                    CodePageNames.S(57002, "x-iscii-de");
                    CodePageNames.S(57003, "x-iscii-be"); 
                    CodePageNames.S(57004, "x-iscii-ta"); 
                    CodePageNames.S(57005, "x-iscii-te"); 
                    CodePageNames.S(57006, "x-iscii-as"); 
                    CodePageNames.S(57007, "x-iscii-or"); 
                    CodePageNames.S(57008, "x-iscii-ka"); 
                    CodePageNames.S(57009, "x-iscii-ma"); 
                    CodePageNames.S(57010, "x-iscii-gu"); 
                    CodePageNames.S(57011, "x-iscii-pa"); 
                    CodePageNames.S(65000, "utf-7"); 
                    CodePageNames.S(65001, "utf-8");
                }
            }
        }

        /// <summary>
        /// "1252" gives "windows-1252", and " 65001 " gives "utf-8" because int.Parse accepts
        /// surrounding spaces. For "utf-8", null or an overflowing number int.Parse throws, the
        /// exception is swallowed and the input is returned; "99999" parses but has no entry, so it
        /// is returned as well.
        /// </summary>
        public static string ResolveCodePageName(string a)
        {
            int i = -1;
            try
            {
                i = int.Parse(a);
            }
            catch(Exception)
            {
            }
            // An input of "-1" parses to the same value as the failure marker, so it too is
            // returned unchanged.
            if (i == -1 || GetCodePageName(i) == null)
            {
                return a;
            }
            else
            {
                return GetCodePageName(i);
            }
        }

        /// <summary>
        /// Returns null for a number without an entry, which ResolveCodePageName treats as the
        /// signal to return its input.
        /// </summary>
        public static string GetCodePageName(int i)
        {
            if (CodePageNames.ContainsKey(i))
            {
                return CodePageNames.N(i);
            }
            else
            {
                return null;
            }
        }

    }
}

namespace OAuthClient
{

    /// <summary>
    /// A class implementing the "ini" file parser.
    /// </summary>
    internal class IniFile
    {

        private VariableDictionary<string, int> sectionIndex = new VariableDictionary<string, int>();

        private ItemQueue<IniSection> sections = new ItemQueue<IniSection>();

        public IniFile()
        {
            // add empty section representing the base items of the file
            this.sectionIndex.S("", sections.H());
            // The unnamed section is registered under "" with a position taken before Add, the
            // same order Parse uses for named sections; HasSection(null) and HasSection("") look
            // up that key.
            sections.Add(new IniSection(null));
        }

        /// <summary>
        /// Gets back the names of all the sections.
        /// </summary>
        /// <returns>The names of the sections.</returns>
        public ItemQueue<string> GetSectionNames()
        {
            // Names come out in list order, and the first is null, the name given to the unnamed
            // base section.
            ItemQueue<string> e = new ItemQueue<string>();
            for (int i = 0; i < sections.H(); i++)
            {
                e.Add(sections.P(i).GetName());
            }
            return e;
        }

        /// <summary>
        /// Gets the keys for a section.
        /// </summary>
        /// <param name="a">The section name.</param>
        /// <returns>A vector of the keys for the section.</returns>
        public ItemQueue<string> GetKeys(string a)
        {
            return GetKeysMatching(a, null);
        }

        /// <summary>
        /// Gets the keys for a section.
        /// </summary>
        /// <param name="a">The section name.</param>
        /// <param name="c">Not null to get only keys that match this pattern.</param>
        /// <returns>A vector of the keys for the section.</returns>
        public ItemQueue<string> GetKeysMatching(string a, string c)
        {
            // A null section name means the unnamed base section; an unknown section returns null
            // rather than an empty queue.
            if (a == null)
            {
                a = "";
            }
            a = a.ToLower();
            if (!sectionIndex.ContainsKey(a))
            {
                return null;
            }
            int d = sectionIndex.N(a);
            // Filtering by c is left to IniSection.FindKeys, which returns item keys and never
            // comment or blank lines.
            return sections.P(d).FindKeys(c);
        }

        /// <summary>
        /// Returns whether the specified section exists in the ini file.
        /// </summary>
        /// <param name="a">Section name.</param>
        /// <returns>true if the section exists, false otherwise.</returns>
        public bool HasSection(string a)
        {
            if (a == null)
            {
                a = "";
            }
            return sectionIndex.ContainsKey(a.ToLower());
        }

        /// <summary>
        /// Gets a value by key.
        /// </summary>
        /// <param name="a">Section name.</param>
        /// <param name="e">Key name.</param>
        /// <returns>The value if found, null otherwise.</returns>
        public string GetValue(string a, string e)
        {
            // Null comes back both for an unknown section and for a key the section lacks; the key
            // is lower-cased inside IniSection.GetValue.
            if (a == null)
            {
                a = "";
            }
            a = a.ToLower();
            if (!sectionIndex.ContainsKey(a))
            {
                return null;
            }
            int i = sectionIndex.N(a);
            return sections.P(i).GetValue(e);
        }

        public static IniFile Load(string path)
        {
            return IniFile.LoadWithContext(null, path);
        }

        public static IniFile LoadWithContext(MelmeTro.MIRORELContext context, string path)
        {
            if (StringUtil2.Tk(path))
            {
                throw new TimeParseException("Filename must be set.");
            }
            BinaryValue stream = null;
            // Without a context, the path is opened as a local file and a FileNotFoundException is
            // rewrapped as TimeParseException, while other exceptions from opening pass through;
            // with a context, the stream comes from StringUtil2.k.
            if (context == null)
            {
                try
                {
                    stream = new LocalFileWriter(new BinaryInputStream(path));
                }
                catch (System.IO.FileNotFoundException e)
                {
                    throw new TimeParseException("Cannot open file: " + StringUtil2.wZ(e));
                }
            }
            else
            {
                stream = StringUtil2.k(context, path);
            }
            return Parse(stream);
        }

        // Loads an ini file from an input stream
        internal static IniFile Parse(BinaryValue inputStream)
        {
            if (inputStream == null)
            {
                throw new TimeParseException("InputStream is null.");
            }

            IniFile iniFile = new IniFile();
            // The text is split with "\n" as separator, and each line is run through
            // StringUtil2.ET before the header test; AddLine applies ET again.
            string[] lines = StringUtil2.EY(StringUtil2.uy(StringUtil2.k(inputStream), "utf-8"), false, "\n");
            // Lines before the first header belong to the unnamed section the constructor created.
            IniSection current = iniFile.sections.P(0);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = StringUtil2.ET(lines[i]);
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // New section, add it to the list
                    string item = StringHelper.S(line, 1, line.Length - 1);
                    current = new IniSection(item);
                    // The section keeps the header text for GetName, while the index key is its
                    // lower-cased form; the position is taken before Add, matching the
                    // constructor's order.
                    iniFile.sectionIndex.S(item.ToLower(), iniFile.sections.H());
                    iniFile.sections.Add(current);
                }
                else
                {
                    current.AddLine(line);
                }
            }
            return iniFile;
        }

        /// <summary>
        /// Strips one pair of matching enclosing quotes, then rewrites backslash escapes; a null
        /// input gives an empty result.
        /// </summary>
        public static string Unescape(string a)
        {
            TextBuilder2 c = new TextBuilder2();
            if (a == null)
            {
                return c.ToString();
            }

            // Strip enclosing quotes.
            if ((a.StartsWith("\"") && a.EndsWith("\"")) || (a.StartsWith("'") && a.EndsWith("'")))
            {
                a = StringHelper.S(a, 1, a.Length - 1);
            }

            for (int k = 0; k < a.Length; k++)
            {
                char l = a[k];
                // A backslash in the last position has no following character and is copied as it
                // is.
                if (l == '\\' && (k < (a.Length - 1)))
                {
                    char m = a[k + 1];
                    switch (m)
                    {
                        case 'x':
                            // The bounds check guarantees four characters after the 'x'; for
                            // "\x0041" HexValue gives 0, 0, 4 and 1, so r is (4 << 4) + 1 = 65,
                            // the character 'A', and k moves past all five extra characters.
                            if (k < (a.Length - 5))
                            {
                                char n = a[k + 2];
                                char o = a[k + 3];
                                char p = a[k + 4];
                                char q = a[k + 5];
                                if (IsHexDigit(n) && IsHexDigit(o) &&
                                    IsHexDigit(p) && IsHexDigit(q))
                                {
                                    char r = (char)((HexValue(n) << 12) +
                                               (HexValue(o) << 8) +
                                               (HexValue(p) << 4) +
                                               HexValue(q));
                                    c.nwd(r);
                                    k += 5;
                                    break;
                                }
                            }
                            // Without four hex digits only the backslash is written here, and the
                            // 'x' and what follows are read as ordinary characters on the next
                            // passes.
                            c.nwd(l);
                            break;
                        // These escapes map to the control codes 8, 12, 10, 13, 9 and 0, and k++
                        // skips the escape letter.
                        case 'b':
                            c.nwd((char)08);
                            k++;
                            break;
                        case 'f':
                            c.nwd((char)12);
                            k++;
                            break;
                        case 'n':
                            c.nwd((char)10);
                            k++;
                            break;
                        case 'r':
                            c.nwd((char)13);
                            k++;
                            break;
                        case 't':
                            c.nwd((char)9);
                            k++;
                            break;
                        case '0':
                            c.nwd((char)0);
                            k++;
                            break;
                        // Escaped quotes, separators, comment markers and the backslash itself
                        // keep only the character after the backslash, so "\=" yields "=" and
                        // AddLine's scan does not stop at it.
                        case '"':
                        case '\'':
                        case ';':
                        case '#':
                        case ':':
                        case '=':
                        case '\\':
                            c.nwd(m);
                            k++;
                            break;
                        // For any other character, such as in "\q", the backslash is kept and the
                        // next pass copies the 'q', so the sequence comes through unchanged.
                        default:
                            c.nwd(l);
                            break;
                    }
                }
                else
                {
                    c.nwd(l);
                }
            }
            return c.ToString();
        }

        private static bool IsHexDigit(char a)
        {
            if (a >= '0' && a <= '9')
            {
                return true;
            }
            else if (a >= 'A' && a <= 'F')
            {
                return true;
            }
            else if (a >= 'a' && a <= 'f')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Valid only for characters IsHexDigit accepts. Lower-case letters first drop by 32 to
        /// their upper-case offsets, then any letter drops by 7 more: 'a' gives 49, then 17, then
        /// 10; 'F' gives 22, then 15; '9' stays 9.
        /// </summary>
        private static int HexValue(char a)
        {
            int i = a - '0';
            if (a >= 'a' && a <= 'f')
            {
                i -= (int)('a' - 'A');
            }

            if (i > 9)
            {
                i -= 7;
            }
            return i;
        }

    }

    /// <summary>
    /// The class represents a section of an ini file.
    /// </summary>
    internal sealed class IniSection
    {

        public IniSection(string a)
        {
            name = a;
        }

        /// <summary>
        /// Returns the name associated with this object/section.
        /// </summary>
        /// <returns>The name of the ini file section.</returns>
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Returns all keys belonging to this section.
        /// </summary>
        /// <param name="b">Not null to get only keys that match this pattern.</param>
        /// <returns>All the keys in the section.</returns>
        public ItemQueue<string> FindKeys(string b)
        {
            ItemQueue<string> a = new ItemQueue<string>();
            for (int i = 0; i < entries.H(); i++)
            {
                IniEntry ee = entries.P(i);
                if (ee.Kind == 0)
                {
                    // When StringUtil2.Tk(b) holds or b is "*", every item key is returned;
                    // otherwise key and pattern are both lower-cased before GlobMatcher.IsMatch,
                    // and matching keys come back in their stored spelling and file order.
                    if (StringUtil2.Tk(b) || b.Equals("*") || GlobMatcher.IsMatch(ee.Key.ToLower(), b.ToLower()))
                    {
                        a.Add(ee.Key);
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// Gets a value based on the key.
        /// </summary>
        /// <param name="b">The key.</param>
        /// <returns>The value if found, null otherwise.</returns>
        public string GetValue(string b)
        {
            // A null key is looked up as "". A key whose line had no separator has a null Value,
            // so the caller cannot tell it apart from a missing key.
            if (b == null)
            {
                b = "";
            }
            b = b.ToLower();
            if (!keyIndex.ContainsKey(b))
            {
                return null;
            }
            int i = keyIndex.N(b);
            return entries.P(i).Value;
        }

        /// <summary>
        /// Parses a line, appending it to the end of the list.
        /// </summary>
        /// <param name="b">The line.</param>
        public void AddLine(string b)
        {
            // Lines are classified in order: blank (Kind 2), then comment when starting with ';'
            // or '#' (Kind 1), else item (Kind 0); comments and blanks keep the whole line in
            // Value and never reach keyIndex.
            b = StringUtil2.ET(b);
            IniEntry ni = new IniEntry();
            if (StringUtil2.Tk(b))
            {
                ni.Kind = 2;
                ni.Value = b;
            }
            else if (b.StartsWith(";") || b.StartsWith("#"))
            {
                ni.Kind = 1;
                ni.Value = b;
            }
            else
            {
                ni.Kind = 0;

                // Look for a Key=Value pair.
                bool quoted = (b.StartsWith("\"") || b.StartsWith("'"));
                char quote = b[0];
                int i = (quoted ? 1 : 0);
                // The scan stops at the first '=' or ':' outside quotes, a backslash skips the
                // next character, and a leading quote is closed by the same character. For "a=b"=c
                // the '=' inside the quotes is passed over, the quote at index 4 ends quoting and
                // the '=' at index 5 stops i, so the key is a=b once Unescape strips the quotes,
                // and the value is c.
                for (; i < b.Length; i++)
                {
                    char ch = b[i];
                    if (ch == '\\' && i < (b.Length - 1))
                    {
                        i++;
                    }
                    else if (quoted && (ch == quote))
                    {
                        quoted = false;
                    }
                    else if (!quoted && (ch == '=' || ch == ':'))
                    {
                        break;
                    }
                }
                ni.Key = IniFile.Unescape(StringUtil2.ET(StringHelper.S(b, 0, i)));
                // With no separator, i equals b.Length and Value is left null.
                if (i < b.Length)
                {
                    ni.Value = IniFile.Unescape(StringUtil2.ET(StringHelper.S(b, i + 1)));
                }

                // The lower-cased key is registered with the position taken before entries.Add, so
                // it refers to this entry.
                keyIndex.S(ni.Key.ToLower(), entries.H());
            }
            entries.Add(ni);
        }

        private string name;

        /// <summary>
        /// Holds lower-cased item keys against positions in entries; comment and blank lines are in
        /// entries but not here.
        /// </summary>
        private VariableDictionary<string, int> keyIndex = new VariableDictionary<string, int>();

        private ItemQueue<IniEntry> entries = new ItemQueue<IniEntry>();
    }

    /// <summary>
    /// A class for holding values from the ini file inside.
    /// </summary>
    internal sealed class IniEntry
    {

        /// <summary>
        /// May be ITEM (0), COMMENT (1), or BLANK (2).
        /// </summary>
        public int Kind;
        /// <summary>
        /// Details vary between kinds. For ITEMs, this represents the Value.
        /// For COMMENTs and BLANKs, this represents the entire line.
        /// </summary>
        public string Value;
        /// <summary>
        /// Non-null if Kind is 0.
        /// </summary>
        public string Key;
    }

}
