/*
 * Works out column metadata for the columns of a parsed SQL statement. Constant columns get sizing
 * from the data type of their evaluated value. Formula and operation columns are built into
 * expressions by a FilterSpec, and their result type is read through a TableColumnMetadataProvider
 * that shares this resolver's statement, parent table and table map. Plain columns are looked up
 * in that map by lowercased table name. In a join query the entry comes back as a non-filterable
 * copy. A column missing from a known table gets a generic entry only when projectUnknownCols is
 * set, otherwise null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	sealed class StatementColumnResolver : ColumnResolver
	{
		/// <summary>
		/// Fallback table for columns that carry no table and are resolved without one.
		/// </summary>
		SqlTable parentTable = null;
		SqlStatement parentStmt = null;
		/// <summary>
		/// Keyed by lowercased table names; VisitChild and the metadata provider both lowercase
		/// before lookup, so both see the same entries.
		/// </summary>
		KeyValueMap<string, ColumnInfoCollection> tables = null;
		/// <summary>
		/// One builder serves both formula and operation columns.
		/// </summary>
		FilterSpec builder = null;
		bool projectUnknownCols = false;
          FormulaEvaluationContext context = null;

          public StatementColumnResolver(IConnectionHost connInstance, SqlStatement parent, KeyValueMap<string, ColumnInfoCollection> tableMetadata, bool projectUnknownCols)
		{
               this.parentStmt = parent;
               tables = tableMetadata;
               builder = new FilterSpec();
               parentTable = parent.GetTable();

               // The provider shares the same statement, parent table and map, so type inference
               // for formulas finds the same columns that VisitChild would.
               this.context = new TableColumnMetadataProvider(connInstance, parent, parentTable, tableMetadata);
			
			this.projectUnknownCols = projectUnknownCols;
		}

		/// <summary>
		/// Subclass checks run in this order, and any column that is none of the three falls
		/// through to a table lookup, which can return null.
		/// </summary>
		public override ColumnInfo Resolve(SqlTable table, SqlColumn col)
		{
			if(col is SqlFormulaColumn)
			{
				return GetFormulaColumnMetadata((SqlFormulaColumn)col);
			} else if (col is SqlConstantColumn)
			{
				return GetConstantColumnMetadata((SqlConstantColumn)col);
			} else if(col is SqlOperationColumn)
			{
				return GetOperationColumnMetadata((SqlOperationColumn)col);
			}
			
			return VisitChild(table, col);
		}

		ColumnInfo GetConstantColumnMetadata(SqlConstantColumn col)
		{
			// The constant is evaluated once, and size, scale and precision come only from its
			// data type, so two constants of the same type get identical sizing.
			SqlValue val = col.Evaluate();
			
               int colSize = ColumnSizing.GetDefaultColumnSize(val.GetDataType());
               int scale = ColumnSizing.GetDefaultColumnScale(val.GetDataType(), colSize);
               int prec = ColumnSizing.GetDefaultColumnPrecision(val.GetDataType());
			
			// Index -1 and empty catalog and schema leave the synthesized column tied to no table.
			return new ColumnInfo(
				-1,
				"",
				"",
				(string)null,
				(string)null,
				col.GetColumnName(),
				col.GetAlias(),
				val.GetDataType(),
				0,//nullable
				colSize,
				scale,
				prec,
				false,//ro
				false,//unique
				false,//indexed
				true,//selectable
				true,//filterable
				false,
				false,
				(string)null,
                    (string)null,
                    (Hashtable)null);
		}

		ColumnInfo GetOperationColumnMetadata(SqlOperationColumn col)
		{
               // The cast expects the builder to produce an ArithmeticFormula for operation
               // columns; any other result throws InvalidCastException.
               ArithmeticFormula expr = (ArithmeticFormula)builder.Build(col);
               ResultDataType itype = expr.GetResultDataType(context);

			return new ColumnInfo(
				-1,
				"",
				"",
				(string)null,
				(string)null,
				col.GetColumnName(),
				col.GetAlias(),
				itype.DataType,
				0,//nullable
				itype.ColumnSize,
				itype.Precision,
				itype.Scale,
				false,//ro
				false,//unique
				false,//indexed
				true,//selectable
				true,//filterable
				false,
				false,
				(string)null,
                    (string)null,
                    (Hashtable)null);
		}

		ColumnInfo GetFormulaColumnMetadata(SqlFormulaColumn col)
		{
               // The cast expects a FormulaBase2 for formula columns, as the operation path
               // expects an ArithmeticFormula.
               FormulaBase2 expr = (FormulaBase2)builder.Build(col);
               ResultDataType itype = expr.GetResultDataType(context);

			return new ColumnInfo(
				-1,
				"",
				"",
				(string)null,
				(string)null,
				col.GetColumnName(),
				col.GetAlias(),
				itype.DataType,
				0,//nullable
				itype.ColumnSize,
				itype.Precision,
				itype.Scale,
				false,//ro
				false,//unique
				false,//indexed
				true,//selectable
				true,//filterable
				false,
				false,
				(string)null,
                    (string)null,
                    (Hashtable)null);
		}

       	/// <summary>
       	/// The table comes first from the column's own alias, then from the alias of the table
       	/// passed in, then from the parent table; aliases go through the statement so they map to
       	/// the resolved table.
       	/// </summary>
       	ColumnInfo VisitChild(SqlTable table, SqlColumn col)
            {
                SqlTable resTable;

                if ((col.GetTable() != null)) {
                    resTable = parentStmt.GetResolvedTable(col.GetTable().GetAlias());
                } else if ((table != null)) {
                    resTable = parentStmt.GetResolvedTable(table.GetAlias());
                } else {
				resTable = parentTable;
			}

			string newTable = resTable.GetValidName();
			// The map is keyed in lowercase, so a table named "Orders" is found under "orders";
			// the column name below is passed unchanged.
			string lowTable = newTable.ToLower();
      			
			if(tables.ContainsKey(lowTable))
			{
               	ColumnInfoCollection coll = tables.GetValue(lowTable);
               	string colName = col.GetColumnName();

               	   if( (coll != null) && (coll.ContainsKey(colName)))
			   {
                    	ColumnInfo info = coll.GetColumnByName(colName);

                    	// In a join, a new entry is built from the stored one with filterable
                    	// false, and nullable, read-only, unique and indexed also set to 0 or
                    	// false.
                    	if(parentStmt != null && parentStmt.IsJoinQuery())
					return new ColumnInfo( -1,
						info.GetCatalogName(),
						info.GetSchemaName(),
						info.GetTableName(),
						info.GetColumnName(),
						info.GetDataType(),
						0,//nullable
						info.GetColumnSize(),
						info.GetPrecision(),
						info.GetScale(),
						false,//ro
						false,//unique
						false,//indexed
						true,//selectable
						false,//filterable
						false,
						false,
						info.GetDescription(),
                              info.GetReference(),
                              InfoUtilities.CloneExtraInfo(info));

           			// Outside joins, the stored instance itself is returned, so callers hold the
           			// same object that the map does.
           			return info;
               	}else if(projectUnknownCols)
					return new ColumnInfo( -1,
						"",
						"",
						newTable,
						colName,
						16,
						0,//nullable
						2000,
						0,
						0,
						false,//ro
						false,//unique
						false,//indexed
						true,//selectable
						true,//filterable
						false,
						false,
						(string)null,
                              (string)null,
                              (IList<string>)null);
               	}
            
          	// Reached when the table is not in the map, or the column is missing and
          	// projectUnknownCols is off.
          	return null;
		}
    }
}
