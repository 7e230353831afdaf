/*
 * Represents a binary SQL operation over two child expressions and computes its value. The
 * instance Evaluate checks that both operands exist and are evaluatable, evaluates each one, and
 * then passes the results to the static Evaluate, which picks string joining or double arithmetic.
 * A NULL or missing operand at any step makes the result the shared NULL value.
 */
using System;
using EvdeFen.Sql;
using SqlFunctions;

namespace EvdeFen.Sql {
 public sealed class SqlOperationExpression : SqlExpression {
  private readonly SqlOperationType type;

  private readonly SqlExpression left, right;

  public SqlOperationExpression(SqlOperationType t, SqlExpression l, SqlExpression r) {
   this.type = t;
   left = l;
   right = r;
  }
  public SqlOperationType GetOperator() {
   return type;
  }
  /// <summary>
  /// Returns null for any operator not listed here.
  /// </summary>
  public string GetOperatorAsString() {
   if (SqlOperationType.PLUS == type) {
    return "+";
   } else if (SqlOperationType.MINUS == type) {
    return "-";
   } else if (SqlOperationType.MULTIPLY == type) {
    return "*";
   } else if (SqlOperationType.DIVIDE == type) {
    return "/";
   } else if (SqlOperationType.MODULUS == type) {
    return "%";
   } else if (SqlOperationType.CONCAT == type) {
    return "||";
   } else if (SqlOperationType.BitwiseAND == type) {
    return "&";
   }
   return null;
  }
  public override bool IsEvaluatable() {
   return left != null && right != null && (left.IsEvaluatable() && right.IsEvaluatable());
  }

        public static SqlValue Evaluate(SqlOperationType type, SqlValue lv, SqlValue rv) {
            // The NULL checks run before CONCAT, so NULL || 'a' yields NULL rather than 'a'.
            if (lv == null || SqlValueType.NULL == lv.GetValueType()) {
                return SqlValue.GetNullValueInstance();
            }
            if (rv == null || SqlValueType.NULL == rv.GetValueType()) {
                return SqlValue.GetNullValueInstance();
            }

            // Read values as string
            string l_string = lv.GetValueAsString(null);
            string r_string = rv.GetValueAsString(null);

            // Concatenate values as string
            if(type == SqlOperationType.CONCAT)
            {
                return new SqlValue(SqlValueType.STRING, l_string + r_string);
            }

            // Concatenate + if string
            if(type == SqlOperationType.PLUS &&
                lv.GetValueType() == SqlValueType.STRING &&
                rv.GetValueType() == SqlValueType.STRING)
            {
                return new SqlValue(SqlValueType.STRING, l_string + r_string);
            }

            // If the parse throws, the operand stays 0.0 and the whole expression does not fail.
            double l_var = 0.0;
            try {
                l_var = StringUtil2.j(l_string, 0.0);
            } catch (System.Exception) {
            }
            double r_var = 0.0;
            try {
                r_var = StringUtil2.j(r_string, 0.0);
            } catch (System.Exception) {
            }

            // Double arithmetic does not throw on zero: x / 0 gives infinity or NaN, and x % 0
            // gives NaN.
            double version;

            if (SqlOperationType.PLUS == type) {
                version = l_var + r_var;
            } else if (SqlOperationType.MINUS == type) {
                version = l_var - r_var;
            } else if (SqlOperationType.MODULUS == type) {
                version = l_var % r_var;
            } else if (SqlOperationType.MULTIPLY == type) {
                version = l_var * r_var;
            } else if (SqlOperationType.DIVIDE == type) {
                version = l_var / r_var;
            } else {
                version = 0.0;
            }
            // Every non-string result comes back as DOUBLE, even when both inputs were whole
            // numbers.
            return new SqlValue(SqlValueType.DOUBLE, version, (SourceDataTimeFormats)null);
        }

        public override SqlValue Evaluate() {
   if (IsEvaluatable()) {
    return Evaluate(type, left.Evaluate(), right.Evaluate());
   }
   return SqlValue.GetNullValueInstance();
  }
  public SqlExpression GetLeft() {
   return left;
  }
  public SqlExpression GetRight() {
   return right;
  }

        /// <summary>
        /// The clone refers to the same left and right operand objects rather than to copies of
        /// them.
        /// </summary>
        public override object Clone() {
   return new SqlOperationExpression(type, left, right);
  }
  protected override void Copy(SqlExpression obj) {
  }
 }
}
