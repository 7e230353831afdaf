/*
 * Guards batch UPDATE and DELETE statements, and turns the connection's null and empty-value modes
 * into bit flags used when values are written. ValidateBatchCommand decides whether a key check is
 * needed. When it is, it hands the statement's WHERE tree to ValidateKeyCriteria, which walks the
 * tree recursively and throws at the first branch that is not a key compared by '=' with a value.
 * ResolveNullFlags builds a flag mask from the connection, and ApplyNullRule applies such a mask
 * to one value; the two share only the meanings of bits 1, 2, 4 and 8.
 */
using System;
using EvdeFen.Sql;
namespace ODataProvider
{
    internal sealed class BatchWriteValidator
	{
        public static void ValidateBatchCommand(EvdeFen.Sql.SqlParser parser, ODataConnection2 connection)
		{
            // Query passthrough, or permission to use non-key columns, skips every check below.
            // The AllowUpdatesWithoutKey option value is the second argument passed to
            // GetBoolProperty.
            bool passthrough = connection.IsQueryPassthroughEnabled();
            bool allowNonKeyColumns = connection.GetBoolProperty("AllowNonKeyColumnInWhereClause", connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdatesWithoutKey, false));
            if (!passthrough && !allowNonKeyColumns)
			{
				bool advancedBatch = connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowAdvancedBatch, false);
				if (advancedBatch)
				{
					// With advanced batching on, the query evaluator is asked first. A result info
					// of 0 accepts the statement without the key check. Any other result, or a
					// null evaluation, falls through to the key check.
					EvdeFen.Sql.IQueryEvaluationResult evaluation = connection.GetQueryEvaluation().CanExecuteCUD(new EvdeFen.Sql.SQLQuery(parser, 1));
					if (evaluation != null)
					{
                            if ((int)evaluation.GetResultInfo() == 0)
						{
							return;
						}
					}
				}

