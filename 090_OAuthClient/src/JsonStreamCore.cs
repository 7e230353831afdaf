/*
 * Shared state and path helpers for the JSON stream parsers. ToPathKeyEscaped turns user paths, in
 * slash or dot form or '$'-prefixed forms that NormalizePath rewrites first, into keys rooted at
 * '/json' with '*' replaced by '%', and ConvertMap applies it to every key of a column map. The
 * reader helpers inspect names on the parser's stack to spot array items and empty object keys.
 * ParseError holds the first callback error until ThrowIfError rethrows it.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
  internal partial class JsonStreamCore
  {
    /// <summary>
    /// Markup to check before parsing; ValidateMarkup tests it once and then clears it.
    /// </summary>
    protected internal string Markup;
    public Exception ParseError;
    protected internal string Charset;
    /// <summary>
    /// On by default; JsonStream passes it to ConvertMap so map values are lowercased.
    /// </summary>
    protected internal bool LowerCaseValues;
    /// <summary>
    /// Name the markup must contain; empty means 'json'.
    /// </summary>
    protected internal string ElementName;
    /// <summary>
    /// Wildcard character in path keys; ToPathKeyEscaped turns '*' into it.
    /// </summary>
    public static string PercentMarker;
    public static int FormatNone;
    public static int FormatLines;
    /// <summary>
    /// Capacity table for ConvertMap, scanned in ascending order.
    /// </summary>
    internal static int[] ArrayIndexes;

    public JsonStreamCore()
    {
      this.Charset = "utf-8";
      this.LowerCaseValues = true;
      this.ElementName = "";
    }

    public void SetMarkup(string markup)
    {
      this.Markup = StringUtil2.Normalize(markup);
    }

    public void SetDefaultName(string name)
    {
      this.ElementName = name;
    }

    /// <summary>
    /// A stored MIRORELException is rethrown as is; any other error is wrapped with its message.
    /// </summary>
    public void ThrowIfError()
    {
      if (this.ParseError == null)
        return;
      if (this.ParseError is MIRORELException)
        throw (MIRORELException) this.ParseError;
      throw new MIRORELException("JSON parsing error.", StringUtil2.GetMessage(this.ParseError));
    }

    /// <summary>
    /// True when the element at depth sits directly in an array, i.e. the name one level up is '[';
    /// depth 0 has no parent and gives false.
    /// </summary>
    public static bool IsInArrayAt(FormattedFileParser reader, int depth)
    {
      if (depth < 1)
        return false;
      if (reader.NameAt(depth - 1).Equals("["))
        return true;
      return false;
    }

    /// <summary>
    /// Same test one level higher, on the grandparent; depths below 2 give false.
    /// </summary>
    public static bool IsInArrayParent(FormattedFileParser reader, int depth)
    {
      if (depth < 2)
        return false;
      if (reader.NameAt(depth - 2).Equals("["))
        return true;
      return false;
    }

    public static string ToPathKey(string path)
    {
      return JsonStreamCore.ToPathKeyEscaped(path, false);
    }

    /// <summary>
    /// A state machine: 1 expects a new segment, 2 is inside a plain name, 4 and 5 are inside
    /// [name] and ['name'], 6 follows a closing bracket and 3 copies an index. '$.data.items[0]'
    /// normalizes to '/data/items[0]' and becomes '/json/data/items[0]'; '[a.b]' keeps its dot and
    /// gives '/json/a.b'; '' gives '/json'; null gives ''.
    /// </summary>
    public static string ToPathKeyEscaped(string path, bool escape)
    {
      if (path == null)
        return "";
      try
      {
        // A failure while normalizing leaves the path as given.
        path = JsonStreamCore.NormalizePath(path, true);
      }
      catch (Exception)
      {
      }
      TextBuilder2 builder = new TextBuilder2("/");
      int state = 1;
      int bracketStart = -1;
      for (int pos = 0; pos < path.Length; ++pos)
      {
        bool hasNext = pos + 1 < path.Length;
        char current = path[pos];
        char next = hasNext ? path[pos + 1] : '?';
        switch (state)
        {
          case 1:
            // "['" opens a quoted name and both characters are skipped.
            if (hasNext && (int) current == 91 && (int) next == 39)
            {
              state = 5;
              ++pos;
              continue;
            }
            if ((int) current == 91)
            {
              state = 4;
              continue;
            }
            // Separators, '/' or '.', are dropped here; the builder adds its own '/'.
            if ((int) current == 47 || (int) current == 46)
              continue;
            state = 2;
            builder.Append(current);
            continue;
          case 2:
            if ((int) current == 91)
            {
              state = 6;
              // The '[' is read again in state 6, where it opens an index.
              --pos;
              continue;
            }
            if ((int) current == 47 || (int) current == 46)
            {
              state = 1;
              builder.Append('/');
              continue;
            }
            builder.Append(current);
            continue;
          case 4:
            if ((int) current == 93)
            {
              state = 6;
              continue;
            }
            // With escaping on, backslash, '/' and '[' inside a bracketed name are prefixed with a
            // backslash so they stay part of the name.
            if (escape && ((int) current == 92 || (int) current == 47 || (int) current == 91))
            {
              builder.Append("\\").Append(current);
              continue;
            }
            builder.Append(current);
            continue;
          case 5:
            if (hasNext && (int) current == 39 && (int) next == 93)
            {
              state = 6;
              ++pos;
              continue;
            }
            if (escape && ((int) current == 92 || (int) current == 47 || (int) current == 91))
            {
              builder.Append("\\").Append(current);
              continue;
            }
            builder.Append(current);
            continue;
          case 6:
            if ((int) current == 91)
            {
              state = 3;
              bracketStart = builder.Length();
              builder.Append('[');
              continue;
            }
            if ((int) current == 47 || (int) current == 46 || (int) current == 92)
            {
              state = 1;
              builder.Append("/");
              continue;
            }
            // Name text straight after an index turns that index into an escaped literal: with
            // escaping on, 'a[1]b' becomes '/json/a\[1]b'.
            if (escape && bracketStart != -1)
            {
              builder.Insert(bracketStart, "\\");
              bracketStart = -1;
              state = 2;
              builder.Append(current);
              continue;
            }
            state = 2;
            builder.Append(current);
            continue;
          case 3:
            break;
          default:
            continue;
        }
        if ((int) current == 93)
        {
          state = 6;
          builder.Append(']');
        }
        else
          builder.Append(current);
      }
      // An index left open at the end is closed.
      if (state == 3)
        builder.Append("]");
      path = builder.ToString();
      string lowerPath = path.ToLower();
      // Keys not already rooted at '/json', compared case-insensitively, get the prefix; the
      // trailing '/' that '' leaves is then removed.
      if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json[")))
        path = "/json" + path;
      if (path.EndsWith("/"))
        path = StringHelper.Substring(path, 0, path.Length - 1);
      // Wildcards become '%', which ParseFragment and FindElementPath treat as element paths.
      return path.Replace("*", "%");
    }

    /// <summary>
    /// Returns a new map keyed by path keys; a null map yields an empty one. Capacity is the first
    /// ArrayIndexes entry above twice the size: 10 entries give 20, so 23; past 200 entries no
    /// entry is larger and twice the size is used.
    /// </summary>
    public HeaderCollection ConvertMap(HeaderCollection map, bool lowerCase, bool escape)
    {
      if (map == null)
        return new HeaderCollection(1);
      int size = map.Size() * 2;
      for (int index = 0; index < JsonStreamCore.ArrayIndexes.Length; ++index)
      {
        if (JsonStreamCore.ArrayIndexes[index] > size)
        {
          size = JsonStreamCore.ArrayIndexes[index];
          break;
        }
      }
      HeaderCollection result = new HeaderCollection(size);
      AttributeEnumerator keys = map.Keys();
      while (keys.HasNext())
      {
        string key = (string) keys.Next();
        string value = (string) map.Get(key);
        string pathKey = JsonStreamCore.ToPathKeyEscaped(key, escape);
        result.Put(pathKey, lowerCase ? value.ToLower() : value);
      }
      return result;
    }

    /// <summary>
    /// Only paths starting with '$' change. The '$' is dropped and dots become '/'; with
    /// keepBrackets, '[...]' and "['...']" parts are copied with their brackets for
    /// ToPathKeyEscaped to read, and brackets left open at the end are closed.
    /// </summary>
    public static string NormalizePath(string path, bool keepBrackets)
    {
      if (path.IndexOf('$') != 0)
        return path;
      path = StringHelper.Substring(path, 1);
      TextBuilder2 builder = new TextBuilder2("/");
      int state = 1;
      for (int pos = 0; pos < path.Length; ++pos)
      {
        bool hasNext = pos + 1 < path.Length;
        char current = path[pos];
        char next = hasNext ? path[pos + 1] : '?';
        switch (state)
        {
          case 1:
            if (keepBrackets & hasNext && (int) current == 91 && (int) next == 39)
            {
              state = 5;
              builder.Append("['");
              ++pos;
              continue;
            }
            if (keepBrackets && (int) current == 91)
            {
              state = 4;
              builder.Append("[");
              continue;
            }
            if ((int) current == 46)
              continue;
            state = 2;
            builder.Append(current);
            continue;
          case 2:
            if ((int) current == 91)
            {
              state = 6;
              --pos;
              continue;
            }
            if ((int) current == 46)
            {
              state = 1;
              builder.Append('/');
              continue;
            }
            builder.Append(current);
            continue;
          case 3:
          case 4:
            if ((int) current == 93)
            {
              state = 6;
              builder.Append(']');
              continue;
            }
            builder.Append(current);
            continue;
          case 5:
            if (hasNext && (int) current == 39 && (int) next == 93)
            {
              state = 6;
              ++pos;
              builder.Append("']");
              continue;
            }
            builder.Append(current);
            continue;
          case 6:
            break;
          default:
            continue;
        }
        if ((int) current == 91)
        {
          state = 3;
          builder.Append('[');
        }
        else if ((int) current == 46)
        {
          state = 1;
          builder.Append("/");
        }
        else
        {
          state = 2;
          builder.Append(current);
        }
      }
      switch (state)
      {
        case 3:
        case 4:
          builder.Append("]");
          break;
        case 5:
          builder.Append("']");
          break;
      }
      return builder.ToString();
    }

    /// <summary>
    /// At depth 0 the given name is returned unchanged; otherwise a null name is read from the
    /// reader, and an empty key directly inside '{' becomes EmptyMarker.Value.
    /// </summary>
    public static string ElementNameAt(FormattedFileParser reader, int depth, string name)
    {
      if (depth == 0)
        return name;
      if (name == null)
        name = reader.NameAt(depth);
      if ("{".Equals(reader.NameAt(depth - 1)) && StringUtil2.IsEmpty(name))
        return EmptyMarker.Value;
      return name;
    }

    /// <summary>
    /// Throws when markup is set and lacks ElementName, or 'json' if that is empty, then clears
    /// Markup so the check runs only before the first parse.
    /// </summary>
    protected internal void ValidateMarkup()
    {
      if (this.Markup != null && !this.Markup.Contains(StringUtil2.IfEmpty(this.ElementName, "json")))
        throw MessageLocalizer.CreateException("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { this.Markup });
      if (this.Markup == null)
        return;
      this.Markup = (string) null;
    }

    static JsonStreamCore()
    {
      JsonStreamCore.PercentMarker = "%";
      JsonStreamCore.FormatNone = 0;
      JsonStreamCore.FormatLines = 1;
      JsonStreamCore.ArrayIndexes = new int[20]{11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
    }
  }
}
