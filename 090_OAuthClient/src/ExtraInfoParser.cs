/*
 * Converts extra information to and from text. SerializeExtraInfo writes each name with a non-null
 * value as a JSON-style pair into a builder that is reused across calls. It returns null for null
 * input or when no pair was written. ParseLines runs a parser that is configured on its first
 * call, feeds a new ResultCollector, and returns a flat list of names and values or throws the
 * error the collector recorded. Both methods reuse instance fields, so calls on one instance share
 * that builder and parser.
 */
using System;
using System.Collections.Generic;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
  internal sealed partial class ExtraInfoParser
  {
    // Reused buffer for serialization
    private TextBuilder2 builder;

    // Reused parser, created on first use
    private JsonParser parser;

    // Serializes the extra information as a JSON object.
    // Returns null if there is no extra information to write.
    public string SerializeExtraInfo(IExtraInfo extraInfo)
    {
      if (extraInfo == null)
      {
        return null;
      }

      // prepare
      if (builder == null)
      {
        builder = new TextBuilder2(100);
      }
      else
      {
        builder.t(0);
      }
      builder.nwd('{');

      string[] names = extraInfo.ListExtraInfoNames();
      // A null names array skips the loop, and the call then returns null.
      for (int i = 0; names != null && i < names.Length; i++)
      {
        string name = names[i];
        string value = extraInfo.GetExtraInfo(name);
        if (value != null)
        {
          // The same builder.t() > 1 test decides both whether a comma comes before a pair and,
          // after the loop, whether the text or null is returned.
          if (builder.t() > 1)
          {
            builder.nwd(',');
          }
          // Name and value both go through StringUtil2.Eo with true and are written straight into
          // the shared builder.
          StringUtil2.Eo(name, true, builder);
          builder.nwd(':');
          StringUtil2.Eo(value, true, builder);
        }
      }

      if (builder.t() > 1)
      {
        builder.nwd('}');
        return builder.ToString();
      }
      else
      {
        return null;
      }
    }

    // Parses name/value pairs from text into a flat list of names and values
    public IList<string> ParseLines(string text)
    {
      // When StringUtil2.Tk(text) holds, the result is null rather than an empty list, and the
      // parser is not touched.
      if (StringUtil2.Tk(text))
      {
        return null;
      }

      // The options are applied once, when the parser is created; later calls only call B() on it
      // without arguments.
      if (parser == null)
      {
        parser = new JsonParser();
        parser.u(false);
        parser.B("CacheContent=false");
        parser.B("FireEventsOnBrackets=false");
        parser.B("StringProcessingOptions=3");
      }
      else
      {
        parser.B();
      }

      // A new collector for each call keeps rows and errors from one parse out of the next.
      ResultCollector collector = new ResultCollector();
      parser.k(collector);// set as handler

      // read from text
      parser.D(text);

      Exception error = collector.GetError();
      if (error != null)
      {
        // Parsing runs to completion before this check. Because OnError overwrites the stored
        // error, the last one reported is thrown and no rows are returned.
        throw error;
      }

      return collector.GetRows();
    }
    internal sealed partial class ResultCollector : IJsonHandler, IJsonHandler2
    {
      public ResultCollector()
      {
        rows = new List<string>();
        text = new TextBuilder2(100);
      }
      public Exception GetError()
      {
        return error;
      }
      public IList<string> GetRows()
      {
        return rows;
      }
      public void AppendText(string value)
      {
        text.nwd(value);
      }
      public void OnBeginRecord()
      {
      }
      /// <summary>
      /// Adds the name from the latest OnBeginName and then the collected text. Two records
      /// therefore give [name1, value1, name2, value2], with names at even indices.
      /// </summary>
      public void OnEndRecord(string name)
      {
        rows.Add(currentName);
        rows.Add(text.ToString());
      }
      /// <summary>
      /// Each call replaces any earlier error.
      /// </summary>
      public void OnError(int code, string message)
      {// exception
        error = new Exception(message);
      }
      public void OnBeginGroup(string name)
      {
      }
      public void OnEndGroup(string name)
      {
      }
      public void OnFinish()
      {
      }
      /// <summary>
      /// Stores the name for the following OnEndRecord and calls text.t(0) before the value text is
      /// appended.
      /// </summary>
      public void OnBeginName(string name)
      {
        currentName = name;
        text.t(0);
      }

      // internal only
      private readonly IList<string> rows;
      private readonly TextBuilder2 text;
      private Exception error;
      private string currentName;
    }
  }

}
