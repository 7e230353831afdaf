using System;
using EvdeFen.Sql;

namespace OAuthClient {
  // 087's ConditionalFormula
  internal sealed class ConditionalFormula : FormulaBase {
    private readonly IFormula condition;
    private readonly IFormula trueResult;

    public ConditionalFormula(IFormula condition, IFormula trueResult) {
      this.condition = condition;
      this.trueResult = trueResult;
    }

    public IFormula GetCondition() {
      return condition;
    }

    public IFormula GetResult() {
      return trueResult;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      Object obj = condition.Evaluate(param1, param2);
      if(obj is Boolean && (Boolean) obj) {
        return this.trueResult.Evaluate(param1, param2);
      }
      if(param1.GetConverter().GetValueAsBoolean(obj, false)) {
        return this.trueResult.Evaluate(param1, param2);
      }
      return NoMatch;
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      return this.trueResult.GetResultDataType(param1);
    }

    public static Object NoMatch = new Object();
  }


  // 087's NotFormula
  internal sealed class NotFormula : FormulaBase {
    private readonly IFormula condition;

    public NotFormula(IFormula condition) {
      this.condition = condition;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      Object obj = condition.Evaluate(param1, param2);
      if(obj == null) {
        return false;
      }
      return !param1.GetConverter().GetValueAsBoolean(obj, false);
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      return ResultDataType.BOOLEAN;
    }
  }


  // 087's StringConstantFormula
  internal sealed class StringConstantFormula : FormulaBase {
    private readonly String constant;

