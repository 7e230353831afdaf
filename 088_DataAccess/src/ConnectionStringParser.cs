/*
 * Splits a connection string into successive key/value pairs with a character-level state machine.
 * Each ReadPair call resumes at the stored position and reads one pair into a new ProviderInfo2.
 * It then leaves the position just past the separator that ended the pair, so repeated calls walk
 * the string until null is returned at the end. Keys may contain '=' written as '=='. Values may
 * be bare, or single- or double-quoted with the quote doubled inside, and syntax errors raise
 * ConnectionStringException carrying the current index. The separator and absent-value mode must
 * be set before the first read.
 */
using System;

namespace DataAccess {
    internal class ConnectionStringParser {
        private readonly string connectionString;
        /// <summary>
        /// Index of the next unread character. It persists across ReadPair calls and only moves
        /// forward.
        /// </summary>
        private int position;
        /// <summary>
        /// Scratch buffer reused for the key and then the value of the current pair. It is
        /// truncated at the start of each pair and again once the key has been taken.
        /// </summary>
        private TextBuffer buffer;
        /// <summary>
        /// When true, a key with no '=' yields a pair with a null Location instead of a syntax
        /// error, whether the key is followed by the separator or ends the string.
        /// </summary>
        private bool allowAbsentValues = false;
        private bool useBraceQuotes = false;
        private Char separator = ';';

        /// <summary>
        /// A null string is rejected here, so ReadPair can index the string without null checks.
        /// </summary>
        public ConnectionStringParser(string outCCS) {
            if(outCCS == null) {
                throw ErrorFactory.Y("ConnectionStringException", "The connection string is invalid.");
            }
            this.connectionString = outCCS;
            this.position = 0;
            this.buffer = new TextBuffer();
        }

        public void SetAllowQuotedKeys(bool p) {
            this.allowAbsentValues = p;
        }

        public void SetSeparator(char p) {
            this.separator = p;
        }

