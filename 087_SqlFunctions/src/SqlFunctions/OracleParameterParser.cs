/*
 * Parses Oracle-style parameter strings of the form NAME=value. A value is a bare word, a
 * double-quoted run of words, or a list of parenthesised NAME=value entries, and list entries can
 * themselves hold lists. Tokenizer splits the text into words and the single-character tokens =,
 * (, ) and ", and its PeekToken lets the parser look ahead without consuming input. Parse fills a
 * map from upper-cased names to NamedValue, and malformed input throws with the whole parameter
 * text in the message.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class ParameterSet {
    internal string Name;
    internal string Kind;
    internal string Value;
  }

  internal sealed class OracleParameterParser {
    private string parameters;
    private ItemList<string> names;
    private TypedHashtable<string, NamedValue> values;

    /// <summary>
    /// Each call replaces earlier results. For "a=1 b=(x=2)(y=3)", A maps to "1", and B maps to a
    /// two-entry list holding X with "2" and Y with "3".
    /// </summary>
    public void Parse(string parameters) {
      this.parameters = parameters;
      this.names = new ItemList<string>();
      this.values = new TypedHashtable<string, NamedValue>();

      Tokenizer parser = new Tokenizer(parameters);

      string name;
      // A null or empty token, as trailing whitespace gives, ends the input.
      while (!StringUtil2.ge(name = parser.NextToken())) {
        skipToken(parser, "=");
        object value = readParameterValue(parser);

        if (value == null) {
          break; // Exit the Loop
        }

        NamedValue p = new NamedValue(name.ToUpper(), value);
        names.Add(p.GetKey());
        values.Put(p.GetKey(), p);
      }
    }

    public NamedValue Get(string name) {
      // Names are stored upper-cased, so the lookup key must be upper case too.
      return values.Get(name);
    }

    private ObjectList parseListParameter(Tokenizer parser) {
      ObjectList l = new ObjectList();
      // Each entry must be exactly ( NAME = value ), and the loop goes on while the next token
      // opens another entry.
      for (string token; ; ) {
        skipToken(parser, "(");
        string name = parser.NextToken();
        skipToken(parser, "=");
        object value = readParameterValue(parser);
        skipToken(parser, ")");

        NamedValue p = new NamedValue(name.ToUpper(), value);
        l.Add(p);

        token = parser.PeekToken();
        if ((token == null) || !token.Equals("(")) {
          break;
        }
      }
      return l;
    }

    // Returns null if an empty value is found, and parses lists
    private object readParameterValue(Tokenizer parser) {
      string token = parser.PeekToken();
      if (StringUtil2.ge(token)) {
        return null;
      }

      // Collects words up to the closing quote; the tokenizer consumes the whitespace between
      // them. Reaching the end of input inside the quotes ends in skipToken's exception.
      if (token.Equals("\"")) {
        TextBuilder v = new TextBuilder();
        parser.NextToken();
        while (true) {
          token = parser.PeekToken();
          if (StringUtil2.ge(token)) {
            skipToken(parser, "\"");
          }

          if (token.Equals("\"")) {
            parser.NextToken();
            return v.ToString();
          }

          parser.NextToken();
          v.oS(token);
        }
      }
      if (token.Equals("(")) {
        return parseListParameter(parser);
      }
      return parser.NextToken();
    }

    private void skipToken(Tokenizer parser, string expected) {
      string found = parser.NextToken();
      if (found == null || !found.Equals(expected)) {
        throw2(StringUtil2.QG("Expected {0} but found {1} instead at position {2}.", new string[] { expected, found, "" + parser.GetPosition() }));
      }
    }

    private void throw2(string message) {
      throw new System.Exception("Malformed Oracle Parameters: " + parameters + "\r\n " + message);
    }

    internal sealed class Tokenizer {
      private string buffer;
      private int position;
      private TextBuilder stringBuilder;

      public Tokenizer(string buffer) {
        this.buffer = buffer;
        position = 0;
        stringBuilder = new TextBuilder();
      }

      public string PeekToken() {
        // Restores the position after reading, so the next NextToken returns the same token.
        int p = position;
        string token = NextToken();
        position = p;
        return token;
      }

      public string NextToken() {
        // Returns null once the position passes the end. Punctuation comes back as its own token;
        // when it follows a word, it ends that word and is left in place for the next call.
        if (position >= buffer.Length) {
          return null;
        }

        while (position < buffer.Length) {
          char c = buffer[position];
          if (c == ' ' || c == '\r' || c == '\n' || c == '\t') {
            position++;
            if (stringBuilder.P() != 0) {
              break;
            }
          } else if (c == '=' || c == '(' || c == ')' || c == '\"') {
            if (stringBuilder.P() == 0) {
              stringBuilder.oS(c);
              position++;
            }
            break;
          }
          else {
            stringBuilder.oS(c);
            position++;
          }
        }

        string value = stringBuilder.ToString();
        stringBuilder.n(0);
        return value;
      }

      public int GetPosition() {
        return position;
      }
    }
  }

  internal sealed class NamedValue {
    private string name;
    private object value;

    public NamedValue(string name, object value) {
      this.name = name;
      this.value = value;
    }

    public string GetKey() {
      return name;
    }

    public bool IsString() {
      return value is string;
    }

    public int GetCount() {
      // Returns 0 for string values.
      if (value is ObjectList) {
        return ((ObjectList)value).GetCount();
      }
      return 0;
    }

    public NamedValue GetItem(int index) {
      // Valid only on a list value; on a string value the cast throws.
      return (NamedValue)((ObjectList)value).Fetch(index);
    }

    public string AsString() {
      // Returns null for list values.
      if (value is string) {
        return (string)value;
      }
      return null;
    }
  }
}
