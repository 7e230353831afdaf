/*
 * Parses the pseudo-column connection option into table and column entries and answers whether a
 * given column is one of them. Entries are table=columns pairs, and an asterisk as table or column
 * is stored as null, which matches anything.
 */
using System;

namespace DataAccess {
 internal class PseudoColumnFilter {
  private ItemList2<PseudoColumn> columns;

  private PseudoColumnFilter() { }

  public static PseudoColumnFilter Parse(string value)
  {
   PseudoColumnFilter filter = new PseudoColumnFilter();
   filter.columns = ParseEntries(value);
   return filter;
  }

  private static ItemList2<PseudoColumn> ParseEntries(string value)
  {
   if (StringUtil.IsNullOrEmpty(value)) return null;
   var entries = StringUtil.Cr(value, true, ";");
   ItemList2<PseudoColumn> result = null;
   foreach(string entry in entries)
   {
    string[] pair = StringUtil.Cr(entry, false, "=");
    // One entry without exactly two parts fails the whole option, with the full original value in
    // the message.
    if (pair.Length != 2) throw ErrorFactory.Y("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[]{value});
    string tableName = pair[0];
    if (tableName.Equals("*")) tableName = null;
    string columnList = pair[1];
    string[] columnNames = StringUtil.YK(columnList, ',');
    foreach (string columnName in columnNames)
    {
   string name = columnName;
    if (name.Equals("*")) name = null;
   PseudoColumn column = new PseudoColumn();
   column.W = tableName;
   column.a = name;
   if (result == null) result = new ItemList2<PseudoColumn>();
    result.Add(column);
   }
  }
  return result;
 }

 public bool IsPseudoColumn(string table, string column)
 {
  // A null or empty option leaves no entries, so every column is reported as not pseudo.
  if (columns == null) return false;
  for (int i = 0; i < columns.tG(); i++) { 
   PseudoColumn entry = columns.yG(i);
   // A null table argument matches every entry, as does an entry stored with no table.
   if (table == null || entry.W == null || StringUtil.Iq(table, entry.W))
   {
    if (entry.a == null || StringUtil.Iq(column, entry.a))
    {
     return true;
    }
   }
  }
  return false;
 }
}

}
