/*
 * Evaluates parsed SQL formula trees row by row on the client side. The node classes cover MOD,
 * CASE/WHEN, ABS, POWER, NOT, AND/OR, comparisons with IN lists, and arithmetic, and each
 * overrides Evaluate, GetResultDataType and ResultIsConstant as needed. A node evaluates its
 * children against the same FormulaEvaluationContext and result set, then uses the context's
 * converter and comparer to coerce and compare the values. Several nodes cache their result type
 * after the first call and use DataTypePrecedence to choose between operand types. ValueComparer
 * picks a comparison kind from the runtime types of both values, and ConnectionEvaluationContext
 * builds the converters and comparer from a data connection.
 */
using System;
using EvdeFen.Sql;
using System.Data;

namespace ODataProvider {
  /// <summary>
  /// MOD node whose value comes from FormulaWithFunction; this class only overrides the result
  /// type, which it works out from the types of N(0) and N(1).
  /// </summary>
  internal sealed class ModFormula : FormulaWithFunction {
    /// <summary>
    /// Null until the first successful GetResultDataType call. After that the cached type is
    /// returned whatever context is passed.
    /// </summary>
    private EvdeFen.Sql.ResultDataType resultType;

    public ModFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList2<EvdeFen.Sql.IFormula> arguments) : base(column, "MOD", arguments) {}
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {	
      if (this.resultType == null) {
        int leftType = base.N(0).GetResultDataType(context).DataType;
        int rightType = base.N(1).GetResultDataType(context).DataType;
        int combinedType = -99;
        // The nested checks form a fixed order: 8 beats 7, 7 beats 15 and 15 beats 12, on either
        // side. For example, left 12 with right 7 skips the 8 test and stops at 7.
        if (leftType == 8 || rightType == 8) {
          combinedType = 8;
        } else {
          if (leftType == 7 || rightType == 7) {
            combinedType = 7;
          } else {
            if (15 == leftType || 15 == rightType) {
              combinedType = 15;
            } else {
              if (leftType == 12 || rightType == 12) {
                combinedType = 12;
              } else {
                // Types 10 and 11 are kept only when both sides share them. A mix such as 10 with
                // 11 matches no branch and leaves -99.
                if (leftType == 10 && rightType == 10) {
                  combinedType = 10;
                } else {
                  if (leftType == 11 && rightType == 11) {
                    combinedType = 11;
                  }
                }
              }
            }
          }
        }

        // -99 means no combination matched. The method throws what ErrorFactory.N returns, and
        // because nothing is cached, the next call runs the checks again.
        if (combinedType == -99) {
          throw ErrorFactory.N("Formula", "Invalid MOD expression.");
        }
        
        // The three entries of the array returned by EdmTypeMapper.W become the remaining
        // ResultDataType arguments, so W must return at least three.
        int[] sizes = EdmTypeMapper.W(context.GetConnection(), combinedType, null, null, null, false);
        this.resultType = new EvdeFen.Sql.ResultDataType(combinedType, sizes[0], sizes[1], sizes[2]);
      }
      
      return this.resultType;
    }
  }

  /// <summary>
  /// CASE node with an optional operand, a list of WHEN clauses and an optional ELSE. The base gets
  /// a null argument list, so the children are held only in these fields.
  /// </summary>
  internal sealed class CaseFormula : FormulaWithFunction {
    private readonly EvdeFen.Sql.IFormula operand;
    private readonly EvdeFen.Sql.IFormula elseFormula;
    private readonly ItemList2<WhenClause> whenClauses;
    /// <summary>
    /// Cache filled by GetResultDataType on its first successful call and reused for every later
    /// call.
    /// </summary>
    private EvdeFen.Sql.ResultDataType resultType;
    
    public CaseFormula(
      EvdeFen.Sql.SqlFormulaColumn column, 
      EvdeFen.Sql.IFormula caseOperand,
      ItemList2<WhenClause> clauses,
      EvdeFen.Sql.IFormula elseExpression
    ) : base(column, "CASE", null) {
      operand = caseOperand;
      whenClauses = clauses;
      elseFormula = elseExpression;
    }
    
    /// <summary>
    /// When the CASE function is marked as server-side, the value has already been computed. It is
    /// read from the result set at the ordinal of the column found through the metadata for H.
    /// Otherwise the CASE is evaluated here and then converted.
    /// </summary>
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      if (base.GetFunction(context).IsServerSideFunction()) {
        EvdeFen.Sql.ColumnInfo columnInfo = context.GetMetadata(base.H);
        // A missing column raises an error instead of yielding null.
        if (columnInfo == null) {
          throw ErrorFactory.N("Formula", "Unable to find the '{0}' column in the ResultSet.", base.H.GetAlias());
        }

        return resultSet.GetValue(columnInfo.GetOrdinal());
      }
      
      object value = EvaluateCase(context, resultSet);
      // A null result is returned without conversion.
      if (value == null) {
        return null;
      }
      
      // Non-null values are converted to the DataType and Scale of the shared result type. As a
      // result, whichever branch matched, the value comes back in one common type.
      EvdeFen.Sql.ResultDataType type = GetResultDataType(context);
      return context.GetConverter().GetValueAsObject(value, type.DataType, type.Scale, null);
    }
    
    /// <summary>
    /// Starts with the type of the first WHEN clause and replaces it whenever DataTypePrecedence
    /// prefers a later clause's type. For example, clause types 11 then 8 give 8, because 8 comes
    /// earlier in the precedence order; an ELSE of type 12 then leaves 8.
    /// </summary>
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      if (this.resultType == null) {
        for (int i = 0; i < this.whenClauses.Ux(); i++) {
          EvdeFen.Sql.ResultDataType clauseType = this.whenClauses.VI(i).GetResultDataType(context);
          if (this.resultType == null || DataTypePrecedence.IsPreferredType(this.resultType.DataType, clauseType.DataType)) {
            this.resultType = clauseType;
          }
        }
        // With no WHEN clauses, resultType stays null and the method throws. The scan runs again
        // on the next call.
        if (this.resultType == null) {
          throw ErrorFactory.N("Formula", "Unable to read the WHEN expression.");
        }
  
        // The ELSE type replaces the WHEN type only when it is preferred, and a missing ELSE
        // leaves the WHEN type as it is.
        if (elseFormula != null) {
          EvdeFen.Sql.ResultDataType elseType = this.elseFormula.GetResultDataType(context);
          if (DataTypePrecedence.IsPreferredType(this.resultType.DataType, elseType.DataType)) {
            this.resultType = elseType;
          }
        }
      }
      
      return this.resultType;
    }
    
    /// <summary>
    /// Constant only when the operand (if present), every clause and the ELSE are all constant. A
    /// CASE without an ELSE is never reported as constant.
    /// </summary>
    public override bool ResultIsConstant() {
      if (this.operand != null && !this.operand.ResultIsConstant()) {
        return false;
      }
      for (int i = 0; i < this.whenClauses.Ux(); i++) {
        if (!this.whenClauses.VI(i).ResultIsConstant()) {
          return false;
        }
      }
      if (this.elseFormula == null || !this.elseFormula.ResultIsConstant()) {
        return false;
      }
      return true;
    }
    
    /// <summary>
    /// Returns the result of the first matching clause, otherwise the ELSE value, otherwise null.
    /// </summary>
    private object EvaluateCase(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      bool hasOperand;
      object operandValue;
      // hasOperand separates the simple form from the searched form, because operandValue can be a
      // real null after evaluation.
      if (operand != null) {
        operandValue = operand.Evaluate(context, resultSet);
        hasOperand = true;
      } else {
        operandValue = null;
        hasOperand = false;
      }   
        
      if (whenClauses != null) {
        object candidate;
        for (int i = 0; i < whenClauses.Ux(); i++) {
          WhenClause clause = whenClauses.VI(i);
          if (hasOperand) {
            // Simple form: each condition is evaluated as a value and compared with the operand
            // using EQUAL. A null comparison result, which ValueComparer gives when either side is
            // null, counts as no match.
            candidate = clause.Condition().Evaluate(context, resultSet);
            object matches = context.GetComparer().Compare(operandValue, candidate, EvdeFen.Sql.ComparisonType.EQUAL);
          
            // The first match wins, so later clauses' results are never evaluated.
            if (matches != null && (bool) matches) {
              return clause.Result().Evaluate(context, resultSet);
            }
          } else {
            // Searched form: the clause tests its own condition and returns NoMatchMarker when the
            // test fails. The reference test below therefore still treats a null result as a
            // match.
            candidate = clause.Evaluate(context, resultSet);
            if (WhenClause.NoMatchMarker != candidate) {
              return candidate;
            }
          }
        }
      }

      // No match with an ELSE evaluates the ELSE; with no ELSE, the method falls through to null.
      if (elseFormula != null) {
        return elseFormula.Evaluate(context, resultSet);
      }
      
      return null;
    }
  }
  
  /// <summary>
  /// One WHEN/THEN pair. CaseFormula reads its parts directly for the simple form and calls
  /// Evaluate for the searched form.
  /// </summary>
  internal sealed class WhenClause : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.IFormula condition;
    private readonly EvdeFen.Sql.IFormula result;

    public WhenClause(EvdeFen.Sql.IFormula conditionFormula, EvdeFen.Sql.IFormula resultFormula) {
      condition = conditionFormula;
      result = resultFormula;
    }
    
    public EvdeFen.Sql.IFormula Condition() {
      return condition;
    }
    
    public EvdeFen.Sql.IFormula Result() {
      return result;
    }
    
    /// <summary>
    /// A bool true takes the direct path. Any other value goes through GetValueAsBoolean with false
    /// as the second argument, and a failing condition returns NoMatchMarker rather than null.
    /// </summary>
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object conditionValue = condition.Evaluate(context, resultSet);

      if (conditionValue is bool && (bool) conditionValue) {
        return result.Evaluate(context, resultSet);
      }

      if (context.GetConverter().GetValueAsBoolean(conditionValue, false)) {
        return result.Evaluate(context, resultSet);
      } else {
        return WhenClause.NoMatchMarker;
      }
    }
    
    /// <summary>
    /// The type is taken from the result branch only; the condition's type plays no part.
    /// </summary>
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      return result.GetResultDataType(context);
    }
    
    /// <summary>
    /// A null condition or result makes the clause non-constant instead of throwing.
    /// </summary>
    public override bool ResultIsConstant() {
      if (condition == null || result == null) {
        return false;
      }
      if (condition.ResultIsConstant() && result.ResultIsConstant()) {
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// A unique instance that CaseFormula compares by reference. No evaluated value can be this
    /// object, so it separates a failed condition from a THEN result that is null.
    /// </summary>
    public static object NoMatchMarker = new object();
  }
  
  /// <summary>
  /// ABS node whose value comes from base.Evaluate. This class only converts that value to the type
  /// of N(0).
  /// </summary>
  internal sealed class AbsFormula : FormulaWithFunction {
    private EvdeFen.Sql.ResultDataType resultType;

    public AbsFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList2<EvdeFen.Sql.IFormula> arguments) : base(column, "ABS", arguments) {}
    
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object value = base.Evaluate(context, resultSet);
      // Null passes through without conversion.
      if (value == null) {
        return null;
      }
      // Converts to the DataType and Scale reported by GetResultDataType, which caches the type of
      // N(0).
      EvdeFen.Sql.ResultDataType type = GetResultDataType(context);          
      return context.GetConverter().GetValueAsObject(value, type.DataType, type.Scale, null);
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      if (this.resultType == null) {
        // The type is read only when N() is above zero. With no arguments, or a null type, the
        // method throws and nothing is cached.
        if (base.N() > 0) {
          this.resultType = base.N(0).GetResultDataType(context);
        }
        if (this.resultType == null) {
          throw ErrorFactory.N("Formula", "Invalid {0} expression.", "ABS");
        }
      }
      return this.resultType;
    }
  }

  /// <summary>
  /// POWER node built the same way as AbsFormula: the base computes the value, and this class
  /// converts it to the type of N(0).
  /// </summary>
  internal sealed class PowerFormula : FormulaWithFunction {
    private EvdeFen.Sql.ResultDataType resultType;

    public PowerFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList2<EvdeFen.Sql.IFormula> arguments) : base(column, "POWER", arguments) {}
    
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object value = base.Evaluate(context, resultSet);
      // Null passes through without conversion.
      if (value == null) {
        return null;
      }
      EvdeFen.Sql.ResultDataType type = GetResultDataType(context);          
      return context.GetConverter().GetValueAsObject(value, type.DataType, type.Scale, null);
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      if (this.resultType == null) {
        // The type is read only when N() is above zero; otherwise the method throws and leaves the
        // cache empty.
        if (base.N() > 0) {
          this.resultType = base.N(0).GetResultDataType(context);
        }
        if (this.resultType == null) {
          throw ErrorFactory.N("Formula", "Invalid {0} expression.", "POWER");
        }
      }
      return this.resultType;
    }
  }
  
  /// <summary>
  /// Logical NOT over a single operand, always typed as BOOLEAN.
  /// </summary>
  internal sealed class NotFormula : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.IFormula operand;

    public NotFormula(EvdeFen.Sql.IFormula operandFormula) {
      operand = operandFormula;
    }
    
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object value = operand.Evaluate(context, resultSet);
      // A null operand gives false, not null, so NOT of an unknown value is false here.
      if (value == null) {
        return false;
      }
      // Non-null values are turned into a bool by GetValueAsBoolean before being negated.
      return !context.GetConverter().GetValueAsBoolean(value, false);
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      return EvdeFen.Sql.ResultDataType.BOOLEAN;
    }
    
    public override bool ResultIsConstant() {
      // Constant exactly when its operand is constant.
      return operand.ResultIsConstant();
    }
  }
  
  /// <summary>
  /// String literal node: it returns the same text for every row and is always constant.
  /// </summary>
  internal sealed class ConstantStringFormula : EvdeFen.Sql.FormulaBase {
    private readonly string value;
    
    public ConstantStringFormula(string text) {
      value = text;
    }
    
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      return value;
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      // Constant strings report type 16, so callers comparing types, for example
      // ArithmeticFormula, can read DataType from it.
      int[] sizes = EdmTypeMapper.W(context.GetConnection(), 16, null, null, null, false);
      // A new ResultDataType is built on every call, because this class keeps no cache.
      return new EvdeFen.Sql.ResultDataType(16, sizes[0], sizes[1], sizes[2]);
    }
    
    public override bool ResultIsConstant() {
      return true;
    }
  }
  
  /// <summary>
  /// Holds an interval expression and overrides only ResultIsConstant, which always reports false.
  /// </summary>
  internal sealed class IntervalFormula : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.SqlIntervalExpression interval;
    public IntervalFormula(EvdeFen.Sql.SqlIntervalExpression expression) {
      interval = expression;
    }
    
    public override bool ResultIsConstant() {
      return false;
    }
  }
  
  /// <summary>
  /// AND/OR node. It applies three-valued logic when either side is null; any operator other than
  /// And takes the OR path.
  /// </summary>
  internal sealed class LogicalFormula : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.IFormula left;
    private readonly EvdeFen.Sql.IFormula right;
    private readonly EvdeFen.Sql.SqlLogicalOperator logicalOperator;
    
    public LogicalFormula(EvdeFen.Sql.IFormula leftFormula, EvdeFen.Sql.SqlLogicalOperator op, EvdeFen.Sql.IFormula rightFormula) {
      left = leftFormula;
      logicalOperator = op;
      right = rightFormula;
    }

    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      // Both sides are evaluated before the operator is checked, so neither AND nor OR skips the
      // right side.
      object leftValue = left.Evaluate(context, resultSet);
      object rightValue = right.Evaluate(context, resultSet);
      
      if (EvdeFen.Sql.SqlLogicalOperator.And == logicalOperator) {
        // Three-valued AND: a null side paired with a false side gives false. A null side paired
        // with a true side, or two null sides, gives null. For example, null AND false gives
        // false, while null AND true gives null.
        if (leftValue == null || rightValue == null) {
          
          bool known;
          
          if (leftValue != null) {
            known = context.GetConverter().GetValueAsBoolean(leftValue, false);
          } else {
            if (rightValue != null) {
              known = context.GetConverter().GetValueAsBoolean(rightValue, false);
            } else {
              return null;
            }
          }
          
          // A false known side settles AND as false; a true one leaves the result unknown.
          if (!known)
            return false;
          return null;
        }
        // With both sides non-null, the result is a plain bool AND of the converted values.
        return context.GetConverter().GetValueAsBoolean(leftValue, false) && context.GetConverter().GetValueAsBoolean(rightValue, false);
      } else {
        // Three-valued OR: a null side paired with a true side gives true. A null side paired with
        // a false side, or two null sides, gives null.
        if (leftValue == null || rightValue == null) {
          
          bool known;
          
          if (leftValue != null) {
            known = context.GetConverter().GetValueAsBoolean(leftValue, false);
          } else {
            if (rightValue != null) {
              known = context.GetConverter().GetValueAsBoolean(rightValue, false);
            } else {
              return null;
            }            
          }

          // A false known side leaves OR unknown; a true one settles it as true.
          if (!known)
            return null;
          return true;
        }        
        // With both sides non-null, the result is a plain bool OR of the converted values.
        return context.GetConverter().GetValueAsBoolean(leftValue, false) || context.GetConverter().GetValueAsBoolean(rightValue, false);
      }
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      return EvdeFen.Sql.ResultDataType.BOOLEAN;
    }
    
    public override bool ResultIsConstant() {
      return left.ResultIsConstant() && right.ResultIsConstant();
    }
  }
  
  /// <summary>
  /// Binary comparison, or an IN / NOT IN test against a list. Which constructor was used decides
  /// whether right or values is set.
  /// </summary>
  internal sealed class ComparisonFormula : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.IFormula left;
    private readonly EvdeFen.Sql.IFormula right;
    private readonly ItemList2<EvdeFen.Sql.IFormula> values;
    private readonly EvdeFen.Sql.ComparisonType comparison;
    
    public ComparisonFormula(EvdeFen.Sql.IFormula leftFormula, EvdeFen.Sql.ComparisonType comparisonType, EvdeFen.Sql.IFormula rightFormula) {
      left = leftFormula;
      comparison = comparisonType;
      right = rightFormula;
      values = null;
    }
    
    /// <summary>
    /// List form: right stays null, and Evaluate reads values only for IN and NOT_IN.
    /// </summary>
    public ComparisonFormula(EvdeFen.Sql.IFormula leftFormula, EvdeFen.Sql.ComparisonType comparisonType, ItemList2<EvdeFen.Sql.IFormula> valueList) {
      left = leftFormula;
      comparison = comparisonType;
      right = null;
      values = valueList;
    }

    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object leftValue = left.Evaluate(context, resultSet);

      // IN returns true at the first EQUAL match and false otherwise. It never returns null, even
      // when leftValue is null and every comparison is null.
      if (EvdeFen.Sql.ComparisonType.IN == comparison) {
        for (int i = 0; i < values.Ux(); i++) {
          object matches = context.GetComparer().Compare(leftValue, values.VI(i).Evaluate(context, resultSet), EvdeFen.Sql.ComparisonType.EQUAL);
          if (matches != null && (bool) matches) {
            return true;
          }
        }
        return false;
      } else {
        
        // NOT_IN is the opposite: false at the first match, otherwise true. A null left value
        // therefore gives true.
        if (EvdeFen.Sql.ComparisonType.NOT_IN == comparison) {
          for (int i = 0; i < values.Ux(); i++) {
            object matches = context.GetComparer().Compare(leftValue, values.VI(i).Evaluate(context, resultSet), EvdeFen.Sql.ComparisonType.EQUAL);
            if (matches != null && (bool) matches) {
              return false;
            }
          }
          return true;
        }

        // Other comparisons pass the comparer's result through unchanged, so it can be null.
        object rightValue = right.Evaluate(context, resultSet);
        return context.GetComparer().Compare(leftValue, rightValue, comparison);
      }
    }
    
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      return EvdeFen.Sql.ResultDataType.BOOLEAN;
    }
    
    /// <summary>
    /// Constant when every part that is present is constant. A missing right side or a missing list
    /// is not counted.
    /// </summary>
    public override bool ResultIsConstant() {
      if (!left.ResultIsConstant()) {
        return false;
      }
      if (right != null && !right.ResultIsConstant()) {
        return false;
      }

      if (values != null) {
        for (int i = 0; i < values.Ux(); i++) {
          if (!values.VI(i).ResultIsConstant()) {
            return false;
          }
        }
      }
      return true;
    }

  }
  
  /// <summary>
  /// Binary arithmetic and concatenation. The result type comes from the two operand types, and
  /// that type picks the long, double or decimal computation path.
  /// </summary>
  internal sealed class ArithmeticFormula : EvdeFen.Sql.FormulaBase {
    private readonly EvdeFen.Sql.IFormula left;
    private readonly EvdeFen.Sql.IFormula right;
    private readonly EvdeFen.Sql.SqlOperationType operation;
    private EvdeFen.Sql.ResultDataType resultType;

    public ArithmeticFormula(EvdeFen.Sql.IFormula leftFormula, EvdeFen.Sql.SqlOperationType operationType, EvdeFen.Sql.IFormula rightFormula) {
      left = leftFormula;
      operation = operationType;
      right = rightFormula;
    }
    
    public override object Evaluate(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IResultSet resultSet) {
      object leftValue = left.Evaluate(context, resultSet);
      // A null on either side gives null. When the left side is null, the right side is not
      // evaluated.
      if (leftValue == null) {
        return null;
      }
      
      object rightValue = right.Evaluate(context, resultSet);
      if (rightValue == null) {
        return null;
      }
      
      EvdeFen.Sql.IValueConverter converter = context.GetConverter();
      // CONCAT always joins the two values as strings, whatever their types.
      if (EvdeFen.Sql.SqlOperationType.CONCAT == operation) {
        return converter.GetValueAsString(leftValue, "") + converter.GetValueAsString(rightValue, "");
      }
      
      EvdeFen.Sql.ResultDataType type = GetResultDataType(context);
      // PLUS also concatenates when the combined type is 16, which is what ConstantStringFormula
      // reports.
      if (EvdeFen.Sql.SqlOperationType.PLUS == operation && 16 == type.DataType) {
        return converter.GetValueAsString(leftValue, "") + converter.GetValueAsString(rightValue, "");
      }
      
      // For example, left typed 11 and right typed 8 give 8, because 8 is preferred, so
      // ComputeDouble runs. With both sides typed 11, 7 / 2 runs in ComputeLong and returns 3 cast
      // to int. Types 11, 10 and 2 are computed in long and then cast down.
      switch (type.DataType) {
        case 12: return ComputeLong(context, leftValue, rightValue, operation);
        case 11: return (int) ComputeLong(context, leftValue, rightValue, operation);
        case 10: return (short) ComputeLong(context, leftValue, rightValue, operation);
        case 2: return (byte) ComputeLong(context, leftValue, rightValue, operation);
        case 8: return ComputeDouble(context, leftValue, rightValue, operation);
        case 15: return (float) ComputeDouble(context, leftValue, rightValue, operation);
        case 7:
        case 21: return ComputeDecimal(context, leftValue, rightValue, operation);
      }
      // Types outside the switch throw, for example 16 with an operator other than PLUS or CONCAT.
      throw ErrorFactory.N("Formula", "Unable to evaluate the expression.");
    }
    
    /// <summary>
    /// Keeps the left type unless DataTypePrecedence prefers the right one. The result is cached,
    /// so the context of the first call decides it.
    /// </summary>
    public override EvdeFen.Sql.ResultDataType GetResultDataType(EvdeFen.Sql.FormulaEvaluationContext context) {
      if (this.resultType == null) {
        this.resultType = left.GetResultDataType(context);
        EvdeFen.Sql.ResultDataType rightType = right.GetResultDataType(context);
        if (DataTypePrecedence.IsPreferredType(this.resultType.DataType, rightType.DataType)) {
          this.resultType = rightType;
        }
      }
      
      return this.resultType;
    }
    
    public override bool ResultIsConstant() {
      // Constant only when both operands are constant.
      return left.ResultIsConstant() && right.ResultIsConstant();
    }
    
    /// <summary>
    /// Both values are converted with GetValueAsLong. Division and modulus by zero throw
    /// DivideByZeroException, and % keeps the sign of x, so -7 % 2 is -1.
    /// </summary>
    private long ComputeLong(EvdeFen.Sql.FormulaEvaluationContext context, object leftValue, object rightValue, EvdeFen.Sql.SqlOperationType op) {
      EvdeFen.Sql.IValueConverter converter = context.GetConverter();
      long x = converter.GetValueAsLong(leftValue, 0L);
      long y = converter.GetValueAsLong(rightValue, 0L);
      if (EvdeFen.Sql.SqlOperationType.PLUS == op) {
        return y + x;
      }
      if (EvdeFen.Sql.SqlOperationType.MINUS == op) {
        return x - y;
      }

      if (EvdeFen.Sql.SqlOperationType.MODULUS == op) {
        return x % y;
      }

      if (EvdeFen.Sql.SqlOperationType.MULTIPLY == op) {
        return x * y;
      }

      if (EvdeFen.Sql.SqlOperationType.DIVIDE == op) {
        return x / y;
      }
      // Any other operation type throws.
      throw ErrorFactory.N("Formula", "Unable to evaluate the expression.");
    }
    
    /// <summary>
    /// Double arithmetic follows IEEE rules. Division by zero gives infinity or NaN instead of
    /// throwing, and 7.5 % 2 gives 1.5.
    /// </summary>
    private double ComputeDouble(EvdeFen.Sql.FormulaEvaluationContext context, object leftValue, object rightValue, EvdeFen.Sql.SqlOperationType op) {
      EvdeFen.Sql.IValueConverter converter = context.GetConverter();
      double x = converter.GetValueAsDouble(leftValue, 0);
      double y = converter.GetValueAsDouble(rightValue, 0);
      if (EvdeFen.Sql.SqlOperationType.PLUS == op) {
        return y + x;
      }
      if (EvdeFen.Sql.SqlOperationType.MINUS == op) {
        return x - y;
      }

      if (EvdeFen.Sql.SqlOperationType.MODULUS == op) {
        return x % y;
      }

      if (EvdeFen.Sql.SqlOperationType.MULTIPLY == op) {
        return x * y;
      }

      if (EvdeFen.Sql.SqlOperationType.DIVIDE == op) {
        return x / y;
      }
      throw ErrorFactory.N("Formula", "Unable to evaluate the expression.");
    }
    
    /// <summary>
    /// Decimal arithmetic throws DivideByZeroException for a zero divisor in DIVIDE or MODULUS, and
    /// OverflowException when a result is out of range.
    /// </summary>
    private decimal ComputeDecimal(EvdeFen.Sql.FormulaEvaluationContext context, object leftValue, object rightValue, EvdeFen.Sql.SqlOperationType op) {
      EvdeFen.Sql.IValueConverter converter = context.GetConverter();
      decimal x = converter.GetValueAsDecimal(leftValue, 0);
      decimal y = converter.GetValueAsDecimal(rightValue, 0);
      if (EvdeFen.Sql.SqlOperationType.PLUS == op) {
        return x + y;
      }
      if (EvdeFen.Sql.SqlOperationType.MINUS == op) {
        return x - y;
      }
      
      if (EvdeFen.Sql.SqlOperationType.MULTIPLY == op) {
        return x * y;
      }
      
      if (EvdeFen.Sql.SqlOperationType.DIVIDE == op) {
        return x / y;
      }

      if (EvdeFen.Sql.SqlOperationType.MODULUS == op) {
        return x % y;
      }
      throw ErrorFactory.N("Formula", "Unable to evaluate the expression.");
    }
  }
  
  internal sealed partial class ValueComparer : EvdeFen.Sql.IValueComparer {
    /// <summary>
    /// Built from the engine passed to the constructor. Every comparison coerces both values
    /// through this converter.
    /// </summary>
    private readonly ValueConverter2 converter;
    public ValueComparer(ConverterEngine engine) {
      converter = new ValueConverter2(engine);
    }
    
    /// <summary>
    /// Dispatches on the comparison type. The ordering and equality paths return null when either
    /// value is null, while the other paths always return a bool.
    /// </summary>
    public object Compare(object a, object b, EvdeFen.Sql.ComparisonType comparison) {
      switch (comparison) {
        case EvdeFen.Sql.ComparisonType.EQUAL: return AreEqual(a, b);
        // NOT_EQUAL keeps null as null and negates only a known result.
        case EvdeFen.Sql.ComparisonType.NOT_EQUAL: 
        {
          object equal = AreEqual(a, b);
          if (equal == null) {
            return null;
          }
          return !((bool) equal);
        }
        case EvdeFen.Sql.ComparisonType.BIGGER: return IsGreater(a, b, false);
        case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL: return IsGreater(a, b, true);
        case EvdeFen.Sql.ComparisonType.SMALLER: return IsLess(a, b, false);
        case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL: return IsLess(a, b,  true);
        // IN needs b as an object[]. NOT_IN negates IsInList, so a b that is not an array gives
        // true.
        case EvdeFen.Sql.ComparisonType.IN: return IsInList(a, b);
        case EvdeFen.Sql.ComparisonType.NOT_IN: return !IsInList(a, b);
        case EvdeFen.Sql.ComparisonType.CONTAINS: return ContainsText(a, b);
        case EvdeFen.Sql.ComparisonType.LIKE: return IsLike(a, b);
        case EvdeFen.Sql.ComparisonType.IS: return IsMatch(a,b);
        case EvdeFen.Sql.ComparisonType.IS_NOT: return !IsMatch(a, b);
      }
      // Comparison types not listed give false.
      return false;
    }

    /// <summary>
    /// The order of the checks decides the kind. A bool anywhere gives 2 and is compared as a long.
    /// A date-only value gives 5 before the broader DateTimeParts check. decimal beats double.
    /// Otherwise integers give 2, and anything else, including strings and nulls, gives 1. For
    /// example, int 5 with double 5.0 gives 3.
    /// </summary>
    private int GetComparisonKind(object a, object b) {
      if (IsBoolean(a) || IsBoolean(b)) {
        return 2;
      }
      
      if (IsDateOnly(a) || IsDateOnly(b)) {
        return 5;
      }
      
      if (IsDateTime(a) || IsDateTime(b)) {
        return 4;
      }
      
      if (IsDecimal(a) || IsDecimal(b)) {
        return 6;
      }
      
      if (IsFloating(a) || IsFloating(b)) {
        return 3;
      }
      
      if (IsInteger(a) || IsInteger(b)) {
        return 2;
      }
      
      return 1;
    }
    
    private bool IsInteger(object value) {
      return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
    }
    
    private bool IsFloating(object value) {
      return value is double || value is float;
    }
    
    private bool IsDecimal(object value) {
      return value is decimal;
    }
    
    private bool IsDateOnly(object value) {
      // The WV() test splits DateTimeParts into the kind 5 case; all other DateTimeParts values
      // fall to kind 4.
      return value is DateTimeParts && ((DateTimeParts) value).WV() == 1;
    }
    
    private bool IsDateTime(object value) {
      return value is DateTimeParts;
    }
    
    private bool IsBoolean(object value) {
      return value is bool;
    }
    
    /// <summary>
    /// Returns null when either side is null; otherwise returns a bool from the path that the
    /// comparison kind selects.
    /// </summary>
    private object AreEqual(object a, object b) {
      if (a == null || b == null) {
        return null;
      }
      
      int kind = this.GetComparisonKind(a, b);

      if (1 == kind) {
        string leftText = converter.GetValueAsString(a, "");
        string rightText = converter.GetValueAsString(b, "");
        // Kind 1 compares the string forms through StringUtil.Tw.
        return StringUtil.Tw(leftText, rightText);
      }
      
      if (2 == kind) {
        long leftLong = converter.GetValueAsLong(a, 0);
        long rightLong = converter.GetValueAsLong(b, 0);
        return leftLong == rightLong;          
      }
      
      if (6 == kind) {
        decimal leftDecimal = converter.GetValueAsDecimal(a, 0);
        decimal rightDecimal = converter.GetValueAsDecimal(b, 0);
        return leftDecimal == rightDecimal;          
      }
      
      if (3 == kind) {
        double leftDouble = converter.GetValueAsDouble(a, 0);
        double rightDouble = converter.GetValueAsDouble(b, 0);
        return leftDouble == rightDouble;                  
      }
      
      if (5 == kind) {
        DateTimeParts leftDate = converter.t(a, null);
        DateTimeParts rightDate = converter.t(b, null);
        // A side that does not convert gives false rather than null.
        if (leftDate == null || rightDate == null) {
          return false;
        }
        long leftTicks = leftDate.X();
        long rightTicks = rightDate.X();
        return leftTicks == rightTicks;
      }
      
      if (4 == kind) {
        DateTimeParts leftDateTime = converter.GetValueAsMIRORELDateTime(a, null);
        DateTimeParts rightDateTime = converter.GetValueAsMIRORELDateTime(b, null);
        // A side that does not convert gives false rather than null.
        if (leftDateTime == null || rightDateTime == null) {
          return false;
        }
        long leftTicks = leftDateTime.X();
        long rightTicks = rightDateTime.X();
        return leftTicks == rightTicks;
      }
      
      return a == b;
    }
    
    /// <summary>
    /// Same null handling and kind selection as AreEqual. orEqual turns &gt; into &gt;=.
    /// </summary>
    private object IsGreater(object a, object b, bool orEqual) {
      if (a == null || b == null) {
        return null;
      }
      
      int kind = GetComparisonKind(a, b);

      if (1 == kind) {
        string leftText = converter.GetValueAsString(a, "");
        string rightText = converter.GetValueAsString(b, "");
        // string.CompareTo uses the current culture's ordering, not ordinal order.
        if (orEqual)
          return leftText.CompareTo(rightText) >= 0;
        else
          return leftText.CompareTo(rightText) > 0;
      }
      
      if (2 == kind) {
        long leftLong = converter.GetValueAsLong(a, 0);
        long rightLong = converter.GetValueAsLong(b, 0);
        if (orEqual)
          return leftLong >= rightLong;
        else
          return leftLong > rightLong;
      }
      
      if (6 == kind) {
        decimal leftDecimal = converter.GetValueAsDecimal(a, 0);
        decimal rightDecimal = converter.GetValueAsDecimal(b, 0);
        if (orEqual)
          return leftDecimal >= rightDecimal;
        else
          return leftDecimal > rightDecimal;          
      }

      if (3 == kind) {
        double leftDouble = converter.GetValueAsDouble(a, 0);
        double rightDouble = converter.GetValueAsDouble(b, 0);
        if (orEqual) 
          return leftDouble >= rightDouble;
        else
          return leftDouble > rightDouble;          
      }

      if (4 == kind) {
        DateTimeParts leftDateTime = converter.GetValueAsMIRORELDateTime(a, null);
        DateTimeParts rightDateTime = converter.GetValueAsMIRORELDateTime(b, null);
        // Date values that do not convert give false.
        if (leftDateTime == null || rightDateTime == null) {
          return false;
        }
        long leftTicks = leftDateTime.X();
        long rightTicks = rightDateTime.X();
        if (orEqual)
          return leftTicks >= rightTicks;
        else
          return leftTicks > rightTicks;
      }

      if (5 == kind) {
        DateTimeParts leftDate = converter.t(a, null);
        DateTimeParts rightDate = converter.t(b, null);
        if (leftDate == null || rightDate == null) {
          return false;
        }
        long leftTicks = leftDate.X();
        long rightTicks = rightDate.X();
        if (orEqual)
          return leftTicks >= rightTicks;
        else
          return leftTicks > rightTicks;
      }

      // Any other kind gives false.
      return false;
    }
    
    /// <summary>
    /// Mirror of IsGreater with &lt; and &lt;=, using the same conversions for each kind.
    /// </summary>
    private object IsLess(object a, object b, bool orEqual) {
      if (a == null || b == null) {
        return null;
      }
      int kind = GetComparisonKind(a, b);

      if (1 == kind) {
        string leftText = converter.GetValueAsString(a, "");
        string rightText = converter.GetValueAsString(b, "");
        if (orEqual)
          return leftText.CompareTo(rightText) <= 0;
        else
          return leftText.CompareTo(rightText) < 0;
      }

      if (2 == kind) {
        long leftLong = converter.GetValueAsLong(a, 0);
        long rightLong = converter.GetValueAsLong(b, 0);
        if (orEqual)
          return leftLong <= rightLong;
        else
          return leftLong < rightLong;
      }
      
      if (6 == kind) {
        decimal leftDecimal = converter.GetValueAsDecimal(a, 0);
        decimal rightDecimal = converter.GetValueAsDecimal(b, 0);
        if (orEqual)
          return leftDecimal <= rightDecimal;
        else
          return leftDecimal < rightDecimal;          
      }

      if (3 == kind) {
        double leftDouble = converter.GetValueAsDouble(a, 0);
        double rightDouble = converter.GetValueAsDouble(b, 0);
        if (orEqual) 
          return leftDouble <= rightDouble;
        else
          return leftDouble < rightDouble;          
      }

      if (4 == kind) {
        DateTimeParts leftDateTime = converter.GetValueAsMIRORELDateTime(a, null);
        DateTimeParts rightDateTime = converter.GetValueAsMIRORELDateTime(b, null);
        // Date values that do not convert give false.
        if (leftDateTime == null || rightDateTime == null) {
          return false;
        }
        long leftTicks = leftDateTime.X();
        long rightTicks = rightDateTime.X();
        if (orEqual)
          return leftTicks <= rightTicks;
        else
          return leftTicks < rightTicks;
      }

      if (5 == kind) {
        DateTimeParts leftDate = converter.t(a, null);
        DateTimeParts rightDate = converter.t(b, null);
        if (leftDate == null || rightDate == null) {
          return false;
        }
        long leftTicks = leftDate.X();
        long rightTicks = rightDate.X();
        if (orEqual)
          return leftTicks <= rightTicks;
        else
          return leftTicks < rightTicks;
      }

      return false;
    }
    
    /// <summary>
    /// Applies only to kind 1, so a bool, number or date on either side gives false instead of a
    /// text search. string.Contains is ordinal and case-sensitive.
    /// </summary>
    private bool ContainsText(object a, object b) {
      if (GetComparisonKind(a, b) != 1) {
        return false;
      }

      string text = converter.GetValueAsString(a, "");
      string part = converter.GetValueAsString(b, "");
      return text.Contains(part);
    }
    
    /// <summary>
    /// Applies only to kind 1. The pattern passes through StringUtil.Nd before GlobMatcher.N
    /// matches the text against it.
    /// </summary>
    private bool IsLike(object a, object b) {
      if (GetComparisonKind(a, b) != 1) {
        return false;
      }

      string text = converter.GetValueAsString(a, "");
      string pattern = converter.GetValueAsString(b, "");
      return GlobMatcher.N(text, StringUtil.Nd(pattern));
    }
    
    /// <summary>
    /// True at the first array item that AreEqual reports as equal. Null results from AreEqual
    /// count as no match, and a b that is not an array gives false.
    /// </summary>
    private bool IsInList(object a, object b) {
      if (b is object[]) {
        foreach (object item in (object[]) b) {
          object equal = AreEqual(a, item);
          if (equal != null && (bool) equal) {
            return true;
          }
        }
      }
      return false;
    }
    
    /// <summary>
    /// IS NULL: a null b matches only a null a. A bool b compares both values as booleans. Any
    /// other b gives false.
    /// </summary>
    private bool IsMatch(object a, object b) {
      if (b == null)
        return (a == null);
      
      if (b is bool) {
        bool leftFlag = converter.GetValueAsBoolean(a, false);
        bool rightFlag = converter.GetValueAsBoolean(b, false);
        return (leftFlag == rightFlag);
      }
      
      return false;
    }
  }
  
  /// <summary>
  /// Fixed type order used to pick a result type from two candidates; an earlier position wins.
  /// </summary>
  internal sealed class DataTypePrecedence {
    private static readonly int[] Order = new int[] { 5, 17, 8, 15, 7, 21, 12, 11, 10, 2, 3, 16, 6, 1, 1, 1, 1, 9 };
    
    /// <summary>
    /// Scans Order and returns false if current appears first, true if candidate appears first, and
    /// false if neither appears. For example, current 12 with candidate 8 gives true, because 8
    /// sits at index 2 and 12 at index 6. current 8 with candidate 12 gives false, and equal types
    /// give false.
    /// </summary>
    public static bool IsPreferredType(int current, int candidate) {
      for (int i = 0; i < DataTypePrecedence.Order.Length; i++) {
        int type = DataTypePrecedence.Order[i];
        if (type == current) {
            return false;
        } else {
          if (type == candidate) {
            return true;
          }
        }
      }
      
      return false;
    }
  }
  
  /// <summary>
  /// Evaluation context backed by one data connection. It supplies the connection, the comparer,
  /// and separate client and evaluation converters.
  /// </summary>
  internal sealed class ConnectionEvaluationContext : EvdeFen.Sql.FunctionEvaluationContext {
    private IDataConnection2 connection;
    private EvdeFen.Sql.IValueComparer comparer;
    private ValueConverter2 clientConverter;
    private ItemList2<EvdeFen.Sql.IFormula> arguments;
    private ValueConverter2 converter;
    
    public ConnectionEvaluationContext(
      IDataConnection2 dataConnection, 
      ItemList2<EvdeFen.Sql.IFormula> argumentList
    ) {
      connection = dataConnection;
      arguments = argumentList;
      // The client converter is built on primary access. The evaluation converter and the comparer
      // are both built on secondary access, so coercion in formulas and in comparisons goes
      // through the same source.
      clientConverter = new ValueConverter2(dataConnection.GetPrimaryAccess());
      converter = new ValueConverter2(dataConnection.GetSecondaryAccess());
      comparer = new ValueComparer(dataConnection.GetSecondaryAccess());
    }

    public override EvdeFen.Sql.IDataConnection GetConnection() {
      return connection;
    }
    
    public override EvdeFen.Sql.IValueComparer GetComparer() {
      return comparer;
    }
    
    public override EvdeFen.Sql.IValueConverter GetConverter() {
      return this.converter;
    }
    
    public override EvdeFen.Sql.IValueConverter GetClientConverter() {
      return clientConverter;
    }
  }
  
  /// <summary>
  /// Symmetric lookup for the combined type of two operands. Rows and columns follow GetIndex order
  /// 16, 2, 10, 11, 12, 21, 7, 15, 8, then any other type. Each entry is the type at the larger of
  /// the two indexes, with the last index mapping to 8.
  /// </summary>
  internal sealed class TypeCoercionTable {
    private static readonly int[][] Table = new int[][] { 
      new int[] { 16, 2, 10, 11, 12, 21, 7, 15, 8, 8 }, 
      new int[] { 2, 2, 10, 11, 12, 21, 7, 15, 8, 8 }, 
      new int[] { 10, 10, 10, 11, 12, 21, 7, 15, 8, 8 }, 
      new int[] { 11, 11, 11, 11, 12, 21, 7, 15, 8, 8 }, 
      new int[] { 12, 12, 12, 12, 12, 21, 7, 15, 8, 8 }, 
      new int[] { 21, 21, 21, 21, 21, 21, 7, 15, 8, 8 }, 
      new int[] { 7, 7, 7, 7, 7, 7, 7, 15, 8, 8 }, 
      new int[] { 15, 15, 15, 15, 15, 15, 15, 15, 8, 8 }, 
      new int[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 }, 
      new int[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 }
    };
    
    /// <summary>
    /// For example, CombineTypes(11, 7) reads Table[3][6] and gives 7; (16, 16) gives 16; and any
    /// unlisted type with any type gives 8.
    /// </summary>
    public static int CombineTypes(int first, int second) {
      return Table[GetIndex(first)][GetIndex(second)];
    }

    /// <summary>
    /// Any type not tested here falls to index 9, the last row and column.
    /// </summary>
    private static int GetIndex(int dataType) {
      if (16 == dataType)
        return 0;
      if (2 == dataType)
        return 1;
      if (10 == dataType)
        return 2;
      if (11 == dataType)
        return 3;
      if (12 == dataType)
        return 4;
      if (21 == dataType)
        return 5;
      if (7 == dataType)
        return 6;
      if (15 == dataType)
        return 7;
      if (8 == dataType)
        return 8;
      return 9;
    }
  }
}
