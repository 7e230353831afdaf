/*
 * Returns the smallest of one or more arguments using the context's comparer, and at prepare time
 * picks the result data type from the arguments' type codes. Evaluate keeps the earliest argument
 * on ties because it replaces result only when Compare reports SMALLER. Prepare returns a
 * CastFunctionArg around a MetaInfo named after the function and carrying the chosen type.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LeastFunction : FunctionBase {
    public LeastFunction() : base("LEAST", -99, 1, -1) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);
      // A single argument is returned as is, even if it is null. With more arguments, only those
      // after the first are checked for null, and any such null ends evaluation with null.
      if (function_args.Length == 1) { return function_args[0]; }

      object result = function_args[0];
      IValueComparer comparer = context.GetComparer();

      // INレコードから順にワークのレコードとLESS比較する
      for (int i = 1; i < function_args.Length; i++) {
        object in_value = function_args[i];
        if (IsNullValue(in_value)) {
          return null;
        } else {
          if (comparer.Compare(in_value, result, ComparisonType.SMALLER)) {
            result = in_value;
          }
        }
      }

      return result;
    }



    public override IFunctionArg Prepare(IFunctionArg[] function_args) {
      int[] types = new int[function_args.Length];
      for (int i = 0; i < function_args.Length; i++) {
        // The dynamic binding wins over the static one; an argument with neither leaves its code
        // at 0, which IsNumber treats as non-numeric.
        if (function_args[i].GetDynamicBinding() != null) {
          types[i] = function_args[i].GetDynamicBinding().GetDataType();
        } else if (function_args[i].GetStaticBinding() != null) {
          types[i] = function_args[i].GetStaticBinding().GetDataType();
        }
      }
      int datatype = CalcDataType(types);

      MetaInfo m = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), datatype, 0, 0, 0,
          0, false, false, false, true, true, false, false, null, null, null);
      IFunctionArg dummy_binding = new CastFunctionArg(m, null);
      return dummy_binding;
    }

    private static int CalcDataType(int[] types) {
      // Numeric lists take the first of 7, 8, 15, 12 and 11 present, in that order, so [11, 8]
      // gives 8 and [10, 10] falls through to 16. Other lists give 6, 5 or 17 only when every code
      // matches that value, and 16 otherwise.
      int result = 16;

      if (IsNumber(types)) {
        foreach (int t in types) {
          if (t == 7) {
            return 7;
          }
        }

        foreach (int t in types) {
          if (t == 8) {
            return 8;
          }
        }

        foreach (int t in types) {
          if (t == 15) {
            return 15;
          }
        }

        foreach (int t in types) {
          if (t == 12) {
            return 12;
          }
        }

        foreach (int t in types) {
          if (t == 11) {
            return 11;
          }
        }
      } else {
        if (HasSameType(types, 6)) {
          return 6;
        }

        if (HasSameType(types, 5)) {
          return 5;
        }

        if (HasSameType(types, 17)) {
          return 17;
        }

        // 引數の中に1つでも文字列系の引數があれば、文字列計算で実施する．
        foreach (int t in types) {
          if (t == 16) {
            return 16;
          }
        }
      }

      return result;
    }

    private static bool IsNumber(int[] types) {
      foreach (int t in types) {
        if (t != 12 &&
            t != 7 &&
            t != 15 &&
            t != 8 &&
            t != 11 &&
            t != 10) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns true for an empty array, as IsNumber also does.
    /// </summary>
    private static bool HasSameType(int[] types, int dataType) {
      foreach (int t in types) {
        if (t != dataType) {
          return false;
        }
      }
      return true;
    }
  }
}
