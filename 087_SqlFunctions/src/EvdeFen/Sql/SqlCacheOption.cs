/*
 * Holds one cache option as an immutable pair of a name and an expression value.
 */
namespace EvdeFen.Sql
{
  public sealed class SqlCacheOption
  {
    private readonly string _opName;
    private readonly SqlExpression _opValue;

    /// <summary>
    /// Both arguments are stored as given, including null.
    /// </summary>
    public SqlCacheOption(string opName, SqlExpression opValue)
    {
      this._opName = opName;
      this._opValue = opValue;
    }

    public string GetOpName()
    {
      return this._opName;
    }

    public SqlExpression GetOpValue()
    {
      return this._opValue;
    }
  }
}
