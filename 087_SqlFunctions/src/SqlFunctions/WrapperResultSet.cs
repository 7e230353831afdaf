/*
 * Projects a statement's column list onto the rows of an inner result set. Prepare fills in a
 * ProviderFormulaContext and FormulaBuilder2 if none were supplied. BuildMetadata then creates the
 * column metadata and the formulas for locally computed columns, and BuildBindings maps every
 * other column to an inner position by lowercased name, table-qualified for joins. Prepare has to
 * run before the cursor moves, since Next, Previous, Absolute and Close all use the formula
 * context. Reads either go straight to the inner set or evaluate a formula and convert its result.
 */
using System;
using System.Text;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class WrapperResultSet : PagedResultSetBase, ILengthSource, IRangeChecker
	{
		private sealed class ColumnBinding
		{
			/// <summary>
			/// Position in the inner result set, or -1 for a formula column or a column with no
			/// matching inner name.
			/// </summary>
			public readonly int InnerIndex;

			public readonly string ColumnName;

			public ColumnBinding(int innerIndex, string columnName)
			{
                this.InnerIndex = innerIndex;
                this.ColumnName = columnName;
            }
		}

        private SqlStatement statement;

		private SqlTable table;

		private SqlCollection<SqlColumn> sqlColumns;

		private ColumnBinding[] bindings;

		/// <summary>
		/// Per output column, the formula evaluated locally, or null when the column is read from
		/// the inner set.
		/// </summary>
		private IFormula[] formulas;

		private ProviderFormulaContext formulaContext;

		private FormulaBuilder2 formulaBuilder;

		private ColumnResolver metadataSource;

		private bool useAliases;

		/// <summary>
		/// Follows the inner cursor: -1 before the first row, and changed only when the inner move
		/// succeeds.
		/// </summary>
		private int rowIndex;

		public WrapperResultSet(IDataContext context, SqlStatement sqlStatement, IResultSet inner) : base(context, inner)
		{
            statement = sqlStatement;
            if (statement != null)
            {
                table = statement.GetTable();
                this.sqlColumns = statement.GetColumns();
            }
            useAliases = false;
            rowIndex = -1;
        }

		public void SetFormulaBuilder(FormulaBuilder2 builder)
		{
            formulaBuilder = builder;
        }

		public void SetMetadataSource(ColumnResolver source)
		{
            metadataSource = source;
        }

		public void SetFormulaContext(ProviderFormulaContext context)
		{
            formulaContext = context;
        }

		public void SetUseAliases(bool value)
		{
            useAliases = value;
        }

		public void Prepare()
		{
            if (formulaContext == null)
            {
                formulaContext = new ProviderFormulaContext(connection, statement, _innerRS.GetMetadata());
            }
            // The context gets this set as its row counter, which GetLength answers.
            formulaContext.SetRowCounter(this);
            if (formulaBuilder == null)
            {
                formulaBuilder = new FormulaBuilder2();
            }
            // Metadata comes first because it fills formulas, which BuildBindings checks.
            BuildMetadata(sqlColumns);
            BuildBindings();
        }

		public int GetLength()
		{
			// Answers with the current rowIndex, which is -1 before the first row.
			return rowIndex;
		}

		public override bool Previous()
		{
			if (isClosed)
			{
				return false;
			}
			try
			{
				// Per-row formula state is cleared before every move, including one that fails.
				formulaContext.ClearRowState();
				if (_innerRS.Previous())
				{
					rowIndex--;
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
        }

		public override bool Next()
		{
			if (isClosed)
			{
				return false;
			}
			try
			{
				formulaContext.ClearRowState();
				if (_innerRS.Next())
				{
					rowIndex++;
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
        }

		public override bool Absolute(int index)
		{
			if (isClosed)
			{
				return false;
			}
			try
			{
				formulaContext.ClearRowState();
				if (_innerRS.Absolute(index))
				{
					rowIndex = index;
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
        }

		public override void Close()
		{
			if (!isClosed)
			{
				table = null;
				this.sqlColumns = null;
				base.columns = null;
				converters = null;
				bindings = null;
				formulaContext.ClearRowState();
				formulaContext = null;
				rowIndex = -1;
				base.Close();
			}
        }

		public override object GetValue(int index)
		{
			return GetValueCore(index, -99, -1);
        }

		public override object GetValue(int index, int dataType)
		{
			return GetValueCore(index, dataType, -1);
        }

		public bool IsInRange(int index, int length)
		{
			// True only when the column is bound to an inner column and the inner set is an
			// IRangeChecker that accepts the range at that inner position.
			if (bindings != null && bindings[index].InnerIndex > -1 && _innerRS is IRangeChecker && ((IRangeChecker)_innerRS).IsInRange(bindings[index].InnerIndex, length))
			{
				return true;
			}
			return false;
        }

		public bool TryReadBuffer(int index, out byte[] buffer, out int offset, out int length, out Encoding encoding)
		{
			// Without bindings the index is passed through unchanged; an unbound column reports no
			// buffer.
			int innerIndex = bindings != null ? bindings[index].InnerIndex : index;
			if (innerIndex < 0)
			{
				buffer = null;
				offset = 0;
				length = 0;
				encoding = null;
				return false;
			}
			return ((IRangeChecker)_innerRS).TryReadBuffer(innerIndex, out buffer, out offset, out length, out encoding);
        }

		private void BuildMetadata(SqlCollection<SqlColumn> columnList)
		{
			int count = columnList == null ? 0 : columnList.Size();
			base.columns = new ColumnInfo[count];
			formulas = new IFormula[count];
			for (int i = 0; i < count; i++)
			{
				SqlColumn column = columnList.Get(i);
				SqlTable columnTable = column.GetTable();
				ColumnInfo info = null;
				string tableAlias = columnTable == null ? null : columnTable.GetAlias();
				if (column is SqlFormulaColumn)
				{
					IFormula formula = formulaBuilder.Build(column);
					IFunction function = null;
					if (formula is FunctionFormula)
					{
						function = ((FunctionFormula)formula).GetFunction(formulaContext);
					}
					// A function that runs server-side gets no local formula, so the column is
					// bound to the inner set like an ordinary column.
					if (function == null || !function.IsServerSideFunction())
					{
						info = CreateFormulaColumnInfo(i, tableAlias, column, formula);
						formulas[i] = formula;
					}
				}
				else if (column is SqlConstantColumn)
				{
					// A constant column gets formula metadata only when the builder returns a
					// formula for it.
					formulas[i] = formulaBuilder.Build(column);
					if (formulas[i] != null)
					{
						info = CreateFormulaColumnInfo(i, tableAlias, column, formulas[i]);
					}
				}
				// Columns without formula metadata are described from the resolved source column.
				if (info == null)
				{
					info = CreateColumnInfo(i, tableAlias, column);
				}
				base.columns[i] = info;
			}
        }

		private object GetValueCore(int index, int dataType, int scale)
		{
			if (_innerRS == null)
			{
				return null;
			}
			int innerIndex = bindings[index].InnerIndex;
			object value;
			if (innerIndex > -1)
			{
				try
				{
					// -99 requests the column's declared data type from the inner set, or the
					// inner default when there is no metadata.
					if (dataType == -99)
					{
						ColumnInfo info = base.columns[index];
						if (info != null)
						{
							value = _innerRS.GetValue(innerIndex, info.GetDataType());
						}
						else
						{
							value = _innerRS.GetValue(innerIndex);
						}
					}
					else
					{
						value = _innerRS.GetValue(innerIndex, dataType);
					}
				}
				catch (Exception ex)
				{
					throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
				}
			}
			else
			{
				IFormula formula = formulas[index];
				ResultDataType resultType;
				try
				{
					value = formula.Evaluate(formulaContext, _innerRS);
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "", ex);
					}
					throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
				}
				// With no requested type, the evaluated value is returned unconverted.
				if (dataType == -99)
				{
					return value;
				}
				try
				{
					resultType = formula.GetResultDataType(formulaContext);
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "", ex);
					}
					throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
				}
				// A value already of the requested type skips the client converter.
				if (dataType == resultType.DataType)
				{
					return value;
				}
				try
				{
					return formulaContext.GetClientConverter().GetValueAsObject(value, dataType, scale, null);
				}
				catch (Exception ex)
				{
					// If the column is selected for that type, the failure is logged and the
					// column reads as null. Otherwise the error is rethrown, or replaced by a
					// message naming the function when hideCustomerData is set.
					if (IsColumnSelected(dataType))
					{
						if (logger != null)
						{
							logger.LogException(0, "", ex);
						}
						return null;
					}
					if (hideCustomerData)
					{
						TextBuilder message = new TextBuilder();
						message.oS("Error obtaining value for column '" + formula.GetFunction(formulaContext).GetName() + "'. ");
						message.oS("Failed to convert  to datatype: '" + SqlMetadataHelpers.CodeToTypeName(dataType) + "'. The original datatype of the column is: '" + SqlMetadataHelpers.CodeToTypeName(resultType.DataType) + "'.");
						throw new ProviderException("", message.ToString());
					}
					throw;
				}
			}
			return value;
        }

		private void BuildBindings()
		{
			bool isJoin = statement != null && statement.IsJoinQuery();
			SynchronizedHashtable positions = null;
			SqlTable defaultTable;
			int count;
			if (_innerRS != null)
			{
				try
				{
					// Builds a map from each inner column's lowercased alias, or its name when
					// there is no alias, to its position.
					ColumnInfo[] metadata = _innerRS.GetMetadata();
					if (metadata != null && metadata.Length != 0)
					{
						positions = new SynchronizedHashtable();
						int position = 0;
						foreach (ColumnInfo info in metadata)
						{
							string name = info.GetColumnAlias() != null ? info.GetColumnAlias().ToLower() : info.GetColumnName().ToLower();
							// For joins the key is prefixed with the inner table alias, or with
							// the statement table's alias when the inner one is empty. Example:
							// inner columns o.Id and c.Id map to o.id at 0 and c.id at 1.
							if (isJoin)
							{
								string tableAlias = info.GetTableAlias();
								string key;
								if (StringUtil2.ge(tableAlias))
								{
									tableAlias = table != null ? table.GetAlias() : null;
								}
								if (StringUtil2.ge(tableAlias))
								{
									key = name;
								}
								else
								{
									key = tableAlias.ToLower() + "." + name;
								}
								// When keys repeat, the first position is kept.
								if (!positions.ContainsKey(key))
								{
									positions.Put(key, position);
								}
							}
							else if (!positions.ContainsKey(name))
							{
								positions.Put(name, position);
							}
							position++;
						}
					}
				}
				catch (Exception ex)
				{
					throw new ProviderException("WrapperResultSet", ProviderException2.GetExceptionMessage(ex), ex);
				}
			}
			defaultTable = table;
			count = this.sqlColumns == null ? 0 : this.sqlColumns.Size();
			bindings = new ColumnBinding[count];
			for (int i = 0; i < count; i++)
			{
				SqlColumn column = this.sqlColumns.Get(i);
				string columnName = column.GetColumnName();
				// Formula columns never read from the inner set.
				if (formulas[i] != null)
				{
					bindings[i] = new ColumnBinding(-1, columnName);
				}
				else
				{
					object found = null;
					int innerIndex;
					if (positions != null)
					{
						if (column is SqlGeneralColumn)
						{
							// The lookup key is the alias when useAliases is set, else the column
							// name. For joins it is prefixed with the column's table alias, or the
							// statement table's alias.
							string key = useAliases ? column.GetAlias() : column.GetColumnName();
							if (isJoin)
							{
								SqlTable columnTable = column.GetTable();
								if (columnTable == null)
								{
									columnTable = defaultTable;
								}
								if (columnTable != null)
								{
									string tableAlias = columnTable.GetAlias();
									if (!StringUtil2.ge(tableAlias))
									{
										key = tableAlias.ToLower() + "." + key;
									}
								}
							}
							if (key != null)
							{
								found = positions.GetValue(key.ToLower());
							}
						}
						else if (column is SqlFormulaColumn)
						{
							// A formula column that reaches here has a server-side function and is
							// found by its alias.
							string key = column.GetAlias();
							if (isJoin && defaultTable != null)
							{
								string tableAlias = defaultTable.GetAlias();
								if (!StringUtil2.ge(tableAlias))
								{
									key = tableAlias.ToLower() + "." + key;
								}
							}
							found = positions.GetValue(key.ToLower());
						}
						else
						{
							SqlTable columnTable = column.GetTable();
							if (columnTable == null)
							{
								columnTable = defaultTable;
							}
							// Other columns use their alias or, without one, the alias the
							// metadata source resolves against the column's table or the statement
							// table.
							string key = column.GetAlias();
							if (key == null)
							{
								key = metadataSource.ResolveColumn(columnTable, column).GetColumnAlias();
							}
							if (isJoin)
							{
								string tableAlias = columnTable.GetAlias();
								if (!StringUtil2.ge(tableAlias))
								{
									key = tableAlias.ToLower() + "." + key;
								}
							}
							found = positions.GetValue(key.ToLower());
						}
					}
					// A key not found among the inner columns leaves the column unbound at -1.
					innerIndex = -1;
					if (found != null)
					{
						innerIndex = (int)found;
					}
					bindings[i] = new ColumnBinding(innerIndex, columnName);
				}
			}
        }

		private ColumnInfo CreateFormulaColumnInfo(int index, string tableAlias, SqlColumn column, IFormula formula)
		{
			ResultDataType resultType = formula.GetResultDataType(formulaContext);
			// Formula columns take their type, size, precision and scale from the formula's result
			// type, with the column alias as both name and alias.
			return new MetaInfo(index, "", "", null, null, column.GetAlias(), column.GetAlias(), resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
        }

		private ColumnInfo CreateColumnInfo(int index, string tableAlias, SqlColumn column)
		{
			// Resolution is tried without a table first, then against the statement table.
			ColumnInfo info = metadataSource.ResolveColumn(null, column);
			if (info == null)
			{
				info = metadataSource.ResolveColumn(table, column);
			}
			// General columns are named by column name, and others by alias; when both are null,
			// the resolved names are used.
			string name = column is SqlGeneralColumn ? column.GetColumnName() : column.GetAlias();
			string alias = column.GetAlias();
			if (name == null && alias == null)
			{
				name = info.GetColumnName();
				alias = info.GetColumnAlias();
			}
			if (info != null)
			{
				// Join columns pass true where the non-join call passes GetIsNullable(), and false
				// for the key and auto-increment flags.
				if (statement.IsJoinQuery())
				{
					return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, name, alias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), false, false, info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
				}
				return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, name, alias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
			}
			// An unresolved column yields null metadata.
			return null;
        }
	}
}
