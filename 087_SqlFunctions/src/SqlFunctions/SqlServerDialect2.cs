/*
 * Generates and parses bracket-quoted DDL pieces: column definitions, primary key constraints, and
 * ADD, ALTER COLUMN and DROP COLUMN alter actions, plus a few expression terms. Column names go
 * through QuoteName, which doubles closing brackets through EncodeIdentifier and then applies the
 * static SQL rebuild options. Cases not handled here fall through to the base Dialect.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal class SqlServerDialect2 : Dialect
	{
		/// <summary>
		/// Shared by every instance; QuoteName and the NEGATE term both use these options.
		/// </summary>
		private static RebuildOptions rebuildOptions = RebuildOptions.SQL;

		/// <summary>
		/// Only doubles each occurrence of the first character of closeQuote, so a]b gives a]]b
		/// with the default brackets; the quote characters themselves are not placed around the
		/// result here. An empty quote string returns the identifier unchanged, and a null quote on
		/// either side selects [ and ].
		/// </summary>
		public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
		{
			if (StringUtil2.ge(identifier))
			{
				return identifier;
			}
			if ((openQuote != null && openQuote.Length == 0) || (closeQuote != null && closeQuote.Length == 0))
			{
				return identifier;
			}
			if (openQuote == null || closeQuote == null)
			{
				openQuote = "[";
				closeQuote = "]";
			}
			char closeChar = closeQuote[0];
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < identifier.Length; i++)
			{
				char current = identifier[i];
				if (current == closeChar)
				{
					builder.oS(current);
				}
				builder.oS(current);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Each alter kind accepts exactly one column definition and throws otherwise. The text
		/// starts with a space: " ADD " and then the full column definition, " ALTER COLUMN" with
		/// the quoted name, type, size and scale, or " DROP COLUMN" with the quoted name.
		/// </summary>
		public override string BuildAlterAction(AlterAction action)
		{
			if (action is AlterTableAction)
			{
				AlterTableAction alterTableAction = (AlterTableAction)action;
				SqlCollection<SqlColumnDefinition> columnDefinitions = alterTableAction.GetColumnDefinitions();
				if (alterTableAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN)
				{
					if (columnDefinitions.Size() != 1)
					{
						throw new ProviderException("SqlServerDialect", "Add column action must have one column definition.");
					}
					TextBuilder builder = new TextBuilder();
					builder.oS(" ADD ");
					builder.oS(this.BuildColumnDefinition(columnDefinitions.Get(0)));
					return builder.ToString();
				}
				else if (alterTableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN)
				{
					if (columnDefinitions.Size() != 1)
					{
						throw new ProviderException("SqlServerDialect", "Alter column action must have one column definition.");
					}
					TextBuilder builder2 = new TextBuilder();
					builder2.oS(" ALTER COLUMN");
					SqlColumnDefinition sqlColumnDefinition = columnDefinitions.Get(0);
					builder2.oS(" ").oS(this.QuoteName(sqlColumnDefinition.ColumnName));
					builder2.oS(" ").oS(DialectUtilities.AppendDataType(sqlColumnDefinition.DataType, sqlColumnDefinition.ColumnSize, sqlColumnDefinition.Scale));
					return builder2.ToString();
				}
				else if (alterTableAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN)
				{
					if (columnDefinitions.Size() != 1)
					{
						throw new ProviderException("SqlServerDialect", "Drop column action must have one column definition.");
					}
					TextBuilder builder3 = new TextBuilder();
					builder3.oS(" DROP COLUMN");
					SqlColumnDefinition sqlColumnDefinition2 = columnDefinitions.Get(0);
					builder3.oS(" ").oS(this.QuoteName(sqlColumnDefinition2.ColumnName));
					return builder3.ToString();
				}
			}
			return base.BuildAlterAction(action);
		}

		public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
		{
			// The keyword is only looked ahead at, and each branch consumes it itself. ALTER and
			// DROP then require COLUMN, while ADD goes straight to the column definition.
			SqlToken sqlToken = tokenizer.LookaheadToken2();
			if (sqlToken.Equals("ADD"))
			{
				tokenizer.NextToken();
				SqlCollection<SqlColumnDefinition> value = new SqlCollection<SqlColumnDefinition>();
				value.Add(this.ParseColumnDefinition(tokenizer));
				return new AddColumnAction(value, false, false);
			}
			if (sqlToken.Equals("ALTER"))
			{
				SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("COLUMN");
				sqlToken = tokenizer.NextToken();
				SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
				sqlColumnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(sqlToken, this);
				DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(tokenizer, null);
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
				sqlCollection.Add(sqlColumnDefinition);
				return new AlterColumnAction(sqlCollection);
			}
			if (sqlToken.Equals("DROP"))
			{
				SqlCollection<SqlColumnDefinition> sqlCollection2 = new SqlCollection<SqlColumnDefinition>();
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("COLUMN");
				sqlToken = tokenizer.NextToken();
				SqlColumnDefinition sqlColumnDefinition2 = new SqlColumnDefinition();
				sqlColumnDefinition2.ColumnName = DialectUtilities.ParseIdentifierName(sqlToken, this);
				sqlCollection2.Add(sqlColumnDefinition2);
				return new DropColumnAction(sqlCollection2, false);
			}
			return base.ParseAlterAction(tokenizer);
		}

		/// <summary>
		/// The order is name and type, then NOT NULL, UNIQUE, IDENTITY and DEFAULT as they apply.
		/// DefaultValue is written exactly as given, without quoting.
		/// </summary>
		public override string BuildColumnDefinition(SqlColumnDefinition column)
		{
			TextBuilder builder = new TextBuilder();
			builder.oS(this.QuoteName(column.ColumnName));
			builder.oS(" ").oS(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
			if (!column.IsNullable)
			{
				builder.oS(" NOT NULL");
			}
			if (column.IsUnique)
			{
				builder.oS(" UNIQUE");
			}
			if (!StringUtil2.ge(column.AutoIncrement))
			{
				builder.oS(" IDENTITY");
			}
			if (!StringUtil2.ge(column.DefaultValue))
			{
				builder.oS(" DEFAULT ").oS(column.DefaultValue);
			}
			return builder.ToString();
		}

		public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
		{
			return DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
		}

		/// <summary>
		/// Key columns are listed comma separated in column order before the PRIMARY KEY( prefix
		/// and the closing parenthesis are added. When builder.P() is not positive, the base
		/// dialect builds the constraint.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			TextBuilder builder = new TextBuilder();
			foreach (SqlColumnDefinition current in columns)
			{
				if (current.IsKey)
				{
					if (builder.P() > 0)
					{
						builder.oS(", ");
					}
					builder.oS(this.QuoteName(current.ColumnName));
				}
			}
			if (builder.P() <= 0)
			{
				return base.BuildTableConstraint(columns);
			}
			builder.Ko(0, "PRIMARY KEY(");
			builder.oS(")");
			return builder.ToString();
		}

		/// <summary>
		/// A constant parameter whose name starts with @@ is written as that bare name. A NEGATE
		/// formula is built with a builder that uses the static SQL options. Every other expression
		/// returns null.
		/// </summary>
		public override string WriteTerm(SqlExpression expression)
		{
			if (expression is SqlConstantColumn)
			{
				SqlConstantColumn sqlConstantColumn = (SqlConstantColumn)expression;
				if (sqlConstantColumn.GetExpr() is SqlValueExpression)
				{
					SqlValueExpression sqlValueExpression = (SqlValueExpression)sqlConstantColumn.GetExpr();
					if (sqlValueExpression.IsParameter())
					{
						string parameterName = sqlValueExpression.GetParameterName();
						if (parameterName.StartsWith("@@"))
						{
							return parameterName;
						}
					}
				}
			}
			else if (expression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
				if (StringUtil2.ch(sqlFormulaColumn.GetColumnName(), "NEGATE"))
				{
					Dialect dialect = this;
					SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(dialect);
					sqlBuilder.SetBuildOptions(SqlServerDialect2.rebuildOptions);
					return DialectUtilities.BuildNegateColumn(sqlFormulaColumn, sqlBuilder);
				}
			}
			return null;
		}

		private string QuoteName(string name)
		{
			return SqlServerDialect2.rebuildOptions.QuoteIdentifierWithDot(this.EncodeIdentifier(name, "[", "]"));
		}
	}
}
