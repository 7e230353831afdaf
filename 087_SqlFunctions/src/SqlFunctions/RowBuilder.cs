/*
 * Collects parser output into rows: Execute appends a field, Finish closes the row. GetRows is
 * null until the first Finish, and a Finish with no fields adds a null row.
 */
namespace SqlFunctions {
  internal sealed class RowBuilder : IStatementSink {
    private TypedList<ObjectList> rows;

    private ObjectList currentRow;

    public void Execute(string value) {
      if (currentRow == null) {
        currentRow = new ObjectList();
      }
      currentRow.Add(value);
    }

    public void Finish() {
      if (rows == null) {
        rows = new TypedList<ObjectList>();
      }
      rows.Add(currentRow);
      currentRow = null;
    }

    public TypedList<ObjectList> GetRows() {
      return rows;
    }
  }
}
