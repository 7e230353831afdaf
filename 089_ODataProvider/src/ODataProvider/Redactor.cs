/*
 * Masks sensitive values in text, interns substrings of a SqlStringBuilder, and decodes byte
 * chunks into characters for an ICharWriter. Redactor holds key names and start/end marker rules.
 * RedactUsing picks a format from the content type, runs a cached per-format regex rule for each
 * stored key and then each skip field, and finally runs the marker rules in the order they were
 * added. SubstringPool hashes a character range and returns the stored string when an equal one
 * exists, adding it otherwise. StreamingDecoder feeds bytes through a Decoder, carries unconsumed
 * bytes into the next Write, and passes the decoded characters to the writer.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ODataProvider
{
    /// <summary>
    /// Modifies existing data to remove sensitive information.
    /// </summary>
    internal class Redactor
    {
        /// <summary>
        /// A key already stored is ignored, so a key added twice still gets only one rule pass per
        /// RedactUsing call.
        /// </summary>
        public void AddIfMissing(String s)
        {
            if (keys.Contains(s)) return;
            keys.Add(s);
        }

        /// <summary>
        /// Passes the element at each index from 0 up to h.Ux() to AddIfMissing, so duplicates
        /// within h or already stored are dropped.
        /// </summary>
        public void AddAll(ItemList2<String> h)
        {
            for (int j = 0; j < h.Ux(); ++j)
            {
                AddIfMissing(h.VI(j));
            }
        }

        /// <summary>
        /// Stores a start/end marker rule; these run after every key and skip-field rule, in the
        /// order they were added, and are not cached.
        /// </summary>
        public void AddRule(String s, String t)
        {
            rules.Add(new RedactionRule(s, t));
        }

        /// <summary>
        /// Rules are cached under the format plus the key, so a key's regex text is built once per
        /// format; on a miss the new rule is stored and returned directly.
        /// </summary>
        private RedactionRule GetRule(RedactionFormat b, String s)
        {
            String key = RedactionRule.BuildCacheKey(b, s);
            if (!this.ruleCache.ContainsKey(key))
            {
                RedactionRule rule = new RedactionRule(b, s);
                this.ruleCache.N(key, rule);
                return rule;
            }
            return this.ruleCache.N(key);
        }

        public String Redact(String data, String contentType)
        {
            return RedactUsing(data, contentType, null);
        }

        /// <summary>
        /// Key rules run first, then skip fields, then marker rules; each step receives the output
        /// of the step before it.
        /// </summary>
        public String RedactUsing(String data, String contentType, String[] skipfields)
        {
            contentType = StringUtil.NU(contentType);

            // Header is the fallback when the content type is empty or matches none of the checks
            // below.
            RedactionFormat contentKind = RedactionFormat.Header;
            if (!StringUtil.Nm(contentType))
            {
                // The "key_value" test is made before the substring tests, so it wins over any
                // json or xml text; for example "application/json; charset=utf-8" contains "json"
                // and selects Json.
                if (StringUtil2.f(contentType, "key_value"))
                {
                    contentKind = RedactionFormat.KeyValue;
                }
                else if (contentType.Contains("json") || contentType.Contains("javascript"))
                {
                    contentKind = RedactionFormat.Json;
                }
                else if (contentType.Contains("xml"))
                {
                    contentKind = RedactionFormat.Xml;
                }
            }

            for (int i = 0; i < keys.Ux(); ++i)
            {
                String k = keys.VI(i);
                data = GetRule(contentKind, k).Apply(data);
            }

            // Skip fields are redacted like stored keys for this call only; their rules still go
            // into the cache but the fields are not added to keys.
            if (skipfields != null)
            {
                for (int i = 0; i < skipfields.Length; ++i)
                {
                    String k = skipfields[i];
                    data = GetRule(contentKind, k).Apply(data);
                }
            }

            for (int i = 0; i < rules.Ux(); ++i)
            {
                data = rules.VI(i).Apply(data);
            }
            return data;
        }

        private KeyValueMap<String, RedactionRule> ruleCache = new KeyValueMap<String, RedactionRule>();

        private ItemList2<String> keys = new ItemList2<String>();
        private ItemList2<RedactionRule> rules = new ItemList2<RedactionRule>();

        public static String[] DefaultTokenKeys = { "access_token", "refresh_token" };
        public static String[] DefaultHeaderNames = { "oauth_token", "Authorization" };
    }

    internal sealed class RedactionRule
    {
        /// <summary>
        /// Builds a regex from the template for the given format by putting the key in place of
        /// each %K%. The regex receives the key after StringUtil.IZ, while the replacement text
        /// receives it unchanged. Only the four regex formats are expected here; any other leaves
        /// patternRegEx null, and the Replace call below then throws.
        /// </summary>
        public RedactionRule(RedactionFormat contentKind, String pattern)
        {
            this.format = contentKind;
            this.startPattern = null;
            this.endPattern = null;

            string patternRegEx = null;
            string replaceOn = null;

            switch (format)
            {
                case RedactionFormat.Json:
                    // Matches "key" : "value" with a quoted, non-empty value, ending at the first
                    // closing quote that is followed by optional space and a comma or brace.
                    // {"access_token" : "abc", "n":1} becomes {"access_token": "******", "n":1};
                    // unquoted values such as numbers are not matched.
                    patternRegEx = "\"{1}%K%\"{1}\\s*:{1}\\s*\"{1}.+?\"{1}(?=\\s*[,}])";
                    replaceOn = "\"%K%\": \"******\"";
                    break;
                case RedactionFormat.Xml:
                    // Keeps an optional namespace prefix on each tag ($1, $3) and the attributes
                    // ($2), and replaces text content that holds no '<'. For example, <ns:token
                    // a="1">abc</ns:token> becomes <ns:token a="1">******</ns:token>.
                    patternRegEx = "<([^>:]+:)?%K%([^>]*)>[^<]+</([^:>]+:)?%K%\\s*>";
                    replaceOn = "<$1%K%$2>******</$3%K%>";
                    break;
                case RedactionFormat.Header:
                    // The alternatives are tried in order: key="value" followed by ',' or '&';
                    // key=value followed by '&'; key: or key= followed by the rest of the line and
                    // its line break. "Authorization: Bearer abc\r\nHost: h" becomes
                    // "Authorization: ******\r\nHost: h". The lookaheads leave the ',' or '&' in
                    // place.
                    patternRegEx = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
                    replaceOn = "%K%: ******\r\n";
                    break;
                case RedactionFormat.KeyValue:
                    patternRegEx = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
                    // Uses the same match as Header, but the replacement adds no line break, so a
                    // matched line ending is dropped.
                    replaceOn = "%K%:******";
                    break;
            }
            string patternRegExEscaped = patternRegEx.Replace("%K%", StringUtil.IZ(pattern));
            this.regexPattern = patternRegExEscaped;
            this.replacement = replaceOn.Replace("%K%", pattern);
        }

        /// <summary>
        /// Marker rules have no regex; Apply uses the Anything branch and masks text between each
        /// startPattern and the next endPattern.
        /// </summary>
        public RedactionRule(String startPattern, String endPattern)
        {
            this.format = RedactionFormat.Anything;

            this.regexPattern = null;
            this.replacement = null;

            this.startPattern = startPattern;
            this.endPattern = endPattern;
        }

        /// <summary>
        /// Marker loop: find the start marker, find the end marker after it, and put "******"
        /// between them. pwlen is how much shorter the text became, so the next search begins just
        /// past the end marker in the new string. Take "[abcdefghij]" with markers "[" and "]": end
        /// is 11, pwlen is 11-1-6=4, and the next start is 11+1-4=8, just after "]" in "[******]".
        /// A start marker with no end marker after it stops the loop.
        /// </summary>
        public String Apply(String data)
        {
            if (this.format == RedactionFormat.Anything)
            {
                int start = 0;
                int startPatternLength = startPattern.Length;
                int endPatternLength = endPattern.Length;

                for (; ; )
                {
                    start = data.IndexOf(startPattern, start);
                    if (start == -1) break;

                    int end = data.IndexOf(endPattern, start + startPatternLength);
                    if (end == -1) break;
                    int pwlen = end - (start + startPatternLength) - "******".Length;

                    data = StringUtil2.d(data, 0, start + startPatternLength) + "******" + StringUtil2.d(data, end);
                    start = end + endPatternLength - pwlen;
                }
                return data;
            }
            else
            {
                // Keys match case-insensitively, but the replacement writes the key as it was
                // registered, so "AUTHORIZATION: x" under the key "Authorization" comes out as
                // "Authorization: ******\r\n".
                return Regex.Replace(data, regexPattern, replacement, RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// The NUL separator keeps the format prefix apart from the key text in the cache key.
        /// Anything yields null, so marker rules are never looked up here.
        /// </summary>
        public static String BuildCacheKey(RedactionFormat contentKind, String pattern)
        {
            switch (contentKind)
            {
                case RedactionFormat.Json:
                    return "json\x0" + pattern;
                case RedactionFormat.Xml:
                    return "xml\x0" + pattern;
                case RedactionFormat.Header:
                    return "header\x0" + pattern;
                case RedactionFormat.KeyValue:
                    return "keyvalue\x0" + pattern;
                default:
                    return null;
            }
        }

        private readonly RedactionFormat format;
        private String regexPattern;
        private readonly String replacement;
        private readonly String startPattern;
        private readonly String endPattern;
    }

    /// <summary>
    /// Immutable pair; both fields are readonly and set only by the constructor.
    /// </summary>
    internal sealed class NamePair
    {
        public NamePair(String key, String value)
        {
            this.Name = key;
            this.Value = value;
        }

        public readonly String Name;
        public readonly String Value;
    }

    /// <summary>
    /// Custom String pool, like the standard one, but simpler data structure.
    /// </summary>
    internal class SubstringPool
    {
        /// <summary>
        /// The starting mask: 31 gives 32 buckets, and a bucket is chosen with hash &amp; mask, so
        /// the bucket count must stay a power of two.
        /// </summary>
        static int s_tableSize = 31;

        /// <summary>
        /// Hash holds the full hash, so lookups skip the character compare when hashes differ, and
        /// Grow can rebucket without reading the text again.
        /// </summary>
        internal sealed class PoolEntry
        {
            public string Text;
            public int Hash;
            public SubstringPool.PoolEntry Next;

            /// <summary>
            /// creates a hash node with string, hashcode and next node
            /// </summary>
            /// <param name="b"></param>
            /// <param name="e"></param>
            /// <param name="f"></param>
            public PoolEntry(String b, int e, SubstringPool.PoolEntry f)
            {
                Text = b;
                Hash = e;
                Next = f;
            }
        }

        SubstringPool.PoolEntry[] buckets;
        int count;
        int mask;
        int seed;

        /// <summary>
        /// hashKind selects the hash in InternRange (0 forward, 1 back half, 2 sampled; anything
        /// else throws there). compareKind 0 compares characters from the front, any other value
        /// from the back.
        /// </summary>
        int hashKind;
        int compareKind;

        public SubstringPool() : this(0, 0) { }

        public SubstringPool(int a, int b)
        {
            this.hashKind = a;
            this.compareKind = b;
            this.mask = SubstringPool.s_tableSize;
            this.buckets = new SubstringPool.PoolEntry[this.mask + 1];
            this.seed = (int)Clock.t();
        }

        public String Intern(SqlStringBuilder buffer)
        {
            return this.InternRange(buffer, 0, buffer.W());
        }

        public String Intern(SqlStringBuilder buffer, int start)
        {
            return this.InternRange(buffer, start, buffer.W() - start);
        }

        /// <summary>
        /// An empty range returns String.Empty before hashing, since the hashes read characters at
        /// b without a length check. On a miss the new string is added at the head of its bucket
        /// chain.
        /// </summary>
        public String InternRange(SqlStringBuilder a, int b, int c)
        {
            if (c == 0)
            {
                return String.Empty;
            }
            int num = 0;
            switch (this.hashKind)
            {
                case 0:
                    num = this.HashForward(a, b, c);
                    break;
                case 1:
                    num = this.HashBackward(a, b, c);
                    break;
                case 2:
                    num = this.HashSampled(a, b, c);
                    break;
                default:
                    throw new ArgumentException("hashKind");
            }

            // Process chains
            for (SubstringPool.PoolEntry entry = this.buckets[num & this.mask]; entry != null; entry = entry.Next)
            {
                if (entry.Hash == num && this.Matches(entry.Text, a, b, c))
                {
                    return entry.Text;
                }
            }
            string @string = StringUtil2.C(a, b, b + c);
            return this.AddEntry(@string, a, num);
        }

        /// <summary>
        /// Starts at seed plus length and, for each character, adds ch ^ (num &lt;&lt; 7), with
        /// overflow wrapping. The closing right-shift subtractions bring high bits down into the
        /// low bits the mask keeps.
        /// </summary>
        private int HashForward(SqlStringBuilder a, int b, int c)
        {
            int num = this.seed + c;
            num += (int)a.N(b) ^ num << 7;
            for (int i = b + 1; i < b + c; i++)
            {
                num += (int)a.N(i) ^ num << 7;
            }
            num -= num >> 17;
            num -= num >> 11;
            num -= num >> 5;
            return num;
        }

        /// <summary>
        /// Reads only the back half, from index c-1 down to c/2; for c=5 that is indexes 4, 3 and
        /// 2. Ranges that differ only in their front half get the same hash and are told apart by
        /// Matches.
        /// </summary>
        private int HashBackward(SqlStringBuilder a, int b, int c)
        {
            int num = this.seed + c;
            for (int i = c - 1; i >= c / 2; i--)
            {
                num += (int)a.N(b + i) ^ num << 7;
            }
            num -= num >> 17;
            num -= num >> 11;
            num -= num >> 5;
            return num;
        }

        /// <summary>
        /// Uses only the first, middle and last characters and the length, so many ranges share a
        /// hash and Matches decides equality.
        /// </summary>
        private int HashSampled(SqlStringBuilder a, int b, int c)
        {
            int num = this.seed;
            num = 31 * num * a.N(b).GetHashCode();
            num = 31 * num * a.N(b + c / 2).GetHashCode();
            num = 31 * num * a.N(b + c - 1).GetHashCode();
            return 31 * num * c;
        }

        private string AddEntry(string value, SqlStringBuilder a, int b)
        {
            int num = b & this.mask;
            SubstringPool.PoolEntry entry = new SubstringPool.PoolEntry(value, b, this.buckets[num]);
            this.buckets[num] = entry;
            // Grows when count reaches mask before the increment: the 32nd entry turns 32 buckets
            // into 64, so there is never more than one entry per bucket on average.
            if (this.count++ == this.mask)
            {
                this.Grow();
            }
            return value;
        }

        /// <summary>
        /// Doubles the bucket count (mask 31 to 63) and moves each node by its stored hash; the
        /// order of nodes within a chain may reverse, which lookups do not depend on.
        /// </summary>
        private void Grow()
        {
            int num = (this.mask << 1) + 1;
            SubstringPool.PoolEntry[] array = new SubstringPool.PoolEntry[num + 1];
            foreach (SubstringPool.PoolEntry head in this.buckets)
            {
                SubstringPool.PoolEntry entry = head;
                while (entry != null)
                {
                    int num2 = entry.Hash & num;
                    SubstringPool.PoolEntry next = entry.Next;
                    entry.Next = array[num2];
                    array[num2] = entry;
                    entry = next;
                }
            }
            this.buckets = array;
            this.mask = num;
        }

        /// <summary>
        /// The length check comes first, so the character loops never read past the range; both
        /// directions give the same answer.
        /// </summary>
        private bool Matches(string a, SqlStringBuilder b, int c, int d)
        {
            if (a.Length != d)
            {
                return false;
            }
            if (this.compareKind == 0)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    if (b.N(c + i) != a[i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int j = d - 1; j >= 0; j--)
                {
                    if (b.N(c + j) != a[j])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    internal sealed class StreamingDecoder
    {
        public StreamingDecoder(string encodingName, ICharWriter callout) : this(4096, encodingName, null, callout) { }

        public StreamingDecoder(int bufferSize, ICharWriter callout) : this(bufferSize, "utf-8", null, callout) { }

        /// <summary>
        /// With no replacement string, invalid bytes make Convert throw a DecoderFallbackException.
        /// With one, they decode to that string; when StringUtil.Tw accepts the name against
        /// "utf-8", its first character is kept for Emit.
        /// </summary>
        public StreamingDecoder(int bufferSize, string encodingName, string decoderFallbackReplacement, ICharWriter callout)
        {
            this.writer = callout;

            if (String.IsNullOrEmpty(decoderFallbackReplacement))
            {
                this.decoder = Encoding.GetEncoding(StringUtil.CA(encodingName), new EncoderExceptionFallback(), new DecoderExceptionFallback()).GetDecoder();
            }
            else
            {
                this.decoder = Encoding.GetEncoding(StringUtil.CA(encodingName), new EncoderExceptionFallback(), new DecoderReplacementFallback(decoderFallbackReplacement)).GetDecoder();
            }

            this.chars = new char[bufferSize];

            if (StringUtil.Tw(encodingName, "utf-8") && !String.IsNullOrEmpty(decoderFallbackReplacement))
            {
                this.replacementChar = decoderFallbackReplacement[0];
            }
        }

        /// <summary>
        /// Leftover bytes from the last Write are decoded first, so the characters stay in order.
        /// The loop is needed because the char buffer can fill before all input is consumed:
        /// amtDecoded counts bytes consumed and amtUsed counts chars produced. flush is false, so
        /// the decoder keeps a partial multi-byte sequence for the next call.
        /// </summary>
        public void Write(byte[] bytes, int offset, int bytesCount)
        {
            if (this.leftoverBytes != null)
            {
                this.FlushLeftover();
            }

            int num = bytesCount;
            bool flag = false;
            while (!flag && num > 0)
            {
                int amtDecoded;
                int amtUsed;
                this.decoder.Convert(bytes, offset, num, this.chars, 0, this.chars.Length, false, out amtDecoded, out amtUsed, out flag);
                offset += amtDecoded;
                num -= amtDecoded;
                this.Emit(amtUsed);
            }

            // Save extra bytes from the last call to Convert.
            if (num > 0)
            {
                // Copying the rest lets the caller reuse its array after Write returns.
                this.leftoverBytes = new byte[num];
                Array.Copy(bytes, offset, this.leftoverBytes, 0, num);
            }
            else
            {
                this.leftoverBytes = null;
            }
        }

        private bool HasReplacementChar()
        {
            return this.replacementChar != '\0';
        }

        /// <summary>
        /// Decodes the saved bytes in one Convert call, limited by the char buffer size. Write then
        /// replaces or clears leftoverBytes afterwards.
        /// </summary>
        private void FlushLeftover()
        {
            bool flag = false;
            int num;
            int textLength;
            this.decoder.Convert(this.leftoverBytes, 0, this.leftoverBytes.Length, this.chars, 0, this.chars.Length, false, out num, out textLength, out flag);
            this.Emit(textLength);
        }

        /// <summary>
        /// Passes the first a characters to the writer, first changing any U+FFFD (65533) into
        /// replacementChar when one is set. A null writer discards the output.
        /// </summary>
        private void Emit(int a)
        {
            if (this.writer != null && a > 0)
            {
                for (int i = 0; this.HasReplacementChar() && i < a; i++)
                {
                    if (chars[i] == 65533)
                    {
                        chars[i] = this.replacementChar;
                    }
                }
                this.writer.WriteChars(this.chars, 0, a);
            }
        }

        private ICharWriter writer;

        private Decoder decoder;
        private byte[] leftoverBytes;
        private char[] chars;

        private char replacementChar;
    }

    /// <summary>
    /// Mutable pair; unlike NamePair, both fields can be reassigned after construction.
    /// </summary>
    internal class TextPair
    {
        public TextPair(String key, String value)
        {
            this.First = key;
            this.Second = value;
        }

        public String First;
        public String Second;
    }
}
