/*
 * Parses parameter text such as A=(B=1)(C=(D=2)) into ParameterEntry objects stored under
 * upper-cased keys, which Find then looks up. ParameterTokenizer cuts the text into tokens.
 * ParseValue reads a plain word, a double-quoted run or a parenthesised list, and ParseList
 * recurses through ParseValue for nested groups. Parse must run before Find, and each call
 * replaces the earlier results. Malformed input throws an Exception that carries the whole source
 * text.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
  internal sealed class OracleParameterParser {
    private string source;
    private ItemList2<string> keys;
    private KeyValueMap<string, ParameterEntry> entries;

    public
    void Parse(string text) {
      // source is kept only for the messages that Fail builds.
      source = text;
      keys = new ItemList2<string>();
      entries = new KeyValueMap<string, ParameterEntry>();
      OracleParameterParser.ParameterTokenizer tokenizer = new OracleParameterParser.ParameterTokenizer(text);
      string key;
      // A null or empty token means end of input. A token that is not followed by "=" throws
      // through Expect.
      while (!StringUtil.IsNullOrEmpty(key = tokenizer.ReadToken())) {
        this.Expect(tokenizer, "=");
        object value = ParseValue(tokenizer);
        // ParseValue returns null at end of input, so a trailing key with = but no value ends
        // parsing and is not stored.
        if (value == null) {
          break;
        }
        ParameterEntry entry = new ParameterEntry(key.ToUpper(), value);
        keys.Add(entry.GetKey());
        entries.x(entry.GetKey(), entry);
      }
    }

    public ParameterEntry Find(string key) {
      return entries.J(key);
    }

    /// <summary>
    /// Reads (KEY=value) groups back to back while the next token is "("; for example, (A=1)(B=2)
    /// gives a list of two entries.
    /// </summary>
    private ObjectList ParseList(OracleParameterParser.ParameterTokenizer tokenizer) {
      ObjectList list = new ObjectList();
      string next;
      do {
        this.Expect(tokenizer, "(");
        string key = tokenizer.ReadToken();
        this.Expect(tokenizer, "=");
        object value = ParseValue(tokenizer);
        this.Expect(tokenizer, ")");
        ParameterEntry entry = new ParameterEntry(key.ToUpper(), value);
        list.Add((object)entry);
        next = tokenizer.PeekToken();
      } while (next != null && next.Equals("("));
      return list;
    }

    private object ParseValue(OracleParameterParser.ParameterTokenizer tokenizer) {
      string token = tokenizer.PeekToken();
      if (StringUtil.IsNullOrEmpty(token)) {
        return null;
      }
      // Tokens between the quotes are joined with no separator, since the tokenizer drops
      // whitespace; end of input before the closing quote throws through Expect.
      if (token.Equals("\"")) {
        TextBuffer buffer = new TextBuffer();
        tokenizer.ReadToken();
        while (true) {
          token = tokenizer.PeekToken();
          if (StringUtil.IsNullOrEmpty(token)) {
            this.Expect(tokenizer, "\"");
          }
          if (token.Equals("\"")) {
            tokenizer.ReadToken();
            return buffer.ToString();
          }
          tokenizer.ReadToken();
          buffer.Append(token);
        }
      }
      if (token.Equals("(")) {
        return this.ParseList(tokenizer);
      }
      return tokenizer.ReadToken();
    }

    private void Expect(OracleParameterParser.ParameterTokenizer tokenizer, string expected) {
      string found = tokenizer.ReadToken();
      if (found == null || !found.Equals(expected)) {
        this.Fail(StringUtil.YR("Expected {0} but found {1} instead at position {2}.",
          new string[] {
            expected, found, string.Concat((object) tokenizer.GetCursor())
          }));
      }
    }

    private void Fail(string message) {
      throw new Exception("Malformed Oracle Parameters: " + source + "\r\n " + message);
    }

    internal sealed class ParameterTokenizer {
      private string text;
      private int position;
      private TextBuffer buffer;

      public ParameterTokenizer(string text) {
        this.text = text;
        position = 0;
        buffer = new TextBuffer();
      }

      public string PeekToken() {
        int saved = position;
        string token = this.ReadToken();
        position = saved;
        return token;
      }

      /// <summary>
      /// Whitespace is skipped everywhere, even inside a word, so a token ends only at = ( ) " or
      /// at the end; for example, "AB C=(D" gives "ABC", "=", "(", "D". Null comes only when the
      /// cursor starts at the end, while trailing whitespace gives an empty string.
      /// </summary>
      public string ReadToken() {
        if (position >= text.Length) {
          return null;
        }
        while (position < text.Length) {
          char ch = text[position];
          if (ch == ' ' || ch == '\r' || ch == '\n' || ch == '\t') {
            position++;
            continue;
          }
          if (ch == '=' || ch == '(' || ch == ')' || ch == '"') {
            // Text already read ends here, and the delimiter stays unread so it becomes the next
            // token.
            if (buffer.GetLength() != 0) {
              break;
            }
            buffer.Append(ch);
            position++;
            break;
          }
          buffer.Append(ch);
          position++;
        }
        string token = buffer.ToString();
        buffer.Truncate(0);
        return token;
      }

      public int GetCursor() {
        return position;
      }
    }
  }
}