        /// <summary>
        /// Returns null only when the position is already at or past the end. Otherwise it returns
        /// a pair, even when only separators or whitespace remained, in which case no Name is
        /// assigned.
        /// </summary>
        public ProviderInfo2 ReadPair() {
            ProviderInfo2 kvp = null;
            if(this.position >= this.connectionString.Length) {
                return null;
            }
            kvp = new ProviderInfo2();
            this.buffer.Truncate(0);
            // States: 1 before a key, 2 inside a key, 3 just after '=', 4 before a value, 5 bare
            // value, 6/7 and 8/9 double- and single-quoted value plus the character after a quote,
            // 10 after a closed quoted value, 11 after a NUL, 12 key without value, 13 to 15 brace
            // quoting. For "Key=Val;" the states run 1, 2, 2, 3; then 'V' sets the name and moves
            // to 4, which the block after the switch turns into 5.
            int state = 1;
            int len = this.connectionString.Length;
            char c = '\0';
            bool finished = false;
            // One character can be handled twice: the switch may change the state, and the blocks
            // after the switch then process the same character in the new state. This is how the
            // first value character is consumed right after the key.
            while(this.position < len) {
                c = this.connectionString[this.position];
                switch(state) {
                    case 1: // StateNormal
                        if(this.separator == c || Char.IsWhiteSpace(c)) {
                            break;
                        } else if(c == 0) {
                            // A NUL before any key ends the pair's parsing. From state 11 only
                            // NULs and whitespace may follow.
                            state = 11; // StateTerminate
                        } else if('=' == c) {
                            state = 3; // StateUnescapedValue
                        } else {
                            state = 2; // StateKeyName
                            this.buffer.Append(c);
                        }
                        break;
                    case 2: //StateKeyName
                        if('=' == c) {
                            state = 3;
                        } else if(this.allowAbsentValues && this.separator == c) {
                            state = 12; // StateValueAbsent;
                            kvp.Name = ConnectionStringParser.TrimTrailing(this.buffer);
                            kvp.Version = StringUtil.aw(kvp.Name);
                        } else {
                            this.buffer.Append(c);
                        }
                        break;
                    case 3: // StateUnescapedValue
                        // A second '=' right after the first is an escaped '=' inside the key, so
                        // "a==b=c" gives key "a=b" and value "c".
                        if('=' == c) {
                            state = 2; // StateKeyName;
                            this.buffer.Append('=');
                        } else {
                            // The key ends at the first character after '=' that is not '='. Only
                            // trailing whitespace needs trimming because state 1 already skipped
                            // leading whitespace, so "  Key  =v" gives "Key".
                            kvp.Name = ConnectionStringParser.TrimTrailing(this.buffer);
                            kvp.Version = StringUtil.aw(kvp.Name);
                            // The key is checked through Version, the value StringUtil.aw derives
                            // from Name. A null or empty Version is rejected, and IsValidKeyName
                            // then rejects a leading separator or whitespace and any embedded NUL.
                            if(null == kvp.Version || kvp.Version.Length == 0) {
                                throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                            } else if(!ConnectionStringParser.IsValidKeyName(kvp.Version, this.separator)) {
                                throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string key name [{0}]", kvp.Version);
                            }
                            this.buffer.Truncate(0);
                            state = 4; // StateNormal
                        }
                        break;
                    case 6: // StateDoubleQuotedValue
                        if('"' == c) {
                            // A quote here may close the value or begin a doubled quote; state 7
                            // decides from the next character.
                            state = 7; // StateQuotedValue
                        } else if(c == 0) {
                            throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                        } else {
                            this.buffer.Append(c);
                        }
                        break;
                    case 7: // StateQuotedValue
                        // A doubled quote stores one quote, so "x""y" becomes x"y. Any other
                        // character ends the value, whose content is kept untrimmed.
                        if('"' == c) {
                            state = 6; // StateDoubleQuotedValue
                            this.buffer.Append(c);
                        } else {
                            kvp.Location = ConnectionStringParser.TrimValue(this.buffer, false);
                            state = 10; // StateEmbeddedValue
                        }
                        break;
                    case 8: // StateSingleQuotedValue
                        if('\'' == c) {
                            state = 9; // StateQuotedValue
                        } else if(c == 0) {
                            throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                        } else {
                            this.buffer.Append(c);
                        }
                        break;
                    case 9: // StateQuotedValue
                        if('\'' == c) {
                            state = 8; // StateSingleQuotedValue
                            this.buffer.Append(c);
                        } else {
                            kvp.Location = ConnectionStringParser.TrimValue(this.buffer, false);
                            state = 10; // StateEmbeddedValue
                        }
                        break;
                    case 13: // StateBraceQuotedValue
                        if('}' == c) {
                            // A '}' inside a brace-quoted value is written as '}}', the same
                            // doubling rule used for quotes.
                            state = 14;
                        } else if(c == 0) {
                            throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                        } else {
                            this.buffer.Append(c);
                        }
                        break;
                    case 15:
                        if('}' == c) {
                            state = 13; // StateBraceQuotedValue
                        } else {
                            // A single '}' at the start of a value is kept as literal text, and
                            // the current character continues an unquoted value.
                            this.buffer.Append('}');
                            state = 5; // StateUnquotedValue
                        }
                        break;
                    case 14:
                        if('}' == c) {
                            state = 13; // StateBraceQuotedValue
                            this.buffer.Append(c);
                        } else {
                            kvp.Location = ConnectionStringParser.TrimValue(this.buffer, false);
                            state = 10; // StateEmbeddedValue
                        }
                        break;

                    case 11: // StateTerminate
                        // After a NUL, anything other than further NULs or whitespace is a syntax
                        // error.
                        if(c == 0 || Char.IsWhiteSpace(c)) {
                            break;
                        } else {
                            throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                        }
                    default:
                        throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);

                    case 4: // StateNormal
                    case 5: // StateUnquotedValue
                    case 10: // StateEmbeddedValue
                        break;
                } // switch
                // State 5 collects a bare value up to the next separator; quote characters inside
                // it are kept as text.
                if(state == 5) { // StateUnquotedValue
                    if(this.separator == c) {
                        finished = true;
                    } else {
                        this.buffer.Append(c);
                    }
                }
                else if(state == 4) { // StateNormal
                    // The first non-blank character of the value chooses its form: quote
                    // characters open quoted states, while a separator or NUL ends the pair with
                    // no value text.
                    if('\'' == c) {
                        state = 8; // StateSingleQuotedValue
                    } else if('"' == c) {
                        state = 6; // StateDoubleQuotedValue
                    } else if(this.useBraceQuotes && '{' == c) {
                        state = 13; // StateBraceQuotedValue
                    } else if(this.useBraceQuotes && '}' == c) {
                        state = 15;
                    } else if(this.separator == c) {
                        finished = true;
                    } else if(c == 0) {
                        finished = true;
                    } else if(Char.IsWhiteSpace(c)) {
                        // Whitespace before the value is skipped; whitespace alone still gives an
                        // empty value.
                        kvp.Location = "";
                    } else {
                        state = 5; // StateUnquotedValue
                        this.buffer.Append(c);
                    }
                }
                else if(state == 10 || state == 12) { // StateEmbeddedValue
                    // After a closing quote only whitespace may come before the separator or a
                    // NUL, so "a='x'y" is rejected.
                    if(!Char.IsWhiteSpace(c)) {
                        if(this.separator == c) {
                            finished = true;
                        } else if(c == 0) {
                            state = 11;     // StateTerminate
                        } else {
                            throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                        }
                    }
                }
                // Breaking before the increment leaves the position on the separator; the code
                // after the loop steps over it.
                if(finished) {
                    break;
                }
                ++this.position;
            }
            // When the string runs out, the last state settles the pair: an unclosed quote is an
            // error, and a bare key is accepted only in absent-value mode.
            switch(state) {
                case 2: // StateKeyName
                    if(this.allowAbsentValues) {
                        kvp.Name = ConnectionStringParser.TrimTrailing(this.buffer);
                        kvp.Version = StringUtil.aw(kvp.Name);
                        kvp.Location = null;
                        break;
                    }
                    throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                case 6: // StateDoubleQuotedValue
                case 8: // StateSingleQuotedValue
                case 13: // StateBraceQuotedValue
                    throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                // A trailing "key=" sets the name but assigns no Location.
                case 3: // StateUnescapedValue
                    kvp.Name = ConnectionStringParser.TrimTrailing(this.buffer);
                    kvp.Version = StringUtil.aw(kvp.Name);
                    if(null == kvp.Version || kvp.Version.Length == 0) {
                        throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                    }
                    break;
                case 5: // StateUnquotedValue
                    // Bare values are trimmed on both sides. A bare value ending in a quote
                    // character is rejected, so "a=b'" fails while "a=b'c" keeps its quote.
                    kvp.Location = ConnectionStringParser.TrimValue(this.buffer, true);
                    if(0 < kvp.Location.Length && ('\'' == kvp.Location[kvp.Location.Length - 1] || '"' == kvp.Location[kvp.Location.Length - 1])) {
                        throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                    }
                    break;
                case 7: // StateQuotedValue
                case 9: // StateQuotedValue
                case 10: // StateEmbeddedValue
                case 14:
                    // Quoted values are stored exactly as collected, so spaces inside the quotes
                    // survive.
                    kvp.Location = ConnectionStringParser.TrimValue(this.buffer, false);
                    break;
                case 12: // StateValueAbsent
                    kvp.Location = null;
                    break;
                default:
                    throw ErrorFactory.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", this.position);
                case 1:  // StateNormal
                case 4:  // StateNormal
                case 11: // StateTerminate
                    // These states return here, still stepping over a separator that stopped the
                    // loop.
                    if(this.separator == c && this.position < this.connectionString.Length) {
                        ++this.position;
                    }
                    return kvp;
            }
            // Moves past the separator that ended this pair, so the next call starts at the
            // following key.
            if(this.separator == c && this.position < this.connectionString.Length) {
                ++this.position;
            }
            return kvp;
        }

