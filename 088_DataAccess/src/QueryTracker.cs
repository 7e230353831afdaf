namespace DataAccess
{
	/// <summary>
	/// The null and empty value handling of batched INSERT and UPDATE values, held by no part of 088: following its
	/// readable twin 087's BatchValidator, whose GetBatchFlags and ApplyNullPolicy the callers use here in the same places
	/// (087's ProviderConnection2 sets the bulk manager's page sizes 1 and 2 from GetBatchFlags as 088's ProviderConnection does
	/// from Y; InsertCommand and KeyedUpdateCommand pass each value through ApplyNullPolicy as InsertCommand2 and UpdateCommand2
	/// through S). The modes are those of the NullValueMode and EmptyValueMode properties, one byte each in ColumnOptions.Value:
	/// insert in bits 0-7 (INSERTASNULL 1, INSERTASEMPTY 2, IGNOREININSERT 4), update in bits 8-15 (UPDATETONULL, UPDATETOEMPTY,
	/// IGNOREINUPDATE the same, shifted).
	/// </summary>
	internal static class QueryTracker
	{
		/// <summary>The flags of statement type 1 (INSERT) or 2 (UPDATE): 4 skip nulls, 1 nulls become empty, 8 skip empty
		/// strings, 2 empty strings become null.</summary>
		public static int Y(ProviderConnection connection, int statementType)
		{
			int shift = statementType == 1 ? 0 : statementType == 2 ? 8 : -1;
			if (shift < 0)
			{
				return 0;
			}
			int nullMode = (connection.nullValueMode.Value >> shift) & 0xFF;
			int emptyMode = (connection.emptyValueMode.Value >> shift) & 0xFF;
			int flags = 0;
			if (nullMode == 4)
			{
				flags |= 4;
			}
			else if (nullMode == 2)
			{
				flags |= 1;
			}
			if (emptyMode == 4)
			{
				flags |= 8;
			}
			else if (emptyMode == 1)
			{
				flags |= 2;
			}
			return flags;
		}

		/// <summary>A value under those flags: null means "omit the value"; a null kept is the explicit-null marker, or "" under
		/// flag 1; an empty string is omitted (8), made null (2) or kept.</summary>
		public static object S(object value, int flags)
		{
			if (value == null)
			{
				if ((flags & 4) > 0)
				{
					return null;
				}
				return (flags & 1) > 0 ? "" : ExplicitNullMarker.O;
			}
			if ("".Equals(value))
			{
				if ((flags & 8) > 0)
				{
					return null;
				}
				if ((flags & 2) > 0)
				{
					return null;
				}
			}
			return value;
		}

		/// <summary>BatchValidator.EnsureKeyedFilter, which 087's batch manager calls once per query as LoggedBatchManager calls a:
		/// unless the query passes through or non-key columns are allowed in WHERE, the WHERE of a batched UPDATE or DELETE may
		/// only compare key columns (or columns whose IsValidInWhere extra is true) with values by "=", joined by AND.</summary>
		public static void a(EvdeFen.Sql.SqlParser parser, ProviderConnection connection)
		{
			bool passthrough = connection.IsQueryPassthrough();
			bool nonKeyAllowed = connection.GetBoolSetting("AllowNonKeyColumnInWhereClause", connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdatesWithoutKey, false));
			if (passthrough || nonKeyAllowed || parser == null || parser.GetStatement() == null || (EvdeFen.Sql.StatementType.UPDATE != parser.GetStatementType() && EvdeFen.Sql.StatementType.DELETE != parser.GetStatementType()))
			{
				return;
			}
			EvdeFen.Sql.SqlStatement statement = parser.GetStatement();
			EvdeFen.Sql.SqlTable table = statement.GetTable();
			ValidateCriteria(statement.GetCriteria(), connection.ListColumns(table.GetCatalog(), table.GetSchema(), table.GetName()));
		}

		private static void ValidateCriteria(EvdeFen.Sql.SqlConditionNode node, ColumnInfoCollection columns)
		{
			const string message = "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
			if (node is EvdeFen.Sql.SqlCriteria criteria)
			{
				string name = "";
				bool valueCompared = false;
				if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn left)
				{
					name = left.GetColumnName();
					valueCompared = criteria.GetRight() is EvdeFen.Sql.SqlValueExpression;
				}
				else if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn right)
				{
					name = right.GetColumnName();
					valueCompared = criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression;
				}
				EvdeFen.Sql.ColumnInfo info = columns == null ? null : columns.GetColumnByName(name);
				bool keyed = info != null && (info.GetIsKey() || StringUtil.Id(info.GetExtraInfo(UpdateCommand2.IsValidInWhereKey), false));
				if (!(keyed && criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && valueCompared))
				{
					throw ErrorFactory.Y("", message, name);
				}
			}
			else if (node is EvdeFen.Sql.SqlCondition condition)
			{
				if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And)
				{
					throw ErrorFactory.Y("", message, "");
				}
				if (condition.GetLeft() is EvdeFen.Sql.SqlConditionNode leftNode)
				{
					ValidateCriteria(leftNode, columns);
				}
				if (condition.GetRight() is EvdeFen.Sql.SqlConditionNode rightNode)
				{
					ValidateCriteria(rightNode, columns);
				}
			}
			else
			{
				throw ErrorFactory.Y("", message, "");
			}
		}
	}
}
