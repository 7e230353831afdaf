/*
 * Table name with its column specs and a column count. The two-argument constructor takes the
 * count from the array length, so columns must not be null; the three-argument one stores whatever
 * count it is given.
 */
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;
using System.ComponentModel.Design;

namespace ODataProvider {
  internal sealed class TableSchema {
    public string Name;
    public int ColumnCount;
    public ColumnSpec[] Columns;

    public TableSchema(string name, ColumnSpec[] columns) {
      Name = name;
      Columns = columns;
      ColumnCount = Columns.Length;
    }

    public TableSchema(string name, ColumnSpec[] columns, int columnCount) {
      Name = name;
      Columns = columns;
      ColumnCount = columnCount;
    }
  }
}
