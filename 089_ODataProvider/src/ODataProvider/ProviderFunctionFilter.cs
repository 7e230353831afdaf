using System;
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// The statement's function filter (087's ComparisonRewriter, its called members): ODBC "fn " scalar
  /// functions renamed to the source's names before the statement runs. 087's date-literal and time-cast
  /// rewrites wait on its LiteralRegistry and CastFunction, which no 089 file holds.
  /// </summary>
  internal class ProviderFunctionFilter : SqlModifier
  {
    protected internal IDataConnection2 Context;

    // S: StatementBase sets the session before Modify, as 087 calls SetContext.
    public void S(IDataConnection2 c)
    {
      Context = c;
    }

    // f: the customized filter given as an option, a fresh instance of its type (087's CreateFresh).
    public static ProviderFunctionFilter f(ProviderFunctionFilter c)
    {
      if (c == null)
      {
        return null;
      }
      return (ProviderFunctionFilter)Activator.CreateInstance(c.GetType());
    }

    protected override SqlColumn Visit(SqlColumn c)
    {
      if (Context.GetBoolOption(DbOptions.AllowScalarFunctions, true) && c is SqlFormulaColumn && ((SqlFormulaColumn)c).IsScalarFunction())
      {
        string columnName = c.GetColumnName();
        string text = "";
        SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)c).GetParameters();
        if (columnName.StartsWith("fn "))
        {
          text = columnName.Substring("fn ".Length);
          if (string.Equals("UCASE", text, StringComparison.OrdinalIgnoreCase))
          {
            text = "UPPER";
          }
          else if (string.Equals("LCASE", text, StringComparison.OrdinalIgnoreCase))
          {
            text = "LOWER";
          }
          else if (string.Equals("TIMESTAMPADD", text, StringComparison.OrdinalIgnoreCase))
          {
            text = "DATEADD";
            NormalizeIntervalNames(parameters);
          }
          else if (string.Equals("TIMESTAMPDIFF", text, StringComparison.OrdinalIgnoreCase))
          {
            text = "DATEDIFF";
            NormalizeIntervalNames(parameters);
          }
        }
        if (!string.IsNullOrEmpty(text))
        {
          c = new SqlFormulaColumn(text, c.GetAlias(), parameters, ((SqlFormulaColumn)c).GetOverClause());
        }
      }
      return base.Visit(c);
    }

    /// <summary>An ODBC SQL_TSI_* interval in the first argument as the plain unit name.</summary>
    private void NormalizeIntervalNames(SqlCollection<SqlExpression> c)
    {
      if (c != null && c.Size() > 0 && c.Get(0) is SqlLiteralExpression)
      {
        string literalValue = ((SqlLiteralExpression)c.Get(0)).GetLiteralValue();
        string text = literalValue != null && literalValue.StartsWith("SQL_TSI_", StringComparison.OrdinalIgnoreCase) ? literalValue.Substring(8).ToLowerInvariant() : "";
        if (text == "frac_second")
        {
          text = "millisecond";
        }
        else if (Array.IndexOf(new[] { "second", "minute", "hour", "day", "week", "month", "quarter", "year" }, text) < 0)
        {
          text = "";
        }
        if (!string.IsNullOrEmpty(text))
        {
          c.Set(0, new SqlValueExpression(SqlValueType.STRING, text));
        }
      }
    }
  }
}
