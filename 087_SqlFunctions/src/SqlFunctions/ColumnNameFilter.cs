namespace SqlFunctions {
  /// <summary>
  /// Filters the characters of a name by a simple character class pattern.
  /// </summary>
  internal sealed class ColumnNameFilter {
    /// <summary>
    /// The minimum length.
    /// </summary>
    private int minLength;
    /// <summary>
    /// The maximum length.
    /// </summary>
    private int maxLength;
    /// <summary>
    /// The character rules.
    /// </summary>
    private ItemList<ColumnNameFilter.CharRange> includeRanges;
    /// <summary>
    /// The negative character rules.
    /// </summary>
    private ItemList<ColumnNameFilter.CharRange> excludeRanges;
    /// <summary>
    /// Represents a character rule.
    /// </summary>
    internal sealed class CharRange {
      /// <summary>
      /// The minimum character.
      /// </summary>
      public char start;
      /// <summary>
      /// The maximum character.
      /// </summary>
      public char end;
      public CharRange() : base() {
        this.start = '\0';
        this.end = '\0';
      }
      /// <summary>
      /// Gets whether the specified character is valid.
      /// </summary>
      /// <param name="c">
      /// the character
      /// </param>
      /// <returns>
      /// true if the character is valid. false otherwise.
      /// </returns>
      public bool Contains(char c) {
        // An end of zero means no range was given, so the rule matches only the start character.
        if (this.end == 0) {
          return c == this.start;
        }
        return c >= this.start && c <= this.end;
      }
    }
    /// <summary>
    /// Initializes with the specified pattern.
    /// </summary>
    /// <param name="b">
    /// the pattern
    /// </param>
    public ColumnNameFilter(string b) : base() {
      // Minus one means no length limit was given in the pattern.
      this.minLength = -1;
      this.maxLength = -1;
      for (int c = 0; c < b.Length; c++) {
        char d = b[c];
        if ('[' == d) {
          // The character after '[' is read without a bounds check, so a pattern ending in '['
          // throws.
          c++;
          d = b[c];
          // A leading '^' makes every rule in this bracket a negative rule.
          bool e = false;
          if (d == '^') {
            e = true;
            c++;
          }
          ColumnNameFilter.CharRange f = null;
          bool g = false;
          for (; c < b.Length; c++) {
            d = b[c];
            if (d == ']') {
              break;
            }
            // A '-' only marks that the next character closes the current range; for example "a-z"
            // gives one rule from 'a' to 'z'.
            if (d == '-') {
              g = true;
            } else {
              // After a '-', the character becomes the end of the open rule and closes it; with no
              // open rule it is dropped.
              if (g) {
                if (f != null) {
                  f.end = d;
                  f = null;
                }
              } else {
                f = this.CreateRange(e);
                f.start = d;
              }
              g = false;
            }
          }
        } else if (d == '{') {
          // "{n}" sets both limits to n; "{m,n}" sets each limit given, so "{,8}" sets only the
          // maximum to 8.
          int j = b.IndexOf('}', c + 1);
          if (j > c) {
            string[] k = StringUtil2.ou(StringHelper.e(b, c + 1, j), false, ',');
            if (k.Length == 1) {
              if (!StringUtil2.ge(k[0])) {
                // A value that does not parse falls back to minus one.
                this.minLength = StringUtil2.z(k[0], -1);
                this.maxLength = this.minLength;
              }
            } else if (k.Length == 2) {
              if (!StringUtil2.ge(k[0])) {
                this.minLength = StringUtil2.z(k[0], -1);
              }
              if (!StringUtil2.ge(k[1])) {
                this.maxLength = StringUtil2.z(k[1], -1);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Builds a string of the allowed characters, replacing the others with an underscore when it is allowed.
    /// </summary>
    /// <param name="b">
    /// the text to parse
    /// </param>
    /// <returns>
    /// the filtered string
    /// </returns>
    public string Filter(string b) {
      TextBuilder c = new TextBuilder();
      char d = '\0';
      // An underscore stands in for disallowed characters only when the pattern allows it;
      // otherwise those characters are dropped.
      if (this.IsAllowed('_')) {
        d = '_';
      }
      for (int e = b.Length, f = 0; f < e; f++) {
        char g = b[f];
        if (this.IsAllowed(g)) {
          c.oS(g);
        } else if (d != 0) {
          c.oS(d);
        }
        // A maxLength of -1 means no limit, so the loop stops only once a set maximum is
        // reached.
        if (this.maxLength >= 0 && c.P() >= this.maxLength) {
          break;
        }
      }
      return c.ToString();
    }
    /// <summary>
    /// Gets whether the specified character can be used.
    /// </summary>
    /// <param name="b">
    /// the character
    /// </param>
    /// <returns>
    /// true if the character can be used. false otherwise.
    /// </returns>
    private bool IsAllowed(char b) {
      // With no include rules, any character not excluded is allowed; with include rules, a
      // character must match one of them.
      bool c = this.includeRanges == null;
      // Exclude rules are checked first, so a negative match wins over any include rule.
      if (this.excludeRanges != null) {
        ItemEnumerator2<ColumnNameFilter.CharRange> d = this.excludeRanges.i();
        try {
          while (d.MoveNext()) {
            if (d.Current.Contains(b)) {
              return false;
            }
          }
        } finally {
           if (d != null) {
            ((System.IDisposable)d).Dispose();
          }
        }
      }
      if (this.includeRanges != null) {
        ItemEnumerator2<ColumnNameFilter.CharRange> d = this.includeRanges.i();
        try {
          while (d.MoveNext()) {
            if (d.Current.Contains(b)) {
              return true;
            }
          }
        } finally {
           if (d != null) {
            ((System.IDisposable)d).Dispose();
          }
        }
      }
      return c;
    }
    /// <summary>
    /// Creates a character rule.
    /// </summary>
    /// <param name="b">
    /// true to create a negative rule.
    /// </param>
    /// <returns>
    /// the rule
    /// </returns>
    private ColumnNameFilter.CharRange CreateRange(bool b) {
      ColumnNameFilter.CharRange c = new ColumnNameFilter.CharRange();
      if (b) {
        if (this.excludeRanges == null) {
          this.excludeRanges = new ItemList<ColumnNameFilter.CharRange>();
        }
        this.excludeRanges.Add(c);
      } else {
        if (this.includeRanges == null) {
          this.includeRanges = new ItemList<ColumnNameFilter.CharRange>();
        }
        this.includeRanges.Add(c);
      }
      return c;
    }
  }
}
