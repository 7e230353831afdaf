/*
 * Answers every IColumnNames lookup with a new empty array, whatever catalog, schema and table are
 * given.
 */
namespace SqlFunctions {
  internal class EmptyNameResolver : IColumnNames {
    public string[] GetNames(string catalog, string schema, string table) {
      return new string[0];
    }
  }
}
