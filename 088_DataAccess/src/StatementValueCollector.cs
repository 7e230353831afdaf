/*
 * Extracts column values from a parsed SQL statement into a ColumnIndex: the statement's column
 * list for inserts, upserts, updates, deletes and GETDELETED, plus column values found in the
 * WHERE criteria. BuildValues classifies the statement and calls CollectStatementValues, which
 * walks columns and criteria and hands each column/value pair to AddColumnValue. AddColumnValue
 * converts parameters and literals to strings using the column's metadata type and stores them
 * through PutValue. BuildValues sets parser and mapIndex on each call and the helpers read them,
 * so calls on one instance must not overlap.
 */
using System.Data.CData.GoogleAnalytics;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class StatementValueCollector
	{
		private ProviderConnection connection;
		private EvdeFen.Sql.SqlParser parser;
		/// <summary>
		/// Counter for generated mapped names under UseMappedInput; restarts at 1 on each
		/// BuildValues call.
		/// </summary>
		private int mapIndex;
		/// <summary>
		/// Metadata per table name from PrepareStatement, built on first use and kept for later
		/// calls on this instance.
		/// </summary>
		private KeyValueMap<string, ColumnInfoCollection> tableColumns;
		/// <summary>
		/// When set, columns whose metadata has no "info:value" extra info are left out.
		/// </summary>
		private bool skipEmptyValues;
		private ColumnIndex values = new ColumnIndex();
		public StatementValueCollector(ProviderConnection pDao)
		{
			this.connection = pDao;
		}
		
		public void SetSkipEmptyValues(bool b)
		{
			this.skipEmptyValues = b;
		}
		
		public ColumnIndex BuildValues(SQLQuery pQuery, QueryParameterCollection pInputParams)
		{
			this.parser = pQuery.GetQuery();
			// Reset on each call so values from a previous statement do not carry over.
			this.mapIndex = 1;
			this.values = new ColumnIndex();
			int updType = 0;
			// Stored-procedure calls and command type 4 skip collection and return an empty set.
			if(4 != pQuery.GetCommandType() && false == this.parser.IsStoredProcedure())
			{
				// An unrecognized statement type is accepted only when the query is pass-through
				// and ParseSql is turned off; otherwise it is rejected.
				if(EvdeFen.Sql.StatementType.UNKNOWN == this.parser.GetStatementType() && (ProviderHelpers.IsPassThroughQuery(connection, pQuery) == false || AppConfig.Current.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ParseSql, true)))
				{
					throw ErrorFactory.Create("ConnectionException", "Invalid statement for the command type specified.");
				}
				// updType codes are 1 for insert or upsert, 2 for update, 3 for delete, 4 for
				// GETDELETED and 0 for anything else. With 0 the column list is ignored and only
				// criteria are read.
				if(EvdeFen.Sql.StatementType.UPDATE == this.parser.GetStatementType())
				{
					updType = 2;
				}
				else if(EvdeFen.Sql.StatementType.INSERT == this.parser.GetStatementType() || EvdeFen.Sql.StatementType.UPSERT == this.parser.GetStatementType())
				{
					updType = 1;
				}
				else if(EvdeFen.Sql.StatementType.DELETE == this.parser.GetStatementType())
				{
					updType = 3;
				}
				else if(EvdeFen.Sql.StatementType.GETDELETED == this.parser.GetStatementType())
				{
					updType = 4;
				}
				if(null != this.parser.GetStatement())
				{
					this.CollectStatementValues(this.values, this.parser.GetStatement(), pInputParams, updType);
				}
			}
			return this.values;
		}
		
		private void CollectStatementValues(ColumnIndex pValueSet, SqlStatement pStmt, QueryParameterCollection pInputParams, int pUpdType)
		{
			// Statements fed by a SELECT yield no values at all, not even from their criteria.
			bool vInsertSelect_ = pStmt is SqlInsertStatement && ((SqlInsertStatement) pStmt).GetSelect() != null;
			bool vUpdateSelect_ = pStmt is SqlUpdateStatement && ((SqlUpdateStatement) pStmt).GetSelect() != null;
			bool vDeleteSelect_ = pStmt is SqlDeleteStatement && ((SqlDeleteStatement) pStmt).GetSelect() != null;
			if(vInsertSelect_ || vUpdateSelect_ || vDeleteSelect_)
			{
				return;
			}
			if(null != pStmt.GetColumns() && 0 != pUpdType)
			{
				ColumnInfoCollection vSchInfo_ = null;
				foreach(EvdeFen.Sql.SqlColumn tCol in pStmt.GetColumns())
				{
					// Only updates are checked against the schema, and only when FlexibleSchema is
					// off. The table's columns are fetched once, on the first column, and reused
					// for the rest.
					if(2 == pUpdType && false == AppConfig.Current.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false))
					{
						if(vSchInfo_ == null)
						{
							EvdeFen.Sql.SqlTable vxTab_ = pStmt.GetTable();
							vSchInfo_ = this.connection.GetColumnCollection(vxTab_.GetCatalog(), vxTab_.GetSchema(), vxTab_.GetName(), false, true);
						}
						ValidateUpdateColumn(this.connection, tCol, vSchInfo_);
					}
					if(tCol is SqlGeneralColumn)
					{
						// Passing null as the value makes AddColumnValue use the column's own
						// value expression. pStar true lets a repeated column collect several
						// values.
						this.AddColumnValue(pValueSet, (SqlGeneralColumn) tCol, null, pInputParams, true);
					}
				}
			}
			if(null != pStmt.GetCriteria())
			{
				// Loose mode takes every column-on-the-left comparison under any mix of AND, OR
				// and NOT; strict mode takes only equalities joined by AND.
				if(this.connection.GetBoolSetting("EnableLooseCriteriaEvaluation", false))
				{
					CollectLooseCriteria(pValueSet, (SqlExpression) pStmt.GetCriteria(), pInputParams);
				}
				else
				{
					CollectEqualityCriteria(pValueSet, pStmt.GetCriteria(), pInputParams);
				}
			}
		}
		
		private void CollectLooseCriteria(ColumnIndex pValueSet, SqlExpression pExpr, QueryParameterCollection pInputParams)
		{
			// NOT is unwrapped and its inner expression searched like any other; the negation
			// itself is not recorded.
			if(pExpr is SqlConditionNot)
			{
				CollectLooseCriteria(pValueSet, ((SqlConditionNot) pExpr).GetCondition(), pInputParams);
			}
			else if(pExpr is SqlCriteria)
			{
				// The comparison operator is ignored, so "a > 5" records 5 for a just as "a = 5"
				// does.
				if(((SqlCriteria) pExpr).GetLeft() is SqlGeneralColumn)
				{
					this.AddColumnValue(pValueSet, (SqlGeneralColumn) ((SqlCriteria) pExpr).GetLeft(), ((SqlCriteria) pExpr).GetRight(), pInputParams, false);
				}
			}
			else if(pExpr is SqlCondition)
			{
				CollectLooseCriteria(pValueSet, ((SqlCondition) pExpr).GetLeft(), pInputParams);
				CollectLooseCriteria(pValueSet, ((SqlCondition) pExpr).GetRight(), pInputParams);
			}
		}
		
		/// <summary>
		/// Returns false as soon as a non-AND condition is met, after clearing the whole value set,
		/// including values taken from the column list. For a = 1 AND (b = 2 OR c = 3), a is
		/// recorded, then the OR is reached, the set is cleared, and the result is empty.
		/// Comparisons other than equality, or without a column on the left, are skipped without
		/// failing.
		/// </summary>
		private bool CollectEqualityCriteria(ColumnIndex pValueSet, SqlExpression pExpr, QueryParameterCollection pInputParams)
		{
			if(pExpr is SqlCriteria)
			{
				SqlCriteria vCriteria_ = (SqlCriteria) pExpr;
				if(EvdeFen.Sql.ComparisonType.EQUAL == vCriteria_.GetOperator() && vCriteria_.GetLeft() is SqlGeneralColumn)
				{
					this.AddColumnValue(pValueSet, (SqlGeneralColumn) ((SqlCriteria) pExpr).GetLeft(), ((SqlCriteria) pExpr).GetRight(), pInputParams, false);
				}
			}
			else if(pExpr is SqlCondition)
			{
				SqlCondition vCond_ = (SqlCondition) pExpr;
				if(EvdeFen.Sql.SqlLogicalOperator.And != vCond_.GetLogicOp())
				{
					pValueSet.Clear();
					return false;
				}
				else
				{
					if(!CollectEqualityCriteria(pValueSet, vCond_.GetLeft(), pInputParams))
					{
						return false;
					}
					if(!CollectEqualityCriteria(pValueSet, vCond_.GetRight(), pInputParams))
					{
						return false;
					}
				}
			}
			return true;
		}
		
		private void AddColumnValue(ColumnIndex pValueSet, SqlGeneralColumn pColumn, SqlExpression pValueExpr, QueryParameterCollection pInputParams, bool pStar)
		{
			string vColumnName_ = pColumn.GetColumnName();
			// Lowercased; used as the fallback metadata key and for the internal-name lookup.
			string vStmtTblName_ = this.parser.GetStatement().GetTableName().ToLower();
			if(null == pValueExpr)
			{
				pValueExpr = pColumn.GetValueExpr();
			}
			string vMapColName_ = vColumnName_;
			// With UseInternalName, the column's non-empty "internalcolumnname" extra info
			// replaces the output key. The lookup name has its "#" suffix stripped first.
			if(AppConfig.Current.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName))
			{
				ColumnInfoCollection vAttr_ = this.connection.GetColumnCollection(null, null, vStmtTblName_, false, true);
				string vFmtColName_ = NormalizeColumnName(vColumnName_);
				if(vAttr_.ContainsKey(vFmtColName_))
				{
					vMapColName_ = vAttr_.GetExtraInfo2(vFmtColName_, "internalcolumnname");
				}
				if(null == vMapColName_ || 0 >= vMapColName_.Length)
				{
					vMapColName_ = vColumnName_;
				}
			}
			CoreTypeConverter vValueParser_ = this.connection.GetLogSink();
			CoreTypeConverter vValueFormatter_ = this.connection.GetTraceSink();
			ColumnInfoCollection vMetaTableColumns_ = null;
			// Column metadata is found by the column's own table name when it has one, otherwise
			// by the statement's table.
			if (pColumn.GetTable() != null)
			{
				vMetaTableColumns_ = GetTableColumns().Get(pColumn.GetTable().GetValidName());
			}
			else 
			{
				vMetaTableColumns_ = GetTableColumns().Get(vStmtTblName_);
			}
			// Without metadata the column is treated as a string of length 2000, so string values
			// pass through unconverted.
			EvdeFen.Sql.ColumnInfo vColumn_ = new EvdeFen.Sql.ColumnInfo(pColumn.GetColumnName(), (int) EvdeFen.Sql.SqlType.STRING, 2000);
			if (vMetaTableColumns_ != null && vMetaTableColumns_.ContainsKey(pColumn.GetColumnName()))
			{
				vColumn_ = vMetaTableColumns_.GetColumnByName(pColumn.GetColumnName());
			}
			// Checked before any value is read, so a skipped column adds nothing, even for a
			// parameter.
			if (skipEmptyValues && StringUtil.IsNullOrEmpty(vColumn_.GetExtraInfo("info:value")))
			{
				return;
			}
			if(TableNameParser.IsParameter(pValueExpr))
			{
				QueryParameter vParam_ = FindParameter(pInputParams, ((SqlValueExpression) pValueExpr).GetParameterName());
				// A parameter is used only when it is found, its value is non-null, and the raw
				// column name is not yet a key in the set.
				if(vParam_ != null && vParam_.GetOriginalValue() != null && false == pValueSet.ContainsKey((object) vColumnName_))
				{
					object vValue_ = vParam_.GetOriginalValue();
					string vParsedValue_;
					if((object) vValue_ is string)
					{
						// String parameters for integer, decimal, bigint, float or time columns
						// are parsed by the connection's converter and re-formatted; other strings
						// are kept as given.
						if ((int)EvdeFen.Sql.SqlType.INTEGER == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.DECIMAL == vColumn_.GetDataType()
									|| (int)EvdeFen.Sql.SqlType.BIGINT == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.FLOAT == vColumn_.GetDataType()
									|| (int)EvdeFen.Sql.SqlType.TIME == vColumn_.GetDataType())
						{
							object oValue_ = vValueParser_.ConvertTo((string)vValue_, vColumn_.GetDataType(), vColumn_.GetScale());
							vParsedValue_ = vValueFormatter_.FormatForOutput(oValue_);
						}
						else
						{
							vParsedValue_ = (string) vValue_;
						}
					}
					else
					{
						// Non-string parameter values go straight to the formatter.
						vParsedValue_ = vValueFormatter_.FormatForOutput(vParam_.GetOriginalValue());
					}
					if(null != vParsedValue_)
					{
						this.PutValue(pValueSet, vMapColName_, vParsedValue_, pStar);
					}
				}
			}
			else if(pValueExpr is SqlExpressionList)
			{
				// Builds a parenthesized, comma-separated list in which strings and datetimes are
				// quoted and other types are not; ('x', 'y') gives "('x','y')".
				TextBuffer vSB_ = new TextBuffer();
				foreach(EvdeFen.Sql.SqlExpression ExpListExp_ in ((SqlExpressionList) pValueExpr).GetExprList())
				{
					if(vSB_.GetLength() > 0)
					{
						vSB_.Append(",");
					}
					EvdeFen.Sql.SqlValueType vValueType_ = EvdeFen.Sql.SqlValueType.UNKNOWN;
					string vValue_ = "";
					if(TableNameParser.IsParameter(ExpListExp_))
					{
						QueryParameter vParam_ = FindParameter(pInputParams, ((SqlValueExpression) ExpListExp_).GetParameterName());
						// A parameter that is missing or null, or whose column is already in the
						// set, adds an empty unquoted entry, because the value stays "" and the
						// type stays UNKNOWN.
						if(vParam_ != null && vParam_.GetOriginalValue() != null && false == pValueSet.ContainsKey((object) vColumnName_))
						{
							// The quoting decision for a parameter follows the column's metadata
							// type, not the parameter's own type.
							vValueType_ = ProviderHelpers.ToSqlValueType(vColumn_.GetDataType());
							
							object vValue = vParam_.GetOriginalValue();
							if (vValue is string)
							{
								if ((int)EvdeFen.Sql.SqlType.INTEGER == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.DECIMAL == vColumn_.GetDataType()
											|| (int)EvdeFen.Sql.SqlType.BIGINT == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.FLOAT == vColumn_.GetDataType()
											|| (int)EvdeFen.Sql.SqlType.TIME == vColumn_.GetDataType())
								{
									object oValue_ = vValueParser_.ConvertTo((string)vValue, vColumn_.GetDataType(), vColumn_.GetScale());
									vValue_ = vValueFormatter_.FormatForOutput(oValue_);
								}
								else
								{
									vValue_ = (string)vValue;
								}
							}
							else
							{
								vValue_ = vValueFormatter_.FormatForOutput(vValue);
							}
				
						}
					}
					else
					{
						EvdeFen.Sql.SqlValue vSqlValue_ = ExpListExp_.Evaluate();
						vValueType_ = vSqlValue_.GetValueType();
						string value = vSqlValue_.GetValueAsString("");
						// Numeric literals are converted to the column's type with the default
						// converter; other literals keep their text.
						if (EvdeFen.Sql.SqlValueType.NUMBER == vValueType_)
						{
							object oValue_ = CoreTypeConverter.Default.ConvertTo(value, vColumn_.GetDataType(), vColumn_.GetScale());
							vValue_ = vValueFormatter_.FormatForOutput(oValue_);
						}
						else
						{
							vValue_ = value;
						}

					}
					if(EvdeFen.Sql.SqlValueType.STRING == vValueType_ || EvdeFen.Sql.SqlValueType.DATETIME == vValueType_)
					{
						vSB_.Append("\'").Append(vValue_).Append("\'");
					}
					else
					{
						vSB_.Append(vValue_);
					}
				}
				PutValue(pValueSet, vMapColName_, "(" + vSB_.ToString() + ")", pStar);
			}
			else if(pValueExpr is SqlValueExpression)
			{
				// SQL NULL literals, and expressions that evaluate to null, add nothing.
				EvdeFen.Sql.SqlValue vValue_ = (null == pValueExpr) ? null : pValueExpr.Evaluate();
				if(null != vValue_ && EvdeFen.Sql.SqlValueType.NULL != vValue_.GetValueType())
				{
					string vValueInStr_;
					if ((int)EvdeFen.Sql.SqlType.INTEGER == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.DECIMAL == vColumn_.GetDataType()
								|| (int)EvdeFen.Sql.SqlType.BIGINT == vColumn_.GetDataType())
					{
						// Numeric literals use the default converter and anything else uses the
						// connection's converter, both then re-formatted.
						if (vValue_.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER)
						{
							object oValue_ = CoreTypeConverter.Default.ConvertTo(vValue_.GetValueAsString((string) null), vColumn_.GetDataType(), vColumn_.GetScale());
							vValueInStr_ = vValueFormatter_.FormatForOutput(oValue_);
						}
						else
						{
							object oValue_ = vValueParser_.ConvertTo(vValue_.GetValueAsString((string) null), vColumn_.GetDataType(), vColumn_.GetScale());
							vValueInStr_ = vValueFormatter_.FormatForOutput(oValue_);
						}
					}
					else if ((int)EvdeFen.Sql.SqlType.FLOAT == vColumn_.GetDataType() || (int)EvdeFen.Sql.SqlType.TIME == vColumn_.GetDataType())
					{
						string valueInStr = vValue_.GetValueAsString((string)null);

						object oValue_;
						try
						{
							oValue_ = vValueParser_.ConvertTo(valueInStr, vColumn_.GetDataType(), vColumn_.GetScale());
						}
						catch (ProviderException)
						{
							if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsDateLiterals, false))
							{
								oValue_ = valueInStr;
							}
							else
							{
								throw;
							}
						}
						vValueInStr_ = vValueFormatter_.FormatForOutput(oValue_);
					}
					else
					{
						vValueInStr_ = vValue_.GetValueAsString((string) null);
					}
					if(null != vValueInStr_)
					{
						this.PutValue(pValueSet, vMapColName_, vValueInStr_, pStar);
					}
				}
			}
		}
		
		private KeyValueMap<string, ColumnInfoCollection> GetTableColumns()
		{
			// The first call asks the connection to prepare the statement. If that throws, the
			// empty map stays, so later lookups find no metadata and columns fall back to the
			// string default.
			if(this.tableColumns == null)
			{
				this.tableColumns = new KeyValueMap<string, ColumnInfoCollection>();
				if(null != this.parser.GetStatement())
				{
					try
					{
						this.tableColumns = this.connection.PrepareStatement(this.parser.GetStatement());
					}
					catch(System.Exception)
					{
					}
				}
			}
			return this.tableColumns;
		}
		
		private static void ValidateUpdateColumn(ProviderConnection pDao, EvdeFen.Sql.SqlColumn pColumn, ColumnInfoCollection pColumnAttrs)
		{
			// Throws for a column the table does not have, and for a read-only column unless
			// allowreadonlycolumnsinupdate is set.
			if(false == pColumnAttrs.ContainsKey(pColumn.GetColumnName()))
			{
				throw ErrorFactory.Create("ColumnDoesNotExistException", "The column [{0}] does not exist", pColumn.GetColumnName());
			}
			if (false == pDao.GetBoolSetting("allowreadonlycolumnsinupdate", false) && pColumnAttrs.IsReadOnly(pColumn.GetColumnName()))
			{
				throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", pColumn.GetColumnName());
			}
		}
		
		private static QueryParameter FindParameter(QueryParameterCollection pParamSet, string pParamName)
		{
			return ProviderHelpers.FindParameterByName(pParamSet, pParamName);
		}
		
		private static string NormalizeColumnName(string pName)
		{
			// Keeps the part before the first "#", so "Name#1" becomes "Name". When "#" is the
			// first character, the whole name with every "#" replaced by "_" is used, so "#Id"
			// becomes "_Id".
			if(pName.Contains("#"))
			{
				string vPrefix_ = StringSlicer.Substring(pName, 0, pName.IndexOf('#'));
				if(StringUtil.IsNullOrEmpty(vPrefix_))
				{
					vPrefix_ = StringUtil.Replace(pName, "#", "_");
				}
				
				return vPrefix_;
			}
			else
			{
				return pName;
			}
		}
		
		private void PutValue(ColumnIndex pValueSet, string pColumnName, string pValue, bool pStar)
		{
			// Names are normalized unless FlexibleSchema is on.
			string vColumnName_ = AppConfig.Current.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema) ? pColumnName : NormalizeColumnName(pColumnName);
			if(AppConfig.Current.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseMappedInput))
			{
				// The real name is stored under "map:mappednameN" and the value under
				// "mappednameN". With mapIndex 1, a value for Name gives map:mappedname1 = Name
				// and mappedname1 = value, and the next call uses 2. Because each key is new,
				// repeated columns never merge into a list in this mode.
				pValueSet.Put("map:mappedname" + mapIndex, vColumnName_);
				vColumnName_ = "mappedname" + mapIndex++;
			}
			// For column-list values (pStar), a repeated name turns the entry into a list: "a"
			// then "b" gives ["a","b"], and later values are appended. Criteria values always go
			// through Put directly.
			if(pValueSet.ContainsKey((object) vColumnName_) & pStar)
			{
				object oColumnValue_ = pValueSet.Get(vColumnName_);
				if(oColumnValue_ is ItemList2<string>)
				{
					((ItemList2<string>) oColumnValue_).Add(pValue);
				}
				else
				{
					string sColumnValue_ = (string) oColumnValue_;
					pValueSet.Remove(vColumnName_);
					ItemList2<string> vValues_ = new ItemList2<string>();
					vValues_.Add(sColumnValue_);
					vValues_.Add(pValue);
					pValueSet.Put(vColumnName_, vValues_);
				}
			}
			else
			{
				pValueSet.Put(vColumnName_, pValue);
			}
		}
	}
}
