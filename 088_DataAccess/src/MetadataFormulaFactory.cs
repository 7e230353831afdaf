/*
 * Chooses the formula object for a metadata query column by comparing the column's name against a
 * fixed list of names and returning a new formula for the first match. Any name not in the list is
 * handed back to the inherited FilterSpec behaviour.
 */
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// Creates the formulas used by metadata queries.
  /// </summary>
  internal sealed class MetadataFormulaFactory : FilterSpec
  {
    /// <summary>
    /// Create formula to help with extracting meta data information.
    /// </summary>
    /// <param name="column">The sqlcolumn object that has the column name.</param>
    /// <returns>The formula for satisfying the query.</returns>
    protected internal override IFormula CreateFormula(SqlFormulaColumn column)
    {
      // The name is read once and then tested branch by branch in order, so the first matching
      // branch decides the result.
      string columnName = column.GetColumnName();

      if (StringUtil.Iq(columnName, "MODEFORMULA"))
      {
        // Every matching call builds a fresh formula instance, so callers never share one.
        return new ModeFormula();
      }
      else if (StringUtil.Iq(columnName, "TABLETYPEFORMULA"))
      {
        return new TableTypeFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATACOLUMNNUMERICPRECISION"))
      {
        return new NumericPrecisionFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATACOLUMNNUMERICSCALE"))
      {
        return new NumericScaleFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATACOLUMNDATETIMEPRECISION"))
      {
        return new DateTimePrecisionFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATAPROCEDUREPARAMETERNUMERICPRECISION"))
      {
        return new ProcNumericPrecisionFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATAPROCEDUREPARAMETERNUMERICSCALE"))
      {
        return new ProcNumericScaleFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATAPROCEDUREPARAMETERDATETIMEPRECISION"))
      {
        return new ProcDateTimePrecisionFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATACHARACTERMAXIMUMLENGTH"))
      {
        return new CharMaxLengthFormula();
      }
      else if (StringUtil.Iq(columnName, "METADATACHARACTERSETNAME"))
      {
        return new CharSetNameFormula();
      }

      // Names outside the list fall through here, leaving the base class to decide their outcome.
      return base.CreateFormula(column);
    }
  }
}
