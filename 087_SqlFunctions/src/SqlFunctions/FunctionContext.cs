/*
 * Supplies what functions see during evaluation: the connection, a ValueComparer and two
 * ValueConverters, all built once in the constructor. GetConverter returns the converter built
 * from the connection's naming rules, the same rules the comparer uses, and GetClientConverter
 * returns the one built from its case rules.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class FunctionContext : FunctionEvaluationContext {
    private readonly IDataContext connection;
    private readonly ItemList<IFormula> arguments;
    private readonly IValueComparer comparer;
    private readonly ValueConverter clientConverter;
    private readonly ValueConverter serverConverter;

    public FunctionContext(IDataContext connection, ItemList<IFormula> arguments) {
      this.connection = connection;
      this.arguments = arguments;
      this.clientConverter = new ValueConverter(connection.GetCaseRules());
      this.serverConverter = new ValueConverter(connection.GetNamingRules());
      this.comparer = new ValueComparer(connection.GetNamingRules());
    }

    public override IDataConnection GetConnection() {
      return this.connection;
    }

    public override IValueComparer GetComparer() {
      return this.comparer;
    }

    public override IValueConverter GetConverter() {
      return this.serverConverter;
    }

    public override IValueConverter GetClientConverter() {
      return this.clientConverter;
    }
  }
}
