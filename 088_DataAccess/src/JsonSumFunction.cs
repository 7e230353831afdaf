/*
 * Sums numbers from JSON data and also holds ExtractValues, the path-based extractor that JSON_MAX
 * and JSON_MIN call. If the first argument is a JsonReader, the normalized path goes to
 * GetValueByXMLPath, which adds up the values at every index an "[x]" marker expands to and counts
 * a missing path as 0; any exception there is logged and yields null. Otherwise the arguments
 * become strings, and ExtractValues reads the JSON text in the first one. It selects the array
 * elements named by the path in the second, and the non-null results are added with StringUtil.Kq.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class JsonSumFunction : FunctionBase {

    public JsonSumFunction() : base("JSON_SUM", 8, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      JsonReader element = null;
      CheckRequiredArgument(function_args);

      string[] args = new string[function_args.Length];
      for (int i = 0; i < function_args.Length; i++) {
        object obj = function_args[i];
        if (i == 0 && obj is JsonReader) {
          element = (JsonReader) obj;
        } else
          args[i] = FunctionBase.x.GetValueAsString(obj, null);
      }

      if (element != null) {
        string path = args.Length >= 2 ? args[1] : "";

        try {
          path = JsonPathNormalizer.NormalizePath(path);
          return GetValueByXMLPath(element, path);
        } catch (Exception ex) {
          IDataConnection conn = context.GetConnection();
          if (conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null) {
              logger.Log(3, (ILogModule) LogEntry2.FuncErrorMessage, "{0}: {1}", new object[] {
                "JSON_SUM",
                ExceptionMessages.J(ex)
              });
            }
          }
          return null;
        }
      } else {
        ObjectList value3 = ExtractValues(args);
        object result = null;
        double value2 = 0;
        // Only null entries are skipped, so an empty string still reaches StringUtil.Kq. result
        // stays null until the first value, so an empty list returns null rather than 0.
        foreach (object obj3 in value3) {
          if (obj3 != null) {
            string value = (string) obj3;
            try {
              value2 += StringUtil.Kq(value, 0);
            } catch (Exception) {
              throw ErrorFactory3.Y("Function", ErrorFactory3.E("The value {0} is not a numeric.", new object[] {
                value
              }));
            }
            result = value2;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Returns one entry per selected array element, in index order, with null where no node is
    /// found for that index; an empty first argument gives an empty list. Every exception,
    /// including the "Invalid path" error raised inside, is rewrapped as a Function error at the
    /// end.
    /// </summary>
    public static ObjectList ExtractValues(string[] arguments) {
      try {
        string candidate = arguments[0];
        if (StringUtil.IsNullOrEmpty(candidate)) {
          return new ObjectList();
        }
        string path = "";
        if (arguments.Length >= 2) {
          path = arguments[1];
        }
        // A path not starting with "/" numbers array elements from 0, and a path starting with "/"
        // numbers them from 1, as arrayIndex shows further down.
        bool useFirstArrayAsRoot = false;
        if (!path.StartsWith("/")) {
          useFirstArrayAsRoot = true;
        }
        if (path.StartsWith("$")) {
          path = StringSlicer.T(path, 1);
        }
        TextBuffer firstPath = new TextBuffer();
        TextBuffer lastPath = new TextBuffer();
        string arrayCandidate = "";
        firstPath.Append("/json/");
        // Only the first '[' and the first ']' are used; for "items[2].price", startArray is 5 and
        // endArray is 7. StringSlicer.T is given the positions before startArray, after endArray
        // and between the two to form firstPath, lastPath and the selector, with '.' turned into
        // '/'.
        int startArray = path.IndexOf("[");
        int endArray = path.IndexOf("]");
        if (startArray != -1 && endArray != -1) {
          string firstPathCandidate = StringSlicer.T(path, 0, startArray).Replace('.', '/');
          firstPath.Append(firstPathCandidate);
          // The separator is added only for a non-empty candidate, so an empty one leaves
          // firstPath as "/json/".
          if (!firstPathCandidate.EndsWith("/") && firstPathCandidate.Length > 0) {
            firstPath.Append("/");
          }
          string lastPathCandidate = StringSlicer.T(path, endArray + 1).Replace('.', '/');
          if (!lastPathCandidate.StartsWith("/") && lastPathCandidate.Length > 0) {
            lastPath.Append("/");
          }
          lastPath.Append(lastPathCandidate);
          arrayCandidate = StringSlicer.T(path, startArray + 1, endArray);
        } else {
          string firstPathCandidate = path.Replace('.', '/');
          firstPath.Append(firstPathCandidate);
          if (!firstPathCandidate.EndsWith("/") && firstPathCandidate.Length > 0) {
            firstPath.Append("/");
          }
        }

        bool useAllArray = false;
        bool useArrayRange = false;
        int arrayRangeStart = -1;
        int arrayRangeEnd = -1;

        try {
          // Three selector forms exist. "a..b" sets a range, a selector for which StringSlicer.o
          // with "x" holds selects every element, and anything else is a single index; no brackets
          // at all also selects every element.
          if (arrayCandidate.Length > 0) {
            int index = arrayCandidate.IndexOf("..");
            if (index > -1) {                  // 範囲指定
              useArrayRange = true;
              arrayRangeStart = StringUtil.Kh(StringSlicer.T(arrayCandidate, 0, index), -1);
              arrayRangeEnd = StringUtil.Kh(StringSlicer.T(arrayCandidate, index + 2), -1);
            } else if (StringSlicer.o(arrayCandidate, "x")) {   // 全行指定
              useAllArray = true;
            } else {                                // 単独位置指定
              arrayRangeStart = StringUtil.Kh(arrayCandidate, -1);
            }
          } else {
            useAllArray = true;
          }
        } catch (ProviderException ex) {
          throw ErrorFactory3.Y("Function", ErrorFactory3.E("Invalid path :{0}, {1}.", new object[] {
            path,
            ExceptionMessages.J(ex)
          }));
        }

        // The tokenizer gets the JSON text and the numbering flag before the first SelectNode; the
        // child count of the node at firstPath bounds the loop.
        JsonTokenizer xml = new JsonTokenizer(null, new object());
        xml.SetUseCustomEventQueue(true);
        xml.SetThreadCulture(candidate);
        xml.SetIndexInclusive(useFirstArrayAsRoot);
        ObjectList result = new ObjectList();
        QueryNode firstArray = xml.SelectNode(firstPath.ToString());
        if (firstArray != null) {
          int size = firstArray.GetChildCount();
          for (int i = 0; i < size; i++) {
            // Example: with a relative path and range ends read as 1 and 3, children 0 to 4 give
            // arrayIndex 0 to 4, and only 1, 2 and 3 are kept. An end of -1 leaves the range open.
            int arrayIndex = useFirstArrayAsRoot ? i : i + 1;
            bool findValue = false;
            if (useArrayRange) {
              if (arrayIndex >= arrayRangeStart && (arrayIndex <= arrayRangeEnd || arrayRangeEnd == -1)) {
                findValue = true;
              }
            } else if (useAllArray) {
              findValue = true;
            } else {
              if (arrayIndex == arrayRangeStart) {
                findValue = true;
              }
            }
            if (findValue) {
              string value = null;
              // A selected index whose node is missing still adds null, which all three callers
              // skip.
              QueryNode valueNode = xml.SelectNode(firstPath.ToString() + "[" + arrayIndex + "]" + lastPath.ToString());
              if (valueNode != null) {
                value = valueNode.GetText();
              }
              result.Add(value);
            }
          }
        }
        return result;
      } catch (Exception ex) {
        throw ErrorFactory3.Y("Function", ExceptionMessages.J(ex));
      }
    }

    /// <summary>
    /// Unlike the Max and Min versions, a missing path returns 0 and there is no StringUtil.aF
    /// check, so each "[x]" index adds its value or 0, and an empty array sums to 0.
    /// </summary>
    private static double GetValueByXMLPath(JsonReader xml, string path) {

      if (!path.Contains("[x]")) {
        if (!((JsonDocument) xml).T(path)) {
          return 0d;
        }

        xml.J(path);
        return StringUtil.Kq(xml.E(), 0);
      }

      double sum = 0d;

      int len = path.Length;
      int start = path.IndexOf("[x]");
      string path1 = StringSlicer.T(path, 0, start);
      string path2 = StringSlicer.T(path, "[x]".Length + start, len);

      xml.J(path1);

      // Read before the loop because each recursive call runs xml.J again.
      int childNodeCount = xml.Y();

      for (int i = 0; i < childNodeCount; i++) {
        TextBuffer newPath = new TextBuffer();
        newPath.Append(path1);
        newPath.Append("[");
        newPath.Append(i);
        newPath.Append("]");
        newPath.Append(path2);
        sum += GetValueByXMLPath(xml, newPath.ToString());
      }
      return sum;
    }

  }
}
