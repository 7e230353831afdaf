/*
 * Reads SQL Server change-tracking data for a table by rewriting a select into a CHANGETABLE query
 * that a subclass builds, then running it. Per-table version state (object id, minimum valid
 * version and current version) is fetched from sys.change_tracking_tables on first use. That state
 * is cached in versionInfos, keyed by the bracketed qualified name. An entry is dropped after each
 * change query, or on InvalidateTable, so the next use reloads it. The version-text methods and
 * CompareVersion read the same cache, and a criteria value named "version" replaces the query's
 * starting version.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal abstract partial class ChangeTrackingBase : IReplicator
	{

		private RealDbDataAccessBase dataAccess;

		/// <summary>
		/// Receives the table's cached version info, whose TableName is the bracketed key and whose
		/// MinValidVersion is the starting version, plus the columns to select in order. Returns
		/// the full SQL text.
		/// </summary>
		protected internal abstract string BuildChangeQuery(ChangeTrackingBase.TableVersionInfo info, ColumnInfo[] columns);

		/// <summary>
		/// Entries are matched by TableName; GetVersionInfo adds them and RemoveVersionInfo removes
		/// them.
		/// </summary>
		private ItemList<ChangeTrackingBase.TableVersionInfo> versionInfos = new ItemList<ChangeTrackingBase.TableVersionInfo>();

		public ChangeTrackingBase(RealDbDataAccessBase dataAccess)
		{
			this.dataAccess = dataAccess;
		}

		public void NoOp(object first, object second)
		{
		}

		/// <summary>
		/// Both version-text methods load and cache the table's version info if it is not cached
		/// yet, then pass the number to StringUtil2.gR.
		/// </summary>
		public string GetMinVersionText(string catalog, string schema, string table)
		{
			return StringUtil2.gR(this.GetVersionInfo(catalog, schema, table).MinValidVersion);
		}

		public string GetCurrentVersionText(string catalog, string schema, string table)
		{
			return StringUtil2.gR(this.GetVersionInfo(catalog, schema, table).CurrentVersion);
		}

		/// <summary>
		/// Returns the same alias that the change queries give SYS_CHANGE_VERSION, which is also
		/// the criteria name that ExecuteChangeQuery looks for.
		/// </summary>
		public string GetVersionLabel(string catalog, string schema, string table)
		{
			return "version";
		}

		public virtual IResultSet ExecuteChangeQuery(IDataStatement statement, QueryParameterCollection parameters)
		{
			IResultSet result = null;
			// A missing link anywhere in the statement, query and select chain returns null
			// without running anything.
			if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null)
			{
				SqlTable table = statement.GetQuery().GetQuery().GetSelect().GetTable();
				ChangeTrackingBase.TableVersionInfo info = this.GetVersionInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
				// An ObjectId of -1 comes from QueryObjectId when the table has no change-tracking
				// row or the lookup failed, and that case throws.
				if (info != null && info.ObjectId > 0)
				{
					SqlConditionNode criteria = statement.GetQuery().GetQuery().GetSelect().GetCriteria();
					if (criteria != null)
					{
						// A version value found in the criteria overwrites the cached minimum.
						// That same entry is passed to BuildChangeQuery, so the CHANGETABLE call
						// starts from that value.
						QueryParameter versionParameter = QueryRewriter.s(parameters, QueryRewriter.m(criteria, "version", false));
						info.MinValidVersion = StringUtil2.cG(versionParameter.GetValueAsString(), info.MinValidVersion);
					}
					SqlCollection<SqlColumn> selectedColumns = statement.GetQuery().GetQuery().GetSelect().GetColumns();
					ColumnInfo[] tableColumns = this.dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
					ColumnInfo[] columns = new ColumnInfo[selectedColumns.Size()];
					for (int i = 0; i < selectedColumns.Size(); i++)
					{
						SqlColumn column = selectedColumns.Get(i);
						// A lone wildcard selects every table column in table order; mixing a
						// wildcard with named columns is rejected.
						if (column is SqlWildcardColumn)
						{
							if (selectedColumns.Size() > 1)
							{
								throw new ProviderException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
							}
							columns = tableColumns;
							continue;
						}
						// Each named column is matched against the table's columns through
						// StringUtil2.ch and keeps its position in the select list.
						foreach (ColumnInfo tableColumn in tableColumns)
						{
							if (StringUtil2.ch(tableColumn.GetColumnName(), column.GetColumnName()))
							{
								columns[i] = tableColumn;
							}
						}
					}
					string sql = this.BuildChangeQuery(info, columns);
					// The statement's query is replaced, so the caller's statement now runs the
					// generated change query.
					statement.SetQuery(new SQLQuery(SqlParser.Parse(sql), 1));
				}
				else
				{
					throw new ProviderException("SQLServerCT", "The feature is disabled");
				}
				result = this.dataAccess.ExecuteQuery(statement, null, 0);
				// Dropping the cached entry after the run makes the next call fetch fresh
				// versions.
				this.RemoveVersionInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			return result;
		}

		/// <summary>
		/// A null version returns akl. Otherwise the version text goes through StringUtil2.cG, with
		/// -1 as its second argument, and is compared with the cached range. With min 10 and
		/// current 20, a value of 15 returns akk, 20 returns akm, and 5 or 25 returns akl.
		/// </summary>
		public int CompareVersion(string catalog, string schema, string table, object version)
		{
			if (version == null)
			{
				return RealDbDataAccessBase.akl;
			}
			long minVersion = this.GetVersionInfo(catalog, schema, table).MinValidVersion;
			long currentVersion = this.GetVersionInfo(catalog, schema, table).CurrentVersion;
			long value = StringUtil2.cG((string)version, -1L);
			if (value >= minVersion && value < currentVersion)
			{
				return RealDbDataAccessBase.akk;
			}
			if (value == currentVersion)
			{
				return RealDbDataAccessBase.akm;
			}
			return RealDbDataAccessBase.akl;
		}

		public void InvalidateTable(string catalog, string schema, string table, object version)
		{
			this.RemoveVersionInfo(catalog, schema, table);
		}

		public bool AllowsTempTables()
		{
			return false;
		}

		public bool RequiresSchemaQualifiedNames()
		{
			return false;
		}

		public bool SupportsBatchUpdates()
		{
			return false;
		}

		public void ResetState()
		{
		}

		/// <summary>
		/// Searches linearly by qualified name. On a miss it creates the entry, runs QueryObjectId
		/// and then LoadVersions (which needs the ObjectId), and caches the result. Never returns
		/// null.
		/// </summary>
		private ChangeTrackingBase.TableVersionInfo GetVersionInfo(string catalog, string schema, string table)
		{
			string key = this.BuildQualifiedName(catalog, schema, table);
			ChangeTrackingBase.TableVersionInfo info;
			if (this.versionInfos != null && this.versionInfos.CM() > 0)
			{
				int i;
				for (i = 0; i < this.versionInfos.CM(); i++)
				{
					if (StringUtil2.ch(this.versionInfos.hx(i).TableName, key))
					{
						return this.versionInfos.hx(i);
					}
				}
			}
			info = new ChangeTrackingBase.TableVersionInfo();
			info.TableName = key;
			info.ObjectId = this.QueryObjectId(new SqlTable(catalog, schema, table));
			this.LoadVersions(info);
			this.versionInfos.Add(info);
			return info;
		}

		/// <summary>
		/// Returns the table's object_id only when it appears in sys.change_tracking_tables, and -1
		/// otherwise. Any exception is logged and also yields -1.
		/// </summary>
		private int QueryObjectId(SqlTable table)
		{
			IResultSet resultSet = null;
			IDataStatement statement = null;
			int objectId = -1;
			try
			{
				TextBuilder sql = new TextBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
				string fullName = table.GetFullName();
				// Single quotes are doubled so that the name stays inside the OBJECT_ID string
				// literal.
				sql.oS(fullName == null ? null : fullName.Replace("'", "''")).oS("')");
				SqlPassThroughStatement passThrough = new SqlPassThroughStatement(null);
				passThrough.SetSqlText(sql.ToString());
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(passThrough);
				statement = this.dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
				resultSet = this.dataAccess.ExecuteQuery(statement, new QueryParameterCollection(), 0);
				if (resultSet.Next())
				{
					objectId = (int)resultSet.GetValue(0, 11);
				}
			}
			catch (Exception ex)
			{
				this.dataAccess.LogQuery(StringUtil2.QA(ex), 2);
			}
			finally
			{
				// Close failures are swallowed so that they cannot replace the result or the
				// logged error.
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return objectId;
		}

		private void LoadVersions(ChangeTrackingBase.TableVersionInfo info)
		{
			IResultSet resultSet = null;
			IDataStatement statement = null;
			try
			{
				QueryParameterCollection parameters = new QueryParameterCollection();
				parameters.Add(new QueryParameter("@p1", 11, info.ObjectId));
				SqlCriteria criteria = new SqlCriteria(new SqlGeneralColumn("object_id"), ComparisonType.EQUAL, new SqlValueExpression("@p1"));
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				columns.Add(new SqlGeneralColumn("min_valid_version", "MINIMUM_VERSION", null));
				columns.Add(new SqlFormulaColumn("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new SqlCollection<SqlExpression>()));
				SqlSelectStatement select = new SqlSelectStatement(null);
				select.SetTable(new SqlTable("", "sys", "change_tracking_tables"));
				select.SetColumns(columns);
				select.SetCriteria(criteria);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(select);
				statement = this.dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
				resultSet = this.dataAccess.ExecuteQuery(statement, parameters, 0);
				ColumnInfoCollection metadata = new ColumnInfoCollection(resultSet.GetMetadata());
				// Columns are looked up by alias, and -1 means the result lacks that column.
				int minIndex = metadata.IndexOfColumn("MINIMUM_VERSION", null);
				int currentIndex = metadata.IndexOfColumn("CURRENT_VERSION", null);
				if (resultSet.Next())
				{
					if (minIndex > -1)
					{
						object minValue = resultSet.GetValue(minIndex, 12);
						if (minValue != null)
						{
							info.MinValidVersion = (long)minValue;
						}
					}
					if (currentIndex > -1)
					{
						object currentValue = resultSet.GetValue(currentIndex, 12);
						if (currentValue != null)
						{
							info.CurrentVersion = (long)currentValue;
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.dataAccess.LogQuery(StringUtil2.QA(ex), 2);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Catalog and schema are included only when StringUtil2.ge is false for them, so db, dbo
		/// and Orders give [db].[dbo].[Orders]. The result serves both as the cache key and as the
		/// table name spliced into the change query.
		/// </summary>
		private string BuildQualifiedName(string catalog, string schema, string table)
		{
			TextBuilder name = new TextBuilder();
			if (!StringUtil2.ge(catalog))
			{
				name.oS("[").oS(catalog).oS("].");
			}
			if (!StringUtil2.ge(schema))
			{
				name.oS("[").oS(schema).oS("].");
			}
			name.oS("[").oS(table).oS("]");
			return name.ToString();
		}

		/// <summary>
		/// Removes entries whose TableName matches the key, which is built the same way as in
		/// GetVersionInfo.
		/// </summary>
		private void RemoveVersionInfo(string catalog, string schema, string table)
		{
			string key = this.BuildQualifiedName(catalog, schema, table);
			if (this.versionInfos != null && this.versionInfos.CM() > 0)
			{
				int i;
				for (i = 0; i < this.versionInfos.CM(); i++)
				{
					if (StringUtil2.ch(this.versionInfos.hx(i).TableName, key))
					{
						this.versionInfos.IH(i);
					}
				}
			}
		}

		/// <summary>
		/// Holds the cached per-table state. ObjectId is -1 for an untracked table. The version
		/// fields hold what LoadVersions read, unless ExecuteChangeQuery has overwritten
		/// MinValidVersion.
		/// </summary>
		public sealed class TableVersionInfo
		{

			public string TableName;

			public int ObjectId;

			public long MinValidVersion;

			public long CurrentVersion;

			public TableVersionInfo()
			{
			}
		}
	}
}