                // Only UPDATE and DELETE are checked; other statement types pass. If GetCriteria
                // returns null, ValidateKeyCriteria throws, because null matches neither node type
                // it accepts.
                if (parser != null && parser.GetStatement() != null)
                {
			        if (EvdeFen.Sql.StatementType.UPDATE == parser.GetStatementType() || EvdeFen.Sql.StatementType.DELETE == parser.GetStatementType())
			        {
			            EvdeFen.Sql.SqlStatement statement = parser.GetStatement();
			            EvdeFen.Sql.SqlTable table = statement.GetTable();
                        ColumnSet columns = connection.GetColumnSetFiltered(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
                        BatchWriteValidator.ValidateKeyCriteria(statement.GetCriteria(), columns);
			        }
                }
			}
        }
        /// <summary>
        /// Builds a mask with bit 4 or 1 from the null mode and bit 8 or 2 from the empty mode.
        /// Operations 1 and 2 read the modes through different accessors; any other operation
        /// leaves both modes null and yields 0. Each mode string is tested against both its insert
        /// and its update spellings. One string can match only one spelling, so at most one of bits
        /// 1 and 4 and one of bits 2 and 8 is set. Example: null mode UPDATETOEMPTY and empty mode
        /// IGNOREININSERT give 1 | 8 = 9.
        /// </summary>
        public static int ResolveNullFlags(ODataConnection2 connection, int operation)
		{
			int flags = 0;
			string nullMode = null;
			string emptyMode = null;
            if (1 == operation)
            {
                nullMode = connection.nullValueMode.E();
                emptyMode = connection.emptyValueMode.E();
            }
            else if (2 == operation)
            {
                nullMode = connection.nullValueMode.v();
                emptyMode = connection.emptyValueMode.v();
            }
            if (!StringUtil.Nm(nullMode))
			{
				if (nullMode.Equals("IGNOREININSERT"))
				{
					flags |= 4;
				}
				else if (nullMode.Equals("INSERTASEMPTY"))
				{
					flags |= 1;
				}
			}
			if (!StringUtil.Nm(emptyMode))
			{
				if (emptyMode.Equals("IGNOREININSERT"))
				{
					flags |= 8;
				}
				else if (emptyMode.Equals("INSERTASNULL"))
				{
					flags |= 2;
				}
			}
			if (!StringUtil.Nm(nullMode))
			{
				if (nullMode.Equals("IGNOREINUPDATE"))
				{
					flags |= 4;
				}
				else if (nullMode.Equals("UPDATETOEMPTY"))
				{
					flags |= 1;
				}
			}
			if (!StringUtil.Nm(emptyMode))
			{
				if (emptyMode.Equals("IGNOREINUPDATE"))
				{
					flags |= 8;
				}
				else if (emptyMode.Equals("UPDATETONULL"))
				{
					flags |= 2;
				}
			}
			return flags;
		}
        /// <summary>
        /// Maps one value through a mask from ResolveNullFlags. A null stays null under bit 4;
        /// otherwise it becomes the ProviderBase2.SyncRoot placeholder, or "" under bit 1. Example
        /// with mask 9: null gives "", and "" gives null. Any other value is returned unchanged.
        /// </summary>
        public static object ApplyNullRule(object value, int flags)
		{
			if (value == null)
			{
				if ((flags & 4) > 0)
				{
					return null;
				}
				value = ProviderBase2.SyncRoot;
				if ((flags & 1) > 0)
				{
					value = "";
				}
			}
			else if ("".Equals(value))
			{
				// With bit 8 set, an empty string comes back as null. With bit 2 set, it becomes the null
				// placeholder.
				if ((flags & 8) > 0)
				{
					return null;
				}
				if ((flags & 2) > 0)
				{
					value = ProviderBase2.SyncRoot;
				}
			}
			return value;
		}
        /// <summary>
        /// Each leaf must compare a general column with a value expression using '=', with the
        /// column on either side. The column must pass columns.y and then either columns.m or the
        /// Tx check of its ValidInWhereName entry. Inner nodes must be AND and are checked on both
        /// sides. Anything else throws the same error, including an OR, a null node or a null
        /// column set; only a failing leaf names its column.
        /// </summary>
        private static void ValidateKeyCriteria(EvdeFen.Sql.SqlConditionNode node, ColumnSet columns)
		{
            if (node is EvdeFen.Sql.SqlCriteria)
			{
				bool isKey = false;
				bool isEqual = false;
				bool isValue = false;
				string columnName = "";
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
				if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL)
				{
					isEqual = true;
				}
                if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
				{
					columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
                    if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression)
					{
						isValue = true;
					}
				}
                else if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn)
				{
					columnName = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
                    if (criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression)
					{
						isValue = true;
					}
				}
				if (columns != null && columns.y(columnName))
				{
					if (columns.m(columnName))
					{
						isKey = true;
					}
					else if (StringUtil.Tx(columns.IM(columnName, UpdateCommand.ValidInWhereName), false))
					{
						isKey = true;
					}
				}
				// The non-short-circuit & evaluates all three flags. For example, 'Id > 5' on a
				// key column fails only isEqual and still throws.
				if (!(isKey & isEqual & isValue))
				{
					throw ErrorFactory.N("", ErrorFactory.m("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[]
					{
						columnName
					}), new object[0]);
				}
			}
            else if (node is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
				if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And)
				{
					throw ErrorFactory.N("", ErrorFactory.m("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[]
					{
						""
					}), new object[0]);
				}
				if (condition.GetLeft() is EvdeFen.Sql.SqlConditionNode)
				{
					BatchWriteValidator.ValidateKeyCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetLeft(), columns);
				}
				if (condition.GetRight() is EvdeFen.Sql.SqlConditionNode)
				{
					BatchWriteValidator.ValidateKeyCriteria((EvdeFen.Sql.SqlConditionNode)condition.GetRight(), columns);
				}
			}
			else
			{
				throw ErrorFactory.N("", ErrorFactory.m("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[]
				{
					""
				}), new object[0]);
			}
		}
	}
}
