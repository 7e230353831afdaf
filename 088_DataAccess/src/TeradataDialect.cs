using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// TeradataDataAccess's dialect, following 087's CustomSqlDialect (TeradataProvider builds its statements with it at
    /// the same place): double-quoted identifiers, its own RENAME TABLE, RENAME column, column definition and PRIMARY KEY text.
    /// </summary>
    internal class TeradataDialect : EvdeFen.Sql.Dialect
    {
        
        /// <summary>
        /// Only an ALTER TABLE that renames a table is handled here; every other statement returns
        /// null.
        /// </summary>
        public virtual string Build(EvdeFen.Sql.SqlStatement statement)
        {
            if (statement is EvdeFen.Sql.SqlAlterTableStatement)
            {
				EvdeFen.Sql.AlterTableAction action = (EvdeFen.Sql.AlterTableAction)((EvdeFen.Sql.SqlAlterTableStatement)statement).GetAlterTableAction();
                if (action is EvdeFen.Sql.ReNameTableAction)
                {
					EvdeFen.Sql.ReNameTableAction renameAction = (EvdeFen.Sql.ReNameTableAction) action;
					TextBuffer sql = new TextBuffer();
					sql.Append("RENAME TABLE ");
					// With no source table the output starts "RENAME TABLE  TO ...", so the caller
					// must supply one.
					if (statement.GetTable() != null)
					{
						sql.Append(FormatTableName(statement.GetTable()));
					}
					sql.Append(" TO ").Append(FormatTableName(renameAction.GetNameToTable()));
					return sql.ToString();
                }
            }
            return null;
        }
		
		public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column)
		{
			TextBuffer sql = new TextBuffer();
			sql.Append(QuoteIdentifier(column.ColumnName));
			sql.Append(" ").Append(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
			// A key column is always written NOT NULL, even if it is marked nullable.
			if (!column.IsNullable || column.IsKey)
            {
				sql.Append(" NOT NULL");
            }
            if (column.IsUnique)
            {
				sql.Append(" UNIQUE");
            }
            // Any non-empty AutoIncrement value adds IDENTITY; the value itself is never written.
            if (!StringUtil.IsNullOrEmpty(column.AutoIncrement))
            {
				sql.Append(" IDENTITY");
            }
            if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
            {
				// The default value is appended as raw SQL, so a string literal must arrive
				// already quoted.
				sql.Append(" DEFAULT ").Append(column.DefaultValue);
            }
			return sql.ToString();
		}
		
		/// <summary>
		/// Builds "PRIMARY KEY(a, b)" from the key columns in collection order, e.g. keys id and
		/// code give PRIMARY KEY("id", "code").
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			TextBuffer sql = new TextBuffer();
			foreach(EvdeFen.Sql.SqlColumnDefinition column in columns)
			{
				if (column.IsKey)
                {
					// The builder length is zero only before the first key column, so no comma
					// comes before it.
					if (sql.GetLength() > 0)
                    {
						sql.Append(", ");
                    }
					sql.Append(QuoteIdentifier(column.ColumnName));
                }
			}
			if (sql.GetLength() > 0)
            {
				// The prefix is inserted at position 0 after the list is built, so the length test
				// above counts only column text.
				sql.Insert(0, "PRIMARY KEY(");
				sql.Append(")");
                return sql.ToString();
            }
            // With no key columns the base dialect decides the constraint text.
            return base.BuildTableConstraint(columns);
		}
		
		public override string BuildAlterAction(EvdeFen.Sql.AlterAction alterAction)
		{
			if (alterAction is EvdeFen.Sql.AlterTableAction)
			{
				EvdeFen.Sql.AlterTableAction tableAction = (EvdeFen.Sql.AlterTableAction) alterAction;
                // The cast below assumes every action with the RENAME_COLUMN option is a
                // ReNameColumnAction; any other type throws InvalidCastException.
                if (EvdeFen.Sql.SqlAlterOptions.RENAME_COLUMN == tableAction.GetAlterOption())
				{
					TextBuffer sql = new TextBuffer();
					// The leading space lets the text be appended right after the ALTER TABLE
					// table name.
					sql.Append(" RENAME ");
					EvdeFen.Sql.ReNameColumnAction renameAction = (EvdeFen.Sql.ReNameColumnAction)alterAction;
					sql.Append(QuoteIdentifier(renameAction.GetSrcColumn().GetColumnName()));
					sql.Append(" TO ");
					sql.Append(QuoteIdentifier(renameAction.GetNameToColumn().GetColumnName()));
					return sql.ToString();
				}
			}
            return null;
		}
		
		/// <summary>
		/// Doubles each occurrence of the first close-quote character, e.g. a"b becomes a""b. The
		/// quotes themselves are not added here.
		/// </summary>
		public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
		{
			// A null or empty identifier is returned as it is.
			if (StringUtil.IsNullOrEmpty(identifier))
			{
				return identifier;
			}
			// An empty quote string turns escaping off.
			if (openQuote != null && openQuote.Length == 0 || closeQuote != null && closeQuote.Length == 0)
			{
				return identifier;
			}
			// A null quote falls back to double quotes for both sides.
			if (openQuote == null || closeQuote == null)
			{
				openQuote = "\"";
				closeQuote = "\"";
			}
			// Only the first character of closeQuote is escaped, so multi-character quotes are
			// only partly handled.
			char closeChar = closeQuote[0];
			TextBuffer encoded = new TextBuffer();
			for (int i = 0; i < identifier.Length; i++)
			{
				char current = identifier[i];
				if (current == closeChar)
				{
					encoded.Append(current);
				}
				encoded.Append(current);
			}
			return encoded.ToString();
		}
		
		public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
		{
			return DefaultRebuildOptions;
		}
		
		private string FormatTableName(EvdeFen.Sql.SqlTable table)
		{
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			string[] parts = table.GetParts();
			for (int index = 0; index < parts.Length; index++)
			{
				if (parts[index] != null)
				{
					string quoted = QuoteIdentifier(parts[index]);
					// The first three non-null parts are appended in order. Any later part goes
					// through names.Insert at index - 3, so a fourth part works on the first slot.
					if (index < 3)
					{
						names.Add(quoted);
					}
					else
					{
						names.Insert(index - 3, quoted);
					}
				}
			}
			// Parts are joined with the dot token, e.g. "db"."dbo"."t".
			return string.Join(SqlToken.Dot.Value, names);
		}
		
		private string QuoteIdentifier(string name)
		{
			// Escaping runs first and the options' "\"{0}\"" pattern then wraps the name.
			return DefaultRebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(name, "\"", "\""));
		}
		
		/// <summary>
		/// Quoting pattern "\"{0}\"", parameter pattern "@{0}".
		/// </summary>
		private static readonly EvdeFen.Sql.RebuildOptions DefaultRebuildOptions = new EvdeFen.Sql.RebuildOptions("\"{0}\"", "@{0}", false, true, false, false, false);
    }
}