    public StringConstantFormula(String constant) {
      this.constant = constant;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      return this.constant;
    }
    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      return SchemaBuilder.CreateResultDataType(param1, 16);
    }
    public override bool ResultIsConstant() {
      return true;
    }
  }


  // 087's LogicalFormula
  internal sealed class LogicalFormula : FormulaBase {
    private readonly IFormula left;
    private readonly IFormula right;
    private readonly SqlLogicalOperator logicalOp;

    public LogicalFormula(IFormula left, SqlLogicalOperator logicalOp, IFormula right) {
      this.left = left;
      this.logicalOp = logicalOp;
      this.right = right;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      Object obj1 = this.left.Evaluate(param1, param2);
      Object obj2 = this.right.Evaluate(param1, param2);
      if(this.logicalOp == SqlLogicalOperator.And) {
        return param1.GetConverter().GetValueAsBoolean(obj1, false) && param1.GetConverter().GetValueAsBoolean(obj2, false);
      }
      return param1.GetConverter().GetValueAsBoolean(obj1, false) || param1.GetConverter().GetValueAsBoolean(obj2, false);
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      return ResultDataType.BOOLEAN;
    }
  }


  // 087's ComparisonFormula
  internal sealed class ComparisonFormula : FormulaBase {
    private readonly IFormula left;
    private readonly IFormula right;
    private readonly SqlFunctions.ItemList<IFormula> formulaList;
    private readonly ComparisonType cmpType;

    public ComparisonFormula(IFormula left, ComparisonType cmpType, IFormula right) {
      this.left = left;
      this.cmpType = cmpType;
      this.right = right;
      this.formulaList = null;
    }

    public ComparisonFormula(IFormula left, ComparisonType cmpType, SqlFunctions.ItemList<IFormula> formulaList) {
      this.left = left;
      this.cmpType = cmpType;
      this.right = null;
      this.formulaList = formulaList;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      Object obj1 = this.left.Evaluate(param1, param2);
      if(this.cmpType == ComparisonType.IN) {
        for(int i = 0; i < this.formulaList.CM(); ++i) {
          if(param1.GetComparer().Compare(obj1, this.formulaList.hx(i).Evaluate(param1, param2), ComparisonType.EQUAL)) {
            return true;
          }
        }
        return false;
      }
      if(this.cmpType == ComparisonType.NOT_IN) {
        for(int i = 0; i < this.formulaList.CM(); ++i) {
          if(param1.GetComparer().Compare(obj1, this.formulaList.hx(i).Evaluate(param1, param2), ComparisonType.EQUAL)) {
            return false;
          }
        }
        return true;
      }
      Object obj2 = this.right.Evaluate(param1, param2);
      return param1.GetComparer().Compare(obj1, obj2, this.cmpType);
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      return ResultDataType.BOOLEAN;
    }
  }


  // 087's ArithmeticFormula
  internal sealed class ArithmeticFormula : FormulaBase {
    private readonly IFormula left;
    private readonly IFormula right;
    private readonly SqlOperationType opType;
    private ResultDataType returnType;

    public ArithmeticFormula(IFormula left, SqlOperationType opType, IFormula right) {
      this.left = left;
      this.opType = opType;
      this.right = right;
    }

    public override Object Evaluate(FormulaEvaluationContext param1, IResultSet param2) {
      Object obj1 = left.Evaluate(param1, param2);
      if(obj1 == null) {
        return null;
      }
      Object obj2 = this.right.Evaluate(param1, param2);
      if(obj2 == null) {
        return null;
      }
      IValueConverter converter = param1.GetConverter();
      if(SqlOperationType.CONCAT == this.opType) {
        return converter.GetValueAsString(obj1, "") + converter.GetValueAsString(obj2, "");
      }
      ResultDataType resultDataType = GetResultDataType(param1);
      if(SqlOperationType.PLUS == this.opType && 16 == resultDataType.DataType) {
        return converter.GetValueAsString(obj1, "") + converter.GetValueAsString(obj2, "");
      }

      switch(resultDataType.DataType) {
        case 12:
        return OperateLong(param1, obj1, obj2, this.opType);

        case 11:
        return (int) OperateLong(param1, obj1, obj2, this.opType);

        case 10:
        return (short) OperateLong(param1, obj1, obj2, this.opType);

        case 2:
        return (byte) OperateLong(param1, obj1, obj2, this.opType);

        case 8:
        return OperateDouble(param1, obj1, obj2, this.opType);

        case 15:
        return (float) OperateDouble(param1, obj1, obj2, this.opType);

        case 7:
        case 21:
        return OperateBigDecimal(param1, obj1, obj2, this.opType);
      }
      throw ErrorFactory2.a("Formula", "Unable to evaluate the expression.");
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext param1) {
      if(this.returnType == null) {
        this.returnType = this.left.GetResultDataType(param1);
        ResultDataType resultDataType = this.right.GetResultDataType(param1);
        if(TypePrecedence.IsHigherPrecedence(this.returnType.DataType, resultDataType.DataType)) {
          this.returnType = resultDataType;
        }
      }
      return this.returnType;
    }

    public override bool ResultIsConstant() {
      return this.left.ResultIsConstant() && this.right.ResultIsConstant();
    }

    private Int64 OperateLong(FormulaEvaluationContext param1, Object obj1, Object obj2, SqlOperationType SqlOperationType_1) {
      IValueConverter converter = param1.GetConverter();
      Int64 num1 = converter.GetValueAsLong(obj1, 0L);
      Int64 num2 = converter.GetValueAsLong(obj2, 0L);
      if(SqlOperationType.PLUS == SqlOperationType_1) {
        return num2 + num1;
      }
      if(SqlOperationType.MINUS == SqlOperationType_1) {
        return num1 - num2;
      }
      if(SqlOperationType.MODULUS == SqlOperationType_1) {
        return num1 % num2;
      }
      if(SqlOperationType.MULTIPLY == SqlOperationType_1) {
        return num1 * num2;
      }
      if(SqlOperationType.DIVIDE == SqlOperationType_1) {
        return num1 / num2;
      }
      throw ErrorFactory2.a("Formula", "Unable to evaluate the expression.");
    }

    private double OperateDouble(FormulaEvaluationContext param1, Object obj1, Object obj2, SqlOperationType SqlOperationType_1) {
      IValueConverter converter = param1.GetConverter();
      Double num1 = converter.GetValueAsDouble(obj1, 0.0);
      Double num2 = converter.GetValueAsDouble(obj2, 0.0);
      if(SqlOperationType.PLUS == SqlOperationType_1) {
        return num2 + num1;
      }
      if(SqlOperationType.MINUS == SqlOperationType_1) {
        return num1 - num2;
      }
      if(SqlOperationType.MODULUS == SqlOperationType_1) {
        return num1 % num2;
      }
      if(SqlOperationType.MULTIPLY == SqlOperationType_1) {
        return num1 * num2;
      }
      if(SqlOperationType.DIVIDE == SqlOperationType_1) {
        return num1 / num2;
      }
      throw ErrorFactory2.a("Formula", "Unable to evaluate the expression.");
    }

    private Decimal OperateBigDecimal(FormulaEvaluationContext param1, Object obj1, Object obj2, SqlOperationType SqlOperationType_1) {
      IValueConverter converter = param1.GetConverter();
      Decimal bigdecimal1 = converter.GetValueAsDecimal(obj1, new Decimal(0));
      Decimal bigdecimal2 = converter.GetValueAsDecimal(obj2, new Decimal(0));
      if(SqlOperationType.PLUS == SqlOperationType_1) {
        return bigdecimal1 + bigdecimal2;
      }
      if(SqlOperationType.MINUS == SqlOperationType_1) {
        return bigdecimal1 - bigdecimal2;
      }
      if(SqlOperationType.MULTIPLY == SqlOperationType_1) {
        return bigdecimal1 * bigdecimal2;
      }
      if(SqlOperationType.DIVIDE == SqlOperationType_1) {
        return bigdecimal1 / bigdecimal2;
      }
      if(SqlOperationType.MODULUS == SqlOperationType_1) {
        return bigdecimal1 % bigdecimal2;
      }
      throw ErrorFactory2.a("Formula", "Unable to evaluate the expression.");
    }
  }


  // 087's ValueComparer
  internal sealed class ValueComparer : IValueComparer {
    private readonly ValueConverter3 converter;

    public ValueComparer(SessionSettings converter) {
      this.converter = new ValueConverter3(converter);
    }

    public bool Compare(Object param1, Object param2, ComparisonType param3) {
      switch(param3) {
        case ComparisonType.EQUAL:
        return Equal(param1, param2);
        case ComparisonType.NOT_EQUAL:
        return !Equal(param1, param2);
        case ComparisonType.BIGGER:
        return Bigger(param1, param2, false);
        case ComparisonType.BIGGER_EQUAL:
        return Bigger(param1, param2, true);
        case ComparisonType.SMALLER:
        return Smaller(param1, param2, false);
        case ComparisonType.SMALLER_EQUAL:
        return Smaller(param1, param2, true);
        case ComparisonType.IN:
        return In(param1, param2);
        case ComparisonType.NOT_IN:
        return !In(param1, param2);
        case ComparisonType.CONTAINS:
        return Contains(param1, param2);
        case ComparisonType.LIKE:
        return Like(param1, param2);
        case ComparisonType.IS:
        return Is(param1, param2);
        case ComparisonType.IS_NOT:
        return !Is(param1, param2);
        default:
        return false;
      }
    }

    private int TypeOfObject(Object param1, Object param2) {
      if(IsBoolean(param1) || IsBoolean(param2)) {
        return 2;
      }
      if(IsTimestamp(param1) || IsTimestamp(param2)) {
        return 4;
      }
      if(IsFloatingPoint(param1) || IsFloatingPoint(param2)) {
        return 3;
      }
      if(IsInteger(param1) || IsInteger(param2)) {
        return 2;
      }
      return 1;
    }

    private bool IsInteger(Object param1) {
      return param1 is SByte || param1 is Byte || param1 is Int16 || param1 is UInt16 || param1 is Int32 || param1 is UInt32 || param1 is Int64 || param1 is UInt64;
    }

    private bool IsFloatingPoint(Object param1) {
      return param1 is Single || param1 is Double || param1 is Decimal;
    }

    private bool IsTimestamp(Object param1) {
      return param1 is SqlFunctions.DateValue;
    }

    private bool IsBoolean(Object param1) {
      return param1 is Boolean;
    }

    private bool Equal(Object param1, Object param2) {
      Int32 type = TypeOfObject(param1, param2);
      if(type == 1) {
        if(param2 == null) {
          return false;
        }
        String str1 = this.converter.GetValueAsString(param1, "");
        String str2 = this.converter.GetValueAsString(param2, "");
        return SqlFunctions.StringUtil2.cF(str1, str2);
      }
      if(type == 2) {
        if(param2 == null) {
          return false;
        }
        Int64 num1 = this.converter.GetValueAsLong(param1, 0L);
        Int64 num2 = this.converter.GetValueAsLong(param2, 0L);
        return num1 == num2;
      }
      if(type == 3) {
        if(param2 == null) {
          return false;
        }
        Double num1 = this.converter.GetValueAsDouble(param1, 0);
        Double num2 = this.converter.GetValueAsDouble(param2, 0);
        return num1 == num2;
      }
      if(type == 4) {
        if(param2 == null) {
          return false;
        }
        SqlFunctions.DateValue timestamp1 = this.converter.GetValueAsMIRORELDateTime(param1, null);
        SqlFunctions.DateValue timestamp2 = this.converter.GetValueAsMIRORELDateTime(param2, null);
        if(timestamp1 == null || timestamp2 == null) {
          return false;
        }
        Int64 num1 = timestamp1.GetTicks();
        Int64 num2 = timestamp2.GetTicks();
        return num1 == num2;
      }
      return param1 == param2;
    }

    private bool Bigger(Object param1, Object param2, bool equals) {
      if(param1 == null || param2 == null) {
        return false;
      }
      Int32 type = TypeOfObject(param1, param2);
      if(type == 1) {
        String str1 = this.converter.GetValueAsString(param1, "");
        String str2 = this.converter.GetValueAsString(param2, "");
        if(!equals) {
          return str1.CompareTo(str2) > 0;
        }
        return str1.CompareTo(str2) >= 0;
      }
      if(type == 2) {
        Int64 num1 = this.converter.GetValueAsLong(param1, 0L);
        Int64 num2 = this.converter.GetValueAsLong(param2, 0L);
        if(!equals) {
          return num1 > num2;
        }
        return num1 >= num2;
      }
      if(type == 3) {
        Double num1 = this.converter.GetValueAsDouble(param1, 0);
        Double num2 = this.converter.GetValueAsDouble(param2, 0);
        if(!equals) {
          return num1 > num2;
        }
        return num1 >= num2;
      }
      if(type == 4) {
        SqlFunctions.DateValue timestamp1 = this.converter.GetValueAsMIRORELDateTime(param1, null);
        SqlFunctions.DateValue timestamp2 = this.converter.GetValueAsMIRORELDateTime(param2, null);
        if(timestamp1 == null || timestamp2 == null) {
          return false;
        }
        Int64 num1 = timestamp1.GetTicks();
        Int64 num3 = timestamp2.GetTicks();
        if(!equals) {
          return num1 > num3;
        }
        return num1 >= num3;
      }
      return false;
    }

    private bool Smaller(Object param1, Object param2, bool equals) {
      if(param1 == null || param2 == null) {
        return false;
      }
      Int32 type = TypeOfObject(param1, param2);
      if(type == 1) {
        String str1 = this.converter.GetValueAsString(param1, "");
        String str2 = this.converter.GetValueAsString(param2, "");
        if(!equals) {
          return str1.CompareTo(str2) < 0;
        }
        return str1.CompareTo(str2) <= 0;
      }
      if(type == 2) {
        Int64 num1 = this.converter.GetValueAsLong(param1, 0L);
        Int64 num2 = this.converter.GetValueAsLong(param2, 0L);
        if(!equals) {
          return num1 < num2;
        }
        return num1 <= num2;
      }
      if(type == 3) {
        Double num1 = this.converter.GetValueAsDouble(param1, 0);
        Double num2 = this.converter.GetValueAsDouble(param2, 0);
        if(!equals) {
          return num1 < num2;
        }
        return num1 <= num2;
      }
      if(type == 4) {
        SqlFunctions.DateValue timestamp1 = this.converter.GetValueAsMIRORELDateTime(param1, null);
        SqlFunctions.DateValue timestamp2 = this.converter.GetValueAsMIRORELDateTime(param2, null);
        if(timestamp1 == null || timestamp2 == null) {
          return false;
        }
        Int64 num1 = timestamp1.GetTicks();
        Int64 num3 = timestamp2.GetTicks();
        if(!equals) {
          return num1 < num3;
        }
        return num1 <= num3;
      }
      return false;
    }

    private bool Contains(Object param1, Object param2) {
      if(TypeOfObject(param1, param2) == 1) {
        String str1 = this.converter.GetValueAsString(param1, "");
        String str2 = this.converter.GetValueAsString(param2, "");
        return str1.Contains(str2);
      }
      return false;
    }

    private bool Like(Object param1, Object param2) {
      if(TypeOfObject(param1, param2) == 1) {
        String str1 = this.converter.GetValueAsString(param1, "");
        String str2 = this.converter.GetValueAsString(param2, "");
        return GlobMatcher.H(str1, SqlFunctions.StringUtil2.gc(str2));
      }
      return false;
    }

    private bool In(Object param1, Object param2) {
      if(param2 is Object[]) {
        Object[] objArray = (Object[]) param2;
        foreach(Object obj in objArray) {
          if(this.Equal(param1, obj)) {
            return true;
          }
        }
      }
      return false;
    }

    private bool Is(Object param1, Object param2) {
      if(param2 == null) {
        return param1 == null;
      }
      if(param2 is Boolean) {
        Boolean flag1 = this.converter.GetValueAsBoolean(param1, false);
        Boolean flag2 = this.converter.GetValueAsBoolean(param2, false);
        return flag1 == flag2;
      }
      return false;
    }
  }
}
