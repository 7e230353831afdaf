/*
 * DB2 SQL dialect that builds and parses ALTER TABLE column actions, column definitions and
 * primary-key constraints, writes table aliases, reads identifier names and writes NEGATE formula
 * columns. Every other case goes to the base Dialect. Building and parsing are paired:
 * BuildAlterAction emits ADD, ALTER … SET DATA TYPE, DROP and RENAME COLUMN clauses, and
 * ParseAlterAction recognises the same forms. Identifier quoting goes through buildOptions, taken
 * from the constructor argument or from RebuildOptions.DB2.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
	internal class Db2Dialect : Dialect
	{
		public Db2Dialect() : this(null)
		{
		}

		/// <summary>
		/// Stores a Clone of the given options, or of RebuildOptions.DB2 when none is given; the
		/// parameterless constructor passes null. This replaces the field initializer's value,
		/// which is set first.
		/// </summary>
		public Db2Dialect(RebuildOptions options)
		{
			if (options == null)
			{
				this.buildOptions = RebuildOptions.DB2.Clone();
				return;
			}
			this.buildOptions = options.Clone();
		}

		/// <summary>
		/// Returns the alias with a leading space, ready to follow the table name, or an empty
		/// string when the table has no alias.
		/// </summary>
		public override string BuildTableAlias(SqlTable table)
		{
			TextBuffer buffer = new TextBuffer();
			if (table.HasAlias())
			{
				buffer.Append(" ");
				buffer.Append(this.buildOptions.QuoteIdentifierWithDot(table.GetAlias()));
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Quoted names are kept exactly as written; unquoted ones go through StringUtil.ax.
		/// </summary>
		public override string ParseIdentifierName(SqlToken token)
		{
			if (token.WasQuoted)
			{
				return token.Value;
			}
			return StringUtil.ax(token.Value);
		}

		/// <summary>
		/// ADD, ALTER and DROP each require exactly one column definition and throw
		/// ProviderException otherwise. Names are quoted through IdentifierQuoter.J and then
		/// QuoteIdentifierWithDot, the same chain QuoteColumnName uses. Anything that is not an
		/// AlterTableAction, or that carries another option, is built by the base.
		/// </summary>
		public override string BuildAlterAction(AlterAction action)
		{
			if (action is AlterTableAction)
			{
				AlterTableAction alterTableAction = (AlterTableAction)action;
				SqlCollection<SqlColumnDefinition> columnDefinitions = alterTableAction.GetColumnDefinitions();
				SqlAlterOptions alterOption = alterTableAction.GetAlterOption();
				if (alterOption == SqlAlterOptions.ADD_COLUMN)
				{
					if (columnDefinitions.Size() != 1)
					{
						string mss = "DB2Dialect";
						throw new ProviderException(mss, "Add column action must have one column definition.");
					}
					// ADD reuses BuildColumnDefinition, whose leading space separates the column
					// from the ADD keyword.
					return new TextBuffer().Append(" ADD").Append(this.BuildColumnDefinition(columnDefinitions.Get(0))).ToString();
				}
				else if (alterOption == SqlAlterOptions.ALTER_COLUMN)
				{
					if (columnDefinitions.Size() != 1)
					{
						string mss = "DB2Dialect";
						throw new ProviderException(mss, "Alter column action must have one column definition.");
					}
					TextBuffer buffer = new TextBuffer();
					buffer.Append(" ALTER");
					SqlColumnDefinition sqlColumnDefinition = columnDefinitions.Get(0);
					buffer.Append(" ").Append(this.buildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(sqlColumnDefinition.ColumnName, this.buildOptions)));
					// Only the type, size and scale are written; nullability and the default value
					// are not part of this clause.
					buffer.Append(" SET DATA TYPE ").Append(DialectUtilities.AppendDataType(sqlColumnDefinition.DataType, sqlColumnDefinition.ColumnSize, sqlColumnDefinition.Scale));
					return buffer.ToString();
				}
				else if (alterOption == SqlAlterOptions.DROP_COLUMN)
				{
					TextBuffer buffer2 = new TextBuffer();
					buffer2.Append(" DROP");
					if (columnDefinitions.Size() != 1)
					{
						string mss = "DB2Dialect";
						throw new ProviderException(mss, "Drop column action must have one column definition.");
					}
					SqlColumnDefinition sqlColumnDefinition2 = columnDefinitions.Get(0);
					buffer2.Append(" ").Append(this.buildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(sqlColumnDefinition2.ColumnName, this.buildOptions)));
					return buffer2.ToString();
				}
				else if (alterOption == SqlAlterOptions.RENAME_COLUMN)
				{
					// A RENAME_COLUMN action must be a ReNameColumnAction, or this cast throws.
					ReNameColumnAction reNameColumnAction = (ReNameColumnAction)alterTableAction;
					TextBuffer buffer3 = new TextBuffer();
					buffer3.Append(" RENAME COLUMN");
					buffer3.Append(" ").Append(this.buildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(reNameColumnAction.GetSrcColumn().GetColumnName(), this.buildOptions)));
					buffer3.Append(" TO ").Append(this.buildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(reNameColumnAction.GetNameToColumn().GetColumnName(), this.buildOptions)));
					return buffer3.ToString();
				}
			}
			return base.BuildAlterAction(action);
		}

		/// <summary>
		/// Peeks at the next token to pick the action and consumes the keywords it matches. ALTER
		/// is handled only in the form ALTER &lt;column&gt; SET DATA TYPE &lt;type&gt;. If SET or
		/// DATA is not found, control reaches the base parser with ALTER, the column name and any
		/// SET already consumed.
		/// </summary>
		public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
		{
			SqlToken sqlToken = tokenizer.LookaheadToken2();
			if (sqlToken.Equals("ADD"))
			{
				SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
				tokenizer.NextToken();
				// ADD reads exactly one column definition, matching what BuildAlterAction writes.
				sqlCollection.Add(this.ParseColumnDefinition(tokenizer));
				return new AddColumnAction(sqlCollection, false, false);
			}
			else
			{
				if (sqlToken.Equals("ALTER"))
				{
					SqlCollection<SqlColumnDefinition> sqlCollection2 = new SqlCollection<SqlColumnDefinition>();
					tokenizer.NextToken();
					sqlToken = tokenizer.NextToken();
					SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
					sqlColumnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(sqlToken, this);
					sqlToken = tokenizer.LookaheadToken2();
					if (sqlToken.Equals("SET"))
					{
						tokenizer.NextToken();
						sqlToken = tokenizer.LookaheadToken2();
						if (sqlToken.Equals("DATA"))
						{
							tokenizer.NextToken();
							tokenizer.EnsureNextToken("TYPE");
							DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(tokenizer, Db2Dialect.dataTypeNames);
							sqlColumnDefinition.DataType = dataTypeDefinition.GetDataType();
							// The first type factor is the size and the second, if given, is the scale.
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
				else if (sqlToken.Equals("DROP"))
				{
					SqlCollection<SqlColumnDefinition> sqlCollection3 = new SqlCollection<SqlColumnDefinition>();
					tokenizer.NextToken();
					sqlToken = tokenizer.NextToken();
					SqlColumnDefinition sqlColumnDefinition2 = new SqlColumnDefinition();
					sqlColumnDefinition2.ColumnName = DialectUtilities.ParseIdentifierName(sqlToken, this);
					sqlCollection3.Add(sqlColumnDefinition2);
					return new DropColumnAction(sqlCollection3, false);
				}
				else if (sqlToken.Equals("RENAME"))
				{
					tokenizer.NextToken();
					sqlToken = tokenizer.LookaheadToken2();
					// COLUMN is optional, so both RENAME COLUMN a TO b and RENAME a TO b are
					// accepted.
					if (sqlToken.Equals("COLUMN"))
					{
						tokenizer.NextToken();
					}
					// The source column is read by TableNameParser.iN; the target is a single
					// identifier after TO.
					SqlGeneralColumn sqlGeneralColumn = TableNameParser.iN(tokenizer, this);
					tokenizer.EnsureNextToken("TO");
					sqlToken = tokenizer.NextToken();
					string columnName = DialectUtilities.ParseIdentifierName(sqlToken, this);
					return new ReNameColumnAction(sqlGeneralColumn, new SqlGeneralColumn(columnName));
				}
				return base.ParseAlterAction(tokenizer);
			}
		}

		/// <summary>
		/// Key columns get NOT NULL even when marked nullable. The default value is appended as raw
		/// text, without quoting.
		/// </summary>
		public override string BuildColumnDefinition(SqlColumnDefinition definition)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.Append(" ").Append(this.QuoteColumnName(definition.ColumnName));
			buffer.Append(" ").Append(DialectUtilities.AppendDataType(definition.DataType, definition.ColumnSize, definition.Scale));
			if (!definition.IsNullable || definition.IsKey)
			{
				buffer.Append(" NOT NULL");
			}
			if (!StringUtil.IsNullOrEmpty(definition.DefaultValue))
			{
				buffer.Append(" DEFAULT ").Append(definition.DefaultValue);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Lists the key columns in definition order. For example, keys id and region give PRIMARY
		/// KEY(id, region) with each name quoted. With no key column, the base constraint is
		/// returned.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> definitions)
		{
			TextBuffer buffer = new TextBuffer();
			foreach (SqlColumnDefinition column in definitions)
			{
				if (column.IsKey)
				{
					if (buffer.GetLength() > 0)
					{
						buffer.Append(", ");
					}
					buffer.Append(this.QuoteColumnName(column.ColumnName));
				}
			}
			if (buffer.GetLength() > 0)
			{
				buffer.Insert(0, "PRIMARY KEY(");
				buffer.Append(")");
				return buffer.ToString();
			}
			return base.BuildTableConstraint(definitions);
		}

		/// <summary>
		/// Reads the name, then the type with up to two factors, then the optional key and
		/// nullability clauses. The name goes through this dialect's ParseIdentifierName, while
		/// ParseAlterAction goes through DialectUtilities. IsNullable is only ever set to false
		/// here.
		/// </summary>
		public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
		{
			SqlToken sqlToken = tokenizer.NextToken();
			SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
			sqlColumnDefinition.ColumnName = this.ParseIdentifierName(sqlToken);
			DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(tokenizer, Db2Dialect.dataTypeNames);
			sqlColumnDefinition.DataType = dataTypeDefinition.GetDataType();
			if (dataTypeDefinition.GetFactors().Length >= 1)
			{
				sqlColumnDefinition.ColumnSize = dataTypeDefinition.GetFactors()[0];
			}
			if (dataTypeDefinition.GetFactors().Length >= 2)
			{
				sqlColumnDefinition.Scale = dataTypeDefinition.GetFactors()[1];
			}
			sqlToken = tokenizer.LookaheadToken2();
			// PRIMARY KEY is recognised either before or after NOT NULL.
			if (sqlToken.Equals("PRIMARY"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("KEY");
				sqlColumnDefinition.IsKey = true;
			}
			sqlToken = tokenizer.LookaheadToken2();
			if (sqlToken.Equals("NOT"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("NULL");
				sqlColumnDefinition.IsNullable = false;
			}
			sqlToken = tokenizer.LookaheadToken2();
			// The IsKey check stops PRIMARY KEY from being read a second time when it already came
			// before NOT NULL.
			if (!sqlColumnDefinition.IsKey && sqlToken.Equals("PRIMARY"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("KEY");
				sqlColumnDefinition.IsKey = true;
			}
			return sqlColumnDefinition;
		}

		/// <summary>
		/// A formula column whose name StringUtil.Iq matches against NEGATE is built by
		/// DialectUtilities, using a new builder tied to this dialect and its buildOptions. Every
		/// other term uses the base.
		/// </summary>
		public override string WriteTerm(SqlExpression expression)
		{
			if (expression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
				if (StringUtil.Iq(sqlFormulaColumn.GetColumnName(), "NEGATE"))
				{
					SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this);
					sqlBuilder.SetBuildOptions(this.buildOptions);
					return DialectUtilities.BuildNegateColumn(sqlFormulaColumn, sqlBuilder);
				}
			}
			return base.WriteTerm(expression);
		}

		private string QuoteColumnName(string name)
		{
			return this.buildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(name, this.buildOptions));
		}

		private RebuildOptions buildOptions = RebuildOptions.DB2;

		/// <summary>
		/// Type names passed to DialectUtilities.ParseDataType when reading column types, including
		/// multi-word forms such as CHARACTER VARYING.
		/// </summary>
		private static string[] dataTypeNames = new string[]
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
