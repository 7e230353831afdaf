/*
 * Finds the smallest number in JSON data by one of two routes, chosen by the first argument. If
 * the first argument is a JsonReader, the optional path is normalized and walked by
 * GetValueByXMLPath, which expands "[x]" markers over child indexes recursively; any exception on
 * this route is logged and returns null. Otherwise every argument is converted to a string,
 * JsonSumFunction.ExtractValues supplies the values, and they are compared as doubles.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class JsonMinFunction : FunctionBase {

    public JsonMinFunction() : base("JSON_MIN", 8, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      JsonReader element = null;
      this.CheckRequiredArgument(function_args);

      string[] args = new string[function_args.Length];
      for (int i = 0; i < function_args.Length; i++) {
        object obj = function_args[i];
        // When position 0 is a JsonReader, args[0] stays null and only args[1] is used, as the
        // path.
        if (i == 0 && obj is JsonReader) {
          element = (JsonReader) obj;
        }else
          args[i] = FunctionBase.x.GetValueAsString(obj, null);
      }

      if (element != null) {
        string path = args.Length >= 2 ? args[1] : "";

        try {
          path = JsonPathNormalizer.NormalizePath(path);
          return GetJSONValueByXML(element, path);
        } catch (Exception ex) {
          IDataConnection conn = context.GetConnection();
          if (conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null) {
              logger.Log(3, (ILogModule) LogEntry2.FuncErrorMessage, "{0}: {1}", new object[] {
                "JSON_MIN",
                ExceptionMessages.J(ex)
              });
            }
          }
          return null;
        }
      } else {
        ObjectList value3 = JsonSumFunction.ExtractValues(args);
        object result = null;
        foreach (string obj3 in value3) {
          // Empty entries are skipped, including the nulls ExtractValues adds for missing nodes. A
          // non-numeric entry stops evaluation with a "not a numeric" error.
          if (StringUtil.IsNullOrEmpty(obj3))
            continue;
          try {
            double value2 = FunctionBase.x.GetValueAsDouble(obj3, 0);
            if (result == null) {
              result = value2;
            } else {
              if (value2 < (double)result) result = value2;
            }
          } catch (Exception) {
            throw ErrorFactory3.Y("Function", ErrorFactory3.E("The value {0} is not a numeric.", new object[] {
              obj3
            }));
          }
        }
        return result;
      }
    }


    private static double GetJSONValueByXML(JsonReader xml, string path) {
      object value = GetValueByXMLPath(xml, path);
      // On this route a path with no match gives 0, not null.
      if (value == null) {
        return 0d;
      } else {
        return (double) value;
      }
    }

    private static object GetValueByXMLPath(JsonReader xml, string path) {

      if (!path.Contains("[x]")) {
        if (!((JsonDocument) xml).T(path)) {
          return null;
        }

        xml.J(path);
        if (StringUtil.aF(xml.E())) {
          return StringUtil.Kq(xml.E(), 0);
        }
        else
          return null;
      }

      object min = null;

      int len = path.Length;
      int start = path.IndexOf("[x]");
      string path1 = StringSlicer.T(path, 0, start);
      string path2 = StringSlicer.T(path, "[x]".Length + start, len);

      xml.J(path1);

      // Fixed before iterating because the recursion calls xml.J again.
      int childNodeCount = xml.Y();

      // Each newPath is path1, then "[i]", then path2. Later "[x]" markers are handled one level
      // deeper, and the smallest non-null result is kept.
      for (int i = 0; i < childNodeCount; i++) {
        TextBuffer newPath = new TextBuffer();
        newPath.Append(path1);
        newPath.Append("[");
        newPath.Append(i);
        newPath.Append("]");
        newPath.Append(path2);

        object val = GetValueByXMLPath(xml, newPath.ToString());
        if (val != null) {
          if (min == null) {
            min = val;
          } else {
            if ((double) val < (double) min)
              min = val;
          }
        }
      }
      return min;
    }
  }
}
