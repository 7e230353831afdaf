/*
 * A SqlModifier that rewrites table references in the TABLE clause. Bit flags decide whether the
 * catalog and schema are dropped or filled in, the table name can be shortened to maxNameLength,
 * and subqueries used as columns are walked so they get the same treatment. The setters must be
 * called before Modify runs, because Visit reads the fields as they stand.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// クエリの変更を行うModifier
    /// </summary>
    internal sealed class IdentifierTruncator : EvdeFen.Sql.SqlModifier
    {

        /// <summary>
        /// Truncation happens only when this value is positive, and the constructor leaves it at
        /// -1.
        /// </summary>
        private int maxNameLength;

        /// <summary>
        /// Bit 4 keeps the catalog and bit 2 keeps the schema; a clear bit removes that part from
        /// the rewritten table. The default 7 keeps both.
        /// </summary>
        private int nameFlags;

        /// <summary>
        /// Used only when bit 4 is set and the table has no catalog of its own; defaultSchema works
        /// the same way under bit 2.
        /// </summary>
        private string defaultCatalog;

        private string defaultSchema;

        public IdentifierTruncator()
        {
            maxNameLength = -1;
            nameFlags = 7;
            defaultCatalog = null;
            defaultSchema = null;
        }

        public void SetNameFlags(int c)
        {
            nameFlags = c;
        }

        public void SetDefaultCatalog(string c)
        {
            defaultCatalog = c;
        }

        public void SetDefaultSchema(string c)
        {
            defaultSchema = c;
        }

        protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable node)
        {
            if (_clause == EvdeFen.Sql.CLAUSE_TYPE.TABLE)
            {
                string catalog = null;
                string sourceCatalog = node.GetCatalog();
                if ((nameFlags & 4) > 0)
                {
                    catalog = sourceCatalog;
                    if (catalog == null)
                    {
                        catalog = defaultCatalog;
                    }
                }
                string schema = null;
                string sourceSchema = node.GetSchema();
                if ((nameFlags & 2) > 0)
                {
                    schema = sourceSchema;
                    if (schema == null)
                    {
                        schema = defaultSchema;
                    }
                }
                string name = node.GetName();
                string replaceName = name;
                if (maxNameLength > 0 && replaceName != null && replaceName.Length > maxNameLength)
                {
                    replaceName = StringSlicer.T(replaceName, 0, maxNameLength);
                }

                bool isChanged = false;
                // A new SqlTable is built only when something differs. For example, nameFlags 2
                // with defaultSchema "s1" turns a table with catalog "c" and no schema into one
                // with catalog null and schema "s1".
                if (!StringUtil.Iq(sourceCatalog, catalog) || !StringUtil.Iq(sourceSchema, schema) || !StringUtil.Iq(name, replaceName))
                {
                    isChanged = true;
                }
                if (isChanged)
                {
                    // A table with no alias of its own takes the original, untruncated name as its
                    // alias. Join, nested join, query, table-valued function, cross apply and
                    // pivot are passed on from the old node.
                    node = new EvdeFen.Sql.SqlTable(catalog, schema, replaceName, node.HasAlias() ? node.GetAlias() : name, node.GetJoin(), node.GetNestedJoin(), node.GetQuery(), node.GetTableValueFunction(), node.GetCrossApply(), node.GetPivot());
                }
            }
            return base.Visit(node);
        }

        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn node)
        {
            if (node is EvdeFen.Sql.SqlSubQueryColumn)
            {
                EvdeFen.Sql.SqlQueryStatement stmt
                    = (EvdeFen.Sql.SqlQueryStatement)
                        (
                            (EvdeFen.Sql.SqlSubQueryExpression)node.GetExpr()
                                                            ).GetQuery().Clone();

                // The subquery is cloned and run through Modify with this instance's settings. The
                // column is replaced, with its alias kept, only when Modify returns true.
                if (Modify(new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)stmt)))
                {
                    node = new EvdeFen.Sql.SqlSubQueryColumn(node.GetAlias(), new EvdeFen.Sql.SqlSubQueryExpression(stmt));
                }
            }
            return base.Visit(node);
        }
    }
}
