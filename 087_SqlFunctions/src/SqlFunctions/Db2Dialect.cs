/*
 * Specialises Dialect for DB2 text. It turns ALTER TABLE actions, column definitions, primary-key
 * constraints, table aliases and NEGATE formula terms into SQL, and it parses ALTER actions and
 * column definitions out of a SqlTokenizer. The parse and build sides meet in SqlColumnDefinition:
 * the Parse methods fill its ColumnName, DataType, ColumnSize, Scale, IsKey and IsNullable, and
 * the Build methods read them. Identifiers are written through the shared static buildOptions,
 * mostly after QuoteHelper.j, and type names are matched against the static dataTypes list. Any
 * case the DB2 code does not handle falls through to the Dialect base methods.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class Db2Dialect : Dialect
	{
		/// <summary>
		/// Returns an empty string for a table without an alias. Otherwise the text starts with a
		/// space and then the alias, quoted by buildOptions.QuoteIdentifierWithDot.
		/// </summary>
		public override string BuildTableAlias(SqlTable tableDef)
		{
			
			TextBuilder text = new TextBuilder();
			if (tableDef.HasAlias()) {
				text.oS(" ");
				text.oS(buildOptions.QuoteIdentifierWithDot(tableDef.GetAlias()));
			}

			return text.ToString();
		}

		/// <summary>
		/// Quoted tokens keep their Value exactly as written. Only unquoted tokens go through
		/// StringUtil2.gs.
		/// </summary>
		public override string ParseIdentifierName(SqlToken token)
		{
			string result;
			if (token.WasQuoted)
			{
				result = token.Value;
			}
			else
			{
				result = StringUtil2.gs(token.Value);
			}
			return result;
		}

		/// <summary>
		/// Only AlterTableAction instances with one of four alter options are built here; any other
		/// action or option value goes to base.BuildAlterAction. For example, ALTER_COLUMN on PRICE
		/// with DataType DECIMAL, size 10 and scale 2 writes " ALTER ", then the quoted PRICE, then
		/// " SET DATA TYPE ", then whatever DialectUtilities.AppendDataType gives for those three
		/// values.
		/// </summary>
		public override string BuildAlterAction(AlterAction action)
		{
			if (action is AlterTableAction)
			{
				AlterTableAction alterTableAction = (AlterTableAction)action;
				SqlCollection<SqlColumnDefinition> columnDefinitions = alterTableAction.GetColumnDefinitions();
				SqlAlterOptions alterOption = alterTableAction.GetAlterOption();
				if (alterOption == SqlAlterOptions.ADD_COLUMN) {
					// ADD, ALTER and DROP each require exactly one column definition. Zero or
					// several raise ProviderException instead of building a statement.
					if (columnDefinitions.Size() != 1) {
						throw new ProviderException("DB2Dialect", "Add column action must have one column definition.");
					}
					TextBuilder addText = new TextBuilder();
					addText.oS(" ADD");
					// BuildColumnDefinition brings its own leading space, name, type, NOT NULL and
					// DEFAULT parts. So the ADD form carries the whole definition, while ALTER
					// carries only the type.
					addText.oS(BuildColumnDefinition(columnDefinitions.Get(0)));
					return addText.ToString();
				}
				else if (alterOption == SqlAlterOptions.ALTER_COLUMN)
				{
					if (columnDefinitions.Size() != 1) {
						throw new ProviderException("DB2Dialect", "Alter column action must have one column definition.");
					}
					TextBuilder alterText = new TextBuilder();
					alterText.oS(" ALTER");
					SqlColumnDefinition alteredColumn = columnDefinitions.Get(0);
					// The name goes through QuoteHelper.j and then QuoteIdentifierWithDot, the
					// same two steps as QuoteColumnName. Nullability and default are not written
					// in this form.
					alterText.oS(" ").oS(buildOptions.QuoteIdentifierWithDot(QuoteHelper.j(alteredColumn.ColumnName, buildOptions)));
					alterText.oS(" SET DATA TYPE ").oS(DialectUtilities.AppendDataType(alteredColumn.DataType, alteredColumn.ColumnSize, alteredColumn.Scale));
					return alterText.ToString();
				}
				else if (alterOption == SqlAlterOptions.DROP_COLUMN)
				{
					TextBuilder dropText = new TextBuilder();
					dropText.oS(" DROP");
					if (columnDefinitions.Size() != 1)
					{
						throw new ProviderException("DB2Dialect", "Drop column action must have one column definition.");
					}
					SqlColumnDefinition droppedColumn = columnDefinitions.Get(0);
					dropText.oS(" ").oS(buildOptions.QuoteIdentifierWithDot(QuoteHelper.j(droppedColumn.ColumnName, buildOptions)));
					return dropText.ToString();
				}
				else if (alterOption == SqlAlterOptions.RENAME_COLUMN)
				{
					// The cast assumes every RENAME_COLUMN action is a ReNameColumnAction; any
					// other AlterTableAction subtype with that option throws InvalidCastException
					// here.
					ReNameColumnAction reNameColumnAction = (ReNameColumnAction)alterTableAction;
					TextBuilder renameText = new TextBuilder();
					renameText.oS(" RENAME COLUMN");
					renameText.oS(" ").oS(buildOptions.QuoteIdentifierWithDot(QuoteHelper.j(reNameColumnAction.GetSrcColumn().GetColumnName(), buildOptions)));
					renameText.oS(" TO ").oS(buildOptions.QuoteIdentifierWithDot(QuoteHelper.j(reNameColumnAction.GetNameToColumn().GetColumnName(), buildOptions)));
					return renameText.ToString();
				}
			}
			return base.BuildAlterAction(action);
		}

		/// <summary>
		/// Peeks at the next token with LookaheadToken2 and consumes it with NextToken only after a
		/// branch matches, so an unknown leading keyword reaches base.ParseAlterAction with the
		/// tokenizer unchanged. Accepted forms are ADD &lt;column definition&gt;, ALTER
		/// &lt;column&gt; SET DATA TYPE &lt;type&gt;, DROP &lt;column&gt; and RENAME [COLUMN]
		/// &lt;column&gt; TO &lt;name&gt;.
		/// </summary>
		public override AlterAction ParseAlterAction(SqlTokenizer sqlTokenizer)
		{
			SqlToken token = sqlTokenizer.LookaheadToken2();
			if (token.Equals("ADD"))
			{
				SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
				sqlTokenizer.NextToken();
				sqlCollection.Add(ParseColumnDefinition(sqlTokenizer));
				return new AddColumnAction(sqlCollection, false, false);
			}
			else if (token.Equals("ALTER"))
			{
				SqlCollection<SqlColumnDefinition> sqlCollection2 = new SqlCollection<SqlColumnDefinition>();
				sqlTokenizer.NextToken();
				// The token directly after ALTER is taken as the column name.
				token = sqlTokenizer.NextToken();
				SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
				sqlColumnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
				token = sqlTokenizer.LookaheadToken2();
				// If SET is missing, or SET is not followed by DATA, control falls through to
				// base.ParseAlterAction. By then ALTER, the column name and any SET have already
				// been consumed.
				if (token.Equals("SET"))
				{
					sqlTokenizer.NextToken();
					token = sqlTokenizer.LookaheadToken2();
					if (token.Equals("DATA"))
					{
						sqlTokenizer.NextToken();
						// TYPE must follow DATA. The resulting definition holds only name, type,
						// size and scale, which is what BuildAlterAction writes back for
						// ALTER_COLUMN.
						sqlTokenizer.EnsureNextToken("TYPE");
						DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(sqlTokenizer, dataTypes);
						sqlColumnDefinition.DataType = dataTypeDefinition.GetDataType();
						// The first factor is kept as the size and the second as the scale.
						if (dataTypeDefinition.GetFactors().Length >= 1)
						{
							sqlColumnDefinition.ColumnSize = dataTypeDefinition.GetFactors()[0];
						}
						if (dataTypeDefinition.GetFactors().Length >= 2)
						{
							sqlColumnDefinition.Scale = dataTypeDefinition.GetFactors()[1];
						}
						sqlCollection2.Add(sqlColumnDefinition);
						return new AlterColumnAction(sqlCollection2);
					}
				}
			}
			else
			{
				if (token.Equals("DROP"))
				{
					SqlCollection<SqlColumnDefinition> sqlCollection3 = new SqlCollection<SqlColumnDefinition>();
					sqlTokenizer.NextToken();
					token = sqlTokenizer.NextToken();
					SqlColumnDefinition sqlColumnDefinition2 = new SqlColumnDefinition();
					// DROP reads exactly one token, as the column name.
					sqlColumnDefinition2.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
					sqlCollection3.Add(sqlColumnDefinition2);
					return new DropColumnAction(sqlCollection3, false);
				}
				if (token.Equals("RENAME"))
				{
					sqlTokenizer.NextToken();
					token = sqlTokenizer.LookaheadToken2();
					// COLUMN is optional, so both RENAME COLUMN a TO b and RENAME a TO b are
					// accepted.
					if (token.Equals("COLUMN"))
					{
						sqlTokenizer.NextToken();
					}
					// The source column comes from AliasHelper.Rt. The target is the single
					// identifier token after the required TO keyword.
					SqlGeneralColumn srcColumnToRename = AliasHelper.Rt(sqlTokenizer, this);
					sqlTokenizer.EnsureNextToken("TO");
					token = sqlTokenizer.NextToken();
					string columnName = DialectUtilities.ParseIdentifierName(token, this);
					return new ReNameColumnAction(srcColumnToRename, new SqlGeneralColumn(columnName));
				}
			}
			return base.ParseAlterAction(sqlTokenizer);
		}

		public override string BuildColumnDefinition(SqlColumnDefinition colDef)
		{
			TextBuilder text = new TextBuilder();
			text.oS(" ").oS(QuoteColumnName(colDef.ColumnName));
			text.oS(" ").oS(DialectUtilities.AppendDataType(colDef.DataType, colDef.ColumnSize, colDef.Scale));
			// A key column is written NOT NULL even when IsNullable is true, because IsKey alone
			// is enough to trigger it.
			if (!colDef.IsNullable || colDef.IsKey)
			{
				text.oS(" NOT NULL");
			}
			// The default is written after DEFAULT exactly as stored, without quoting, and only
			// when StringUtil2.ge returns false for it.
			if (!StringUtil2.ge(colDef.DefaultValue))
			{
				text.oS(" DEFAULT ").oS(colDef.DefaultValue);
			}
			return text.ToString();
		}

		/// <summary>
		/// Only columns with IsKey set are quoted into the text. If text.P() is still not positive
		/// after the loop, base.BuildTableConstraint decides the result. text.Ko receives position
		/// 0 and the PRIMARY KEY( prefix only after the names are gathered.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columnDefinitions)
		{
			TextBuilder text = new TextBuilder();
			foreach (SqlColumnDefinition current in columnDefinitions)
			{
				if (current.IsKey) {
					if (text.P() > 0) {
						text.oS(", ");
					}
					text.oS(QuoteColumnName(current.ColumnName));
				}
			}
			if (text.P() > 0)
			{
				text.Ko(0, "PRIMARY KEY(");
				text.oS(")");
				return text.ToString();
			}
			return base.BuildTableConstraint(columnDefinitions);
		}

		/// <summary>
		/// Reads the name, the type, then an optional PRIMARY KEY and an optional NOT NULL, in that
		/// fixed order, so NOT NULL written before PRIMARY KEY leaves PRIMARY KEY unread. If
		/// ParseDataType yields factors 10 and 2 for DECIMAL(10,2), ColumnSize gets 10 and Scale
		/// gets 2; a single factor sets only ColumnSize.
		/// </summary>
		public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer sqlTokenizer)
		{
			SqlToken token = sqlTokenizer.NextToken();
			SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
			// The ALTER and DROP branches use DialectUtilities.ParseIdentifierName, but this name
			// goes straight to this class's ParseIdentifierName.
			sqlColumnDefinition.ColumnName = ParseIdentifierName(token);
			DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(sqlTokenizer, dataTypes);
			sqlColumnDefinition.DataType = dataTypeDefinition.GetDataType();
			if (dataTypeDefinition.GetFactors().Length >= 1)
			{
				sqlColumnDefinition.ColumnSize = dataTypeDefinition.GetFactors()[0];
			}
			if (dataTypeDefinition.GetFactors().Length >= 2)
			{
				sqlColumnDefinition.Scale = dataTypeDefinition.GetFactors()[1];
			}
			token = sqlTokenizer.LookaheadToken2();
			if (token.Equals("PRIMARY"))
			{
				sqlTokenizer.NextToken();
				sqlTokenizer.EnsureNextToken("KEY");
				sqlColumnDefinition.IsKey = true;
			}
			token = sqlTokenizer.LookaheadToken2();
			if (token.Equals("NOT"))
			{
				sqlTokenizer.NextToken();
				sqlTokenizer.EnsureNextToken("NULL");
				sqlColumnDefinition.IsNullable = false;
			}
			return sqlColumnDefinition;
		}

		/// <summary>
		/// A formula column whose name passes StringUtil2.ch against "NEGATE" is written by
		/// DialectUtilities.BuildNegateColumn. That call gets a new SqlBuilder for this dialect,
		/// set to the DB2 build options. Every other term goes to base.WriteTerm.
		/// </summary>
		public override string WriteTerm(SqlExpression term)
		{
			if (term is SqlFormulaColumn)
			{
			    SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)term;
			    if (StringUtil2.ch(sqlFormulaColumn.GetColumnName(), "NEGATE"))
			    {
			        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this);
			        sqlBuilder.SetBuildOptions(buildOptions);
			        return DialectUtilities.BuildNegateColumn(sqlFormulaColumn, sqlBuilder);
			    }
			}
			return base.WriteTerm(term);
		}

		/// <summary>
		/// Used by BuildColumnDefinition and BuildTableConstraint. QuoteHelper.j runs first, then
		/// QuoteIdentifierWithDot.
		/// </summary>
		private string QuoteColumnName(string columnName)
		{
			string text = QuoteHelper.j(columnName, buildOptions);
			return buildOptions.QuoteIdentifierWithDot(text);
		}

		/// <summary>
		/// Static, so every Db2Dialect instance and every quoting call share the same
		/// RebuildOptions.DB2 object.
		/// </summary>
		private static RebuildOptions buildOptions = RebuildOptions.DB2;

		/// <summary>
		/// Type names handed to DialectUtilities.ParseDataType for column definitions and for ALTER
		/// ... SET DATA TYPE. Multi-word names such as CHARACTER VARYING are single entries.
		/// </summary>
		private static string[] dataTypes = new string[]
		{
			"SMALLINT",
			"INTEGER",
			"INT",
			"BIGINT",
			"DECIMAL",
			"DEC",
			"NUMERIC",
			"NUM",
			"FLOAT",
			"REAL",
			"DOUBLE",
			"DECFLOAT",
			"CHARACTER",
			"CHAR",
			"VARCHAR",
			"CHARACTER VARYING",
			"CHAR VARYING",
			"CLOB",
			"CHAR",
			"GRAPHIC",
			"VARGRAPHIC",
			"DBCLOB",
			"NCHAR",
			"NATIONAL CHAR",
			"NATIONAL CHARACTER",
			"NVARCHAR",
			"NCHAR VARYING",
			"CHARACTER",
			"NCLOB",
			"BLOB",
			"DATE",
			"TIME",
			"TIMESTAMP",
			"XML",
			"DB2SECURITYLABEL"
		};


	}
}
