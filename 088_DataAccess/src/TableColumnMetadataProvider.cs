/*
 * Gives formula type inference the metadata of the columns it refers to, reading from the same
 * lowercased table map that the statement resolver uses. A column's own table overrides the
 * default table fixed at construction. The column is matched by alias when it has one, otherwise
 * by name. Null comes back when no table is known, the table is not mapped, or nothing matches.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	sealed class TableColumnMetadataProvider : FormulaContext2
	{
		KeyValueMap<string, ColumnInfoCollection> tables = null;
		string new_table = null;

		public TableColumnMetadataProvider(IConnectionHost conn,SqlStatement pStmt,SqlTable tab,KeyValueMap<string, ColumnInfoCollection> tableMetadata) : base(conn,pStmt,null){
               // The default table is lowercased once here and stays null when no table is given.
               new_table = (tab == null ? null : tab.GetValidName().ToLower());
                tables = tableMetadata;
		}

	    public  override ColumnInfo GetMetadata(SqlColumn col){
               string table = new_table;
               SqlTable t = col.GetTable();
               if(t != null){
                   table = t.GetValidName().ToLower();
               }

               if(!StringUtil.IsNullOrEmpty(table)){
                   if (tables.ContainsKey(table)){
                       ColumnInfoCollection mc = tables.GetValue(table);

                       int index = -1;
                       if(col.HasAlias()){
                           // Aliased columns are matched only by alias, with the name slot passed
                           // as null.
                           index = mc.IndexOf(null, col.GetAlias());
                       } else {
                           index = mc.IndexOf(col.GetColumnName(), null);
                       }

                       if(index> -1){
		                  return ((SearchableCollection<ColumnInfo>)mc).GetItem(index);
		              }
		          }
		      }
              
              // No table, an unmapped table and a missing column all give null here.
              return null;
		}
	}
}