        /// <summary>
        /// Walks the end index back from the buffer length while the character before it is
        /// whitespace. An all-blank buffer gives an empty range.
        /// </summary>
        private static string TrimTrailing(TextBuffer buffer) {
            int i = buffer.GetLength();
            while(0 < i && Char.IsWhiteSpace(buffer.Y(i - 1))) {
                --i;
            }
            return StringSlicer.i(buffer, 0, i);
        }

        /// <summary>
        /// With tr false the range is the whole buffer, so quoted content keeps its spaces.
        /// </summary>
        private static string TrimValue(TextBuffer buffer, bool tr) {
            int b = buffer.GetLength();
            int i = 0;
            if(tr) {
                // surrounding whitespace is removed for unquoted value, but embedded single-quote-quote and double-quote-quote is not.
                for(; i < b && Char.IsWhiteSpace(buffer.Y(i)); ++i) {
                    ;
                }
                while(0 < b && Char.IsWhiteSpace(buffer.Y(b - 1))) {
                    --b;
                }
            }
            return StringSlicer.i(buffer, i, b);
        }

        private static bool IsValidKeyName(string keyname, char q) {
            return ((null != keyname)
                && (0 < keyname.Length)
                && (q != keyname[0])
                && !Char.IsWhiteSpace(keyname[0])
                && (-1 == keyname.IndexOf('\0')));
        }
    }
}
