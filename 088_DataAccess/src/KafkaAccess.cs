/*
 * Adapts the shared driver-based data access to Apache Kafka. On every open it adjusts
 * capabilities, including adding ALTER to the DDL list. BuildSqlText turns an ALTER TABLE ADD
 * COLUMN into a CREATE TABLE that holds the current columns plus the new ones, and MapRow narrows
 * the read-only column flags on a copy of the settings.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
	class KafkaAccess : DriverDataAccess
	{
		public KafkaAccess(IDataConnection connection) : base(connection) { }

		public override string ProviderName()
		{
			return "ApacheKafka";
		}

		protected internal override void OpenConnection(bool isUpdateUpper)
		{
			base.OpenConnection(isUpdateUpper);
			InstanceInitArg();
		}

		public static bool MatchesProviderName(string connectionString)
		{
			// This is a case-insensitive substring test. Null or empty gives false, and any string
			// containing kafka matches.
			return !StringUtil.IsNullOrEmpty(connectionString) && (StringUtil.ContainsIgnoreCase(connectionString, "kafka") || StringUtil.ContainsIgnoreCase(connectionString, "System.Data.CData.ApacheKafka"));
		}

		private void InstanceInitArg()
		{
			capabilities = GetCache();
			capabilities.excludeAtPrefix = true;

			// Copies the DDL list into an array one element longer and puts ALTER last, so a list
			// with two entries becomes three.
			string[] drivingDDLs = capabilities.ddlDrivings;
			string[] newDDLs = new string[drivingDDLs.Length + 1];
			System.Array.Copy(drivingDDLs, 0, newDDLs, 0, drivingDDLs.Length);
			newDDLs[newDDLs.Length - 1] = "ALTER";
			capabilities.ddlDrivings = newDDLs;

			capabilities.isUseLowerParamName = false;

			capabilities.isColumnDataTypeFlexilability = true;
		}

		public override string BuildSqlText(EvdeFen.Sql.SqlStatement stmt)
		{
			// Only ADD COLUMN is rewritten, and every other statement, including other ALTER
			// actions, goes to the base unchanged.
			if (stmt is SqlAlterTableStatement && ((SqlAlterTableStatement)stmt).GetAlterTableAction() is AddColumnAction)
			{
				// Unable add column using Alter Table
				// Recreate table with columns
				AddColumnAction addAction = (AddColumnAction)((SqlAlterTableStatement)stmt).GetAlterTableAction();
				SqlTable tableName = stmt.GetTable();
				ColumnInfo[] columnInfos = GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName(), null);

				SqlCreateTableStatement createTableStmt = new SqlCreateTableStatement(null);
				createTableStmt.SetTable(tableName);

				SqlCollection<SqlColumnDefinition> newColumnDefinitionArrayList = new SqlCollection<SqlColumnDefinition>();
				foreach (ColumnInfo column in columnInfos)
				{
					// Columns named Offset, Timestamp or Partition are left out
					// of the rebuilt definition. The check is an exact name match, so a user column
					// such as "OffsetX" is kept.
					if (!string.Equals(column.GetColumnName(), "Offset", StringComparison.OrdinalIgnoreCase) &&
						!string.Equals(column.GetColumnName(), "Timestamp", StringComparison.OrdinalIgnoreCase) &&
						!string.Equals(column.GetColumnName(), "Partition", StringComparison.OrdinalIgnoreCase))
					{
						SqlColumnDefinition definition = ColumnDefinitionFactory.ToColumnDefinition(column);
						newColumnDefinitionArrayList.Add(definition);
					}
				}
				// New columns are appended after the kept existing ones, so they come last in the
				// created table.
				foreach (SqlColumnDefinition definition in addAction.GetColumnDefinitions())
				{
					newColumnDefinitionArrayList.Add(definition);
				}
				createTableStmt.SetColumnDefinition(newColumnDefinitionArrayList);
				// The rebuilt statement reuses the original table reference, so the text is a
				// CREATE TABLE for the same name.
				return base.BuildSqlText(createTableStmt);
			}
			return base.BuildSqlText(stmt);
		}

		public override string GetServerName()
		{
			return "CDATAKafkaDataAccess";
		}

		public override ColumnDataResult MapRow(IResultSet executeResult, SqlTable table, ConnectionSettings option)
		{
			ConnectionSettings newOpt = option.Clone();
			// Only when ReadOnlyColumnFlags(1) is true are bits 4, 8, 16 and 32 cleared, and only
			// on the copy, so the caller's settings are left untouched.
			if (newOpt.ReadOnlyColumnFlags(1))
			{
				newOpt.readonlyColumnFlags &= ~8;
				newOpt.readonlyColumnFlags &= ~32;
				newOpt.readonlyColumnFlags &= ~4;
				newOpt.readonlyColumnFlags &= ~16;
				Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type/size/drop/name alteration are disabled.", Array.Empty<object>());
			}

			return base.MapRow(executeResult, table, newOpt);
		}
	}
}
