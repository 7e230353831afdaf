/*
 * Finds the largest number in JSON data by one of two routes, chosen by the first argument. If the
 * first argument is a JsonReader, the optional path goes through JsonPathNormalizer and then
 * GetValueByXMLPath, which expands "[x]" markers over child indexes by recursion; any exception on
 * this route is logged and the result is null. Any other first argument sends every argument, as a
 * string, to JsonSumFunction.ExtractValues, and the values it returns are compared as doubles.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class JsonMaxFunction : FunctionBase {

    public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      JsonReader element = null;
      CheckRequiredArgument(function_args);

      string[] args = new string[function_args.Length];
      for (int i = 0; i < function_args.Length; i++) {
        object obj = function_args[i];
        // Only position 0 may hold a JsonReader; when it does, args[0] is left null and the string
        // route is skipped entirely.
        if (i == 0 && obj is JsonReader) {
          element = (JsonReader) obj;
        } else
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
                "JSON_MAX",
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
          if (StringUtil.IsNullOrEmpty(obj3))
            continue;
          try {
            double value2 = FunctionBase.x.GetValueAsDouble(obj3, 0);
            if (result == null) {
              // result stays null until the first non-empty value, so a list with only empty
              // entries returns null; for "3", "", "7" the result is 7.
              result = value2;
            } else {
              if (value2 > (double)result) result = value2;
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
      // A path that matches nothing gives 0 on this route, while the string route gives null.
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

      object max = null;

      int len = path.Length;
      int start = path.IndexOf("[x]");
      string path1 = StringSlicer.T(path, 0, start);
      string path2 = StringSlicer.T(path, "[x]".Length + start, len);

      xml.J(path1);

      // The count is captured before the loop because each recursive call runs xml.J again.
      int childNodeCount = xml.Y();

      // newPath puts "[i]" between path1 and path2, the two parts split at the first "[x]"; any
      // later marker in path2 is expanded by the recursive call, and null results are ignored.
      for (int i = 0; i < childNodeCount; i++) {
        TextBuffer newPath = new TextBuffer();
        newPath.Append(path1);
        newPath.Append("[");
        newPath.Append(i);
        newPath.Append("]");
        newPath.Append(path2);

        object val = GetValueByXMLPath(xml, newPath.ToString());
        if (val != null) {
          if (max == null) {
            max = val;
          } else {
            if ((double) val > (double) max)
              max = val;
          }
        }
      }
      return max;
    }

  }
}
