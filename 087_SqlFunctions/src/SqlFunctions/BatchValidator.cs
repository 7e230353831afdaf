/*
 * Enforces the rules for statements run as batches, and maps null and empty value modes onto row
 * values. EnsureKeyedFilter checks that an UPDATE or DELETE filter is a chain of AND-joined
 * equality comparisons between a key column and a value. It walks the condition tree through
 * ValidateCriteria and throws on the first node that breaks the rule. GetBatchFlags turns the
 * connection's null and empty modes into a bit set, and ApplyNullPolicy uses those bits to rewrite
 * one value before it is stored.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class BatchValidator
    {
        public static void EnsureKeyedFilter(SqlParser parser, ProviderConnection2 globals)
        {
            // The check is skipped when passthrough is on, when AllowNonKeyColumnInWhereClause is
            // set (its default comes from DbOptions.AllowUpdatesWithoutKey, read with a default of
            // false), when there is no parsed statement, or for any statement other than UPDATE
            // and DELETE.
            bool flag1 = globals.IsPassthroughEnabled();
            bool flag2 = globals.GetBoolOption("AllowNonKeyColumnInWhereClause", globals.GetBoolOptionFor(DbOptions.AllowUpdatesWithoutKey, false));
            if (flag1 || flag2 || (parser == null || parser.GetStatement() == null) || ((StatementType.UPDATE != parser.GetStatementType() && StatementType.DELETE != parser.GetStatementType())))
                return;
            SqlStatement statement = parser.GetStatement();
            SqlTable table = statement.GetTable();
            ColumnInfoCollection columns = globals.GetColumnListFiltered(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
            BatchValidator.ValidateCriteria(statement.GetCriteria(), columns);
        }

        /// <summary>
        /// Bits: 1 turns a null into an empty string, 4 drops a null, 2 turns an empty string into
        /// null, and 8 drops an empty string. Statement type 1 reads the r() mode strings and type
        /// 2 the s() strings; any other type leaves both null and yields 0.
        /// </summary>
        public static int GetBatchFlags(ProviderConnection2 _info, int statementType)
        {
            int num = 0;
            string str1 = (string)null;
            string str2 = (string)null;
            if (1 == statementType)
            {
                str1 = _info.nullValueMode.r();
                str2 = _info.emptyValueMode.r();
            }
            else if (2 == statementType)
            {
                str1 = _info.nullValueMode.s();
                str2 = _info.emptyValueMode.s();
            }
            if (!StringUtil2.ge(str1))
            {
                switch (str1)
                {
                    case "IGNOREININSERT":
                        num |= 4;
                        break;
                    case "INSERTASEMPTY":
                        num |= 1;
                        break;
                }
            }
            if (!StringUtil2.ge(str2))
            {
                switch (str2)
                {
                    case "IGNOREININSERT":
                        num |= 8;
                        break;
                    case "INSERTASNULL":
                        num |= 2;
                        break;
                }
            }
            // Both mode strings are matched against the update keywords as well as the insert
            // keywords, whichever statement type chose them; for example, "UPDATETOEMPTY" read for
            // type 1 still sets bit 1.
            if (!StringUtil2.ge(str1))
            {
                switch (str1)
                {
                    case "IGNOREINUPDATE":
                        num |= 4;
                        break;
                    case "UPDATETOEMPTY":
                        num |= 1;
                        break;
                }
            }
            if (!StringUtil2.ge(str2))
            {
                switch (str2)
                {
                    case "IGNOREINUPDATE":
                        num |= 8;
                        break;
                    case "UPDATETONULL":
                        num |= 2;
                        break;
                }
            }
            return num;
        }

        /// <summary>
        /// Bit 4 is tested before bit 1, so flags 5 return null for a null input. With flags 0, a
        /// null becomes NullMarker.j, which MemoryBatchManager logs as EXPLICIT_NULL; a dropped
        /// value is logged as [null] instead. Empty strings become null under bit 8 or bit 2, and
        /// other values pass unchanged.
        /// </summary>
        public static object ApplyNullPolicy(object object_info, int handleEmptyNull)
        {
            if (object_info == null)
            {
                if ((handleEmptyNull & 4) > 0)
                    return (object)null;
                object_info = (object)NullMarker.j;
                if ((handleEmptyNull & 1) > 0)
                    object_info = (object)"";
            }
            else if ("".Equals(object_info))
            {
                if ((handleEmptyNull & 8) > 0)
                    return (object)null;
                if ((handleEmptyNull & 2) > 0)
                    object_info = (object)null;
            }
            return object_info;
        }

        /// <summary>
        /// A leaf passes only when it uses EQUAL, has a plain column on one side and a value
        /// expression on the other, and the column is in the list and is either a key or carries a
        /// ValidInWhereKey extra info that StringUtil2.cS reads as true. Example: "ID = ?" passes
        /// when ID is a key; "NAME = ?" throws, naming NAME, when NAME is not a key.
        /// </summary>
        private static void ValidateCriteria(SqlConditionNode node, ColumnInfoCollection _table)
        {
            if (node is SqlCriteria)
            {
                bool flag1 = false;
                bool flag2 = false;
                bool flag3 = false;
                string str = "";
                SqlCriteria sqlCriteria = (SqlCriteria)node;
                if (sqlCriteria.GetOperator() == ComparisonType.EQUAL)
                    flag2 = true;
                if (sqlCriteria.GetLeft() is SqlGeneralColumn)
                {
                    str = ((SqlGeneralColumn)sqlCriteria.GetLeft()).GetColumnName();
                    if (sqlCriteria.GetRight() is SqlValueExpression)
                        flag3 = true;
                }
                else if (sqlCriteria.GetRight() is SqlGeneralColumn)
                {
                    str = ((SqlGeneralColumn)sqlCriteria.GetRight()).GetColumnName();
                    if (sqlCriteria.GetLeft() is SqlValueExpression)
                        flag3 = true;
                }
                if (_table != null && _table.m(str))
                {
                    if (_table.IsKeyByName(str))
                    {
                        flag1 = true;
                    }
                    else
                    {
                        if (StringUtil2.cS(_table.ExtraInfoByName(str, KeyedUpdateCommand.ValidInWhereKey), false))
                            flag1 = true;
                    }
                }
                // All three conditions must hold; a comparison with no plain column on either side
                // never sets the value flag, so it always fails here.
                if (!(flag1 & flag2 & flag3))
                    throw ErrorFactory2.d("", ErrorFactory2.b("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { str }), Array.Empty<object>());
            }
            else if (node is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)node;
                // Any logical operator other than AND is rejected outright, with an empty column
                // name in the message; AND branches are checked left, then right.
                if (sqlCondition.GetLogicOp() != SqlLogicalOperator.And)
                    throw ErrorFactory2.d("", ErrorFactory2.b("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { "" }), Array.Empty<object>());
                if (sqlCondition.GetLeft() is SqlConditionNode)
                    BatchValidator.ValidateCriteria((SqlConditionNode)sqlCondition.GetLeft(), _table);
                if (!(sqlCondition.GetRight() is SqlConditionNode))
                    return;
                BatchValidator.ValidateCriteria((SqlConditionNode)sqlCondition.GetRight(), _table);
            }
            else
                throw ErrorFactory2.d("", ErrorFactory2.b("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { "" }), Array.Empty<object>());
        }
    }
}
