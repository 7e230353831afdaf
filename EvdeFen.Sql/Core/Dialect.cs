using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// How identifiers and parameters are written when a statement is rebuilt as text for a source.
	/// </summary>
	public partial class RebuildOptions : ISqlCloneable
	{
		// Each read gives a set of its own, which a builder or a driver may change (SetParaNamePattern, SetResolveParameterValues).
		public static RebuildOptions SQL { get { return new RebuildOptions("\"{0}\"", "@{0}", false, true, false, false, false); } }
		public static RebuildOptions DB { get { return new RebuildOptions("[{0}]", "@{0}", false, true, false, false, false); } }
		public static RebuildOptions SQLite { get { return new RebuildOptions("\"{0}\"", "?", false, true, false, false, false); } }
		public static RebuildOptions MySQL { get { return new RebuildOptions("`{0}`", "?", false, true, false, true, false); } }
		public static RebuildOptions Oracle { get { return new RebuildOptions("\"{0}\"", ":{0}", false, true, true, false, false); } }
		public static RebuildOptions PostgreSQL { get { return new RebuildOptions("\"{0}\"", "${0}", false, true, true, false, false); } }

		private string identifierFormat;
		private string parameterFormat;
		private readonly bool useDbPropertyComponents;
		private readonly bool separateAtAndColon;
		private readonly bool useSchemaName;
		private readonly bool concatAsFunction;
		private readonly bool trailingShiftPositions;
		private bool resolveParameterValues;

		public RebuildOptions(string identifierFormat, string parameterFormat, bool useDbPropertyComponents, bool separateAtAndColon, bool useSchemaName, bool concatAsFunction, bool trailingShiftPositions)
		{
			this.identifierFormat = identifierFormat;
			this.parameterFormat = parameterFormat;
			this.useDbPropertyComponents = useDbPropertyComponents;
			this.separateAtAndColon = separateAtAndColon;
			this.useSchemaName = useSchemaName;
			this.concatAsFunction = concatAsFunction;
			this.trailingShiftPositions = trailingShiftPositions;
		}

		public string QuoteIdentifier(string name)
		{
			return string.Format(identifierFormat, name);
		}

		/// <summary>Quotes each part of a dotted name (schema.table) on its own.</summary>
		public string QuoteIdentifierWithDot(string name)
		{
			return string.Join(".", Array.ConvertAll(name.Split('.'), QuoteIdentifier));
		}

		public string FormatParameter(string name)
		{
			return string.Format(parameterFormat, name.TrimStart('@', ':', '?'));
		}

		/// <summary>Whether a parameter is written as its bound value (a literal) rather than as its marker.</summary>
		public void SetResolveParameterValues(bool resolve)
		{
			resolveParameterValues = resolve;
		}

		public bool GetResolveParameterValues()
		{
			return resolveParameterValues;
		}

		public bool GetUseSchemaName()
		{
			return useSchemaName;
		}

		public bool GetConcatAsFunction()
		{
			return concatAsFunction;
		}

		public RebuildOptions Clone()
		{
			return (RebuildOptions)MemberwiseClone();
		}

		object ISqlCloneable.Clone()
		{
			return this.Clone();
		}
	}

	/// <summary>
	/// What a source adds to the standard grammar: extra statements, column definitions, ALTER
	/// actions, and how a statement is written back as text.
	/// </summary>
	public abstract partial class Dialect
	{
		/// <summary>Parses a statement that only this dialect knows, or returns null.</summary>
		public virtual SqlStatement Parse(SqlTokenizer tokenizer)
		{
			return null;
		}

		public virtual RebuildOptions GetRebuildOptions()
		{
			return RebuildOptions.SQL;
		}

		public virtual SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
		{
			SqlToken name = tokenizer.NextIdentifier();
			SqlToken type = tokenizer.NextToken();
			SqlColumnDefinition def = new SqlColumnDefinition(ParseIdentifierName(name));
			def.DataType = type.Value;
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				def.ColumnSize = tokenizer.NextToken().Value;
				if (tokenizer.LookaheadToken2().Equals(","))
				{
					tokenizer.NextToken();
					def.Scale = tokenizer.NextToken().Value;
				}
				tokenizer.EnsureNextToken(")");
			}
			return def;
		}

		public virtual string ParseIdentifierName(SqlToken token)
		{
			return token.Value;
		}

		public virtual AlterAction ParseAlterAction(SqlTokenizer tokenizer)
		{
			return null;
		}

		public virtual string BuildColumnDefinition(SqlColumnDefinition column)
		{
			return EncodeIdentifier(column.GetColumnName(), "\"", "\"") + " " + column.GetDataType();
		}

		public virtual string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			return null;
		}

		public virtual string BuildAlterAction(AlterAction action)
		{
			return null;
		}

		public virtual string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
		{
			return openQuote + identifier.Replace(closeQuote, closeQuote + closeQuote) + closeQuote;
		}

		public virtual string WriteTerm(SqlExpression expression)
		{
			return expression == null ? null : expression.ToString();
		}

		public virtual string GetCustomCompareOp(SqlTokenizer tokenizer)
		{
			return null;
		}
	}

	/// <summary>One column of CREATE TABLE or ALTER TABLE: name, type, size and constraints.</summary>
	public partial class SqlColumnDefinition : ISqlCloneable
	{
		public string ColumnName;
		public string DataType;
		public string ColumnSize;
		public string Scale;
		public bool IsKey;
		public bool IsNullable = true;
		public bool IsUnique;
		public string AutoIncrement = "";
		public string DefaultValue;

		public SqlColumnDefinition() { }

		public SqlColumnDefinition(string columnName)
		{
			ColumnName = columnName;
		}

		public string GetColumnName()
		{
			return ColumnName;
		}

		public string GetDataType()
		{
			return DataType;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>An ALTER TABLE action on columns: add, drop or alter them, or a constraint action.</summary>
	public abstract class AlterTableAction : AlterAction
	{
		private readonly SqlAlterOptions option;
		private readonly SqlCollection<SqlColumnDefinition> definitions;
		private readonly bool hasIfNotExists;
		private readonly bool hasColumnKeyword;
		private readonly bool hasIfExists;

		protected AlterTableAction(SqlAlterOptions option) : this(option, new SqlCollection<SqlColumnDefinition>(), false, false, false) { }

		protected AlterTableAction(SqlAlterOptions option, SqlCollection<SqlColumnDefinition> definitions, bool hasIfNotExists, bool hasColumnKeyword, bool hasIfExists)
		{
			this.option = option;
			this.definitions = definitions;
			this.hasIfNotExists = hasIfNotExists;
			this.hasColumnKeyword = hasColumnKeyword;
			this.hasIfExists = hasIfExists;
		}

		public SqlAlterOptions GetAlterOption()
		{
			return option;
		}

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions()
		{
			return definitions;
		}

		public bool HasIfNotExists()
		{
			return hasIfNotExists;
		}

		public bool HasColumnKeyword()
		{
			return hasColumnKeyword;
		}

		public bool HasIfExistsForColumn()
		{
			return hasIfExists;
		}
	}
}
