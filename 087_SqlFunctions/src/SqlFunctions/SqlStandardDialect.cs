/*
 * Builds column definitions and table constraints for a standard SQL dialect.
 * BuildColumnDefinition sorts the declared data type into a category using the name lists below,
 * falling back once through the alias pairs, and the category decides whether size and scale are
 * written. Identifiers are quoted with the rebuild options set through SetRebuildOptions.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqlStandardDialect : Dialect
	{
		/// <summary>
		/// Category codes returned by GetTypeCategory. Only their equality is tested, to pick how
		/// size and scale are written.
		/// </summary>
		private static readonly int TypeUnknown = -1;

		private static readonly int TypeCharacter = 1;

		private static readonly int TypeNumeric = 2;

		private static readonly int TypeDecimal = 3;

		private static readonly int TypeBit = 4;

		private static readonly int TypeBinary = 5;

		private static readonly int TypeDateTime = 6;

		private static string[] CharacterTypes = new string[]
		{
			"CHAR",
			"CHARACTER",
			"VARCHAR",
			"CHARACTER VARYING",
			"CHAR VARYING",
			"NCHAR",
			"NATIONAL CHAR",
			"NATIONAL CHARACTER",
			"NCHAR VARYING",
			"NATIONAL CHAR VARYING",
			"NATIONAL CHARACTER VARYING"
		};

		private static string[] NumericTypes = new string[]
		{
			"SMALLINT",
			"INT",
			"INTEGER",
			"REAL",
			"DOUBLE PRECISION",
			"BIGINT"
		};

		private static string[] DecimalTypes = new string[]
		{
			"FLOAT",
			"DEC",
			"DECIMAL",
			"NUMERIC"
		};

		private static string[] BitTypes = new string[]
		{
			"BIT",
			"BIT VARYING"
		};

		private static string[] BinaryTypes = new string[]
		{
			"BLOB",
			"BINARY LARGE OBJECT"
		};

		private static string[] DateTimeTypes = new string[]
		{
			"DATE",
			"TIME",
			"TIMESTAMP"
		};

		/// <summary>
		/// Read in pairs: an even index holds the name to match and the next index the type it maps
		/// to. For example, BINARY maps to BLOB and DOUBLE maps to DOUBLE PRECISION.
		/// </summary>
		private static string[] TypeAliases = new string[]
		{
			"VARCHAR",
			"VARCHAR",
			"BIT",
			"BIT",
			"BINARY",
			"BLOB",
			"BIGINT",
			"BIGINT",
			"INTEGER",
			"INTEGER",
			"SMALLINT",
			"SMALLINT",
			"FLOAT",
			"FLOAT",
			"DOUBLE",
			"DOUBLE PRECISION",
			"DECIMAL",
			"DECIMAL",
			"DATE",
			"DATE",
			"TIME",
			"TIME",
			"TIMESTAMP",
			"TIMESTAMP"
		};

		/// <summary>
		/// Both builders use these options for quoting. SetRebuildOptions must be called first,
		/// because calling QuoteIdentifierWithDot on a null reference throws.
		/// </summary>
		private RebuildOptions rebuildOptions;

		public void SetRebuildOptions(RebuildOptions options)
		{
			this.rebuildOptions = options;
		}

		public override RebuildOptions GetRebuildOptions()
		{
			return this.rebuildOptions;
		}

		public override string BuildColumnDefinition(SqlColumnDefinition column)
		{
			string text = QuoteHelper.j(column.ColumnName, this.rebuildOptions);
			text = this.rebuildOptions.QuoteIdentifierWithDot(text);
			string str;
			string dataType = column.DataType;
			string columnSize = column.ColumnSize;
			string scale = column.Scale;
			// size only decides whether character, bit and binary types get a size; the text that
			// is written is columnSize itself.
			int size = StringUtil2.z(columnSize, 0);
			int category = SqlStandardDialect.GetTypeCategory(dataType);
			// The alias lookup runs only when the declared type matches no list. If it finds no
			// pair, dataType becomes null, the category stays unknown, and the error below reports
			// the original column.DataType.
			if (category == SqlStandardDialect.TypeUnknown)
			{
				dataType = SqlStandardDialect.MapAlias(dataType);
				if (dataType != null)
				{
					category = SqlStandardDialect.GetTypeCategory(dataType);
				}
			}
			// Character, bit and binary types take a size only when size is above zero. Numeric
			// and date-time types never take one, and decimal types pass size and scale through as
			// given.
			if (SqlStandardDialect.TypeCharacter == category)
			{
				if (size > 0)
				{
					str = SqlStandardDialect.FormatDataType(dataType, columnSize, null);
				}
				else
				{
					str = SqlStandardDialect.FormatDataType(dataType, null, null);
				}
			}
			else if (SqlStandardDialect.TypeNumeric == category)
			{
				str = SqlStandardDialect.FormatDataType(dataType, null, null);
			}
			else if (SqlStandardDialect.TypeDecimal == category)
			{
				str = SqlStandardDialect.FormatDataType(dataType, columnSize, scale);
			}
			else if (SqlStandardDialect.TypeBit == category)
			{
				if (size > 0)
				{
					str = SqlStandardDialect.FormatDataType(dataType, columnSize, null);
				}
				else
				{
					str = SqlStandardDialect.FormatDataType(dataType, null, null);
				}
			}
			else if (SqlStandardDialect.TypeBinary == category)
			{
				if (size > 0)
				{
					str = SqlStandardDialect.FormatDataType(dataType, columnSize, null);
				}
				else
				{
					str = SqlStandardDialect.FormatDataType(dataType, null, null);
				}
			}
			else
			{
				if (SqlStandardDialect.TypeDateTime != category)
				{
					throw ErrorFactory2.d("SQL Standard Dialect", "Unknown datatype: {0}.", new object[]
					{
						column.DataType
					});
				}
				str = SqlStandardDialect.FormatDataType(dataType, null, null);
			}
			string str2 = "";
			if (!StringUtil2.ge(column.DefaultValue))
			{
				str2 = "DEFAULT " + column.DefaultValue;
			}
			string str3 = "";
			// Key columns never get NOT NULL here. The written order is name, type, DEFAULT, then
			// NOT NULL.
			if (!column.IsKey && !column.IsNullable)
			{
				str3 = "NOT NULL";
			}
			TextBuilder builder = new TextBuilder();
			builder.oS(text);
			builder.oS(" ").oS(str);
			if (!StringUtil2.ge(str2))
			{
				builder.oS(" ").oS(str2);
			}
			if (!StringUtil2.ge(str3))
			{
				builder.oS(" ").oS(str3);
			}
			return builder.ToString();
		}

		/// <summary>
		/// A column marked both key and unique appears in both the PRIMARY KEY(...) and the
		/// UNIQUE(...) list. When there is neither kind of column, the result is null rather than
		/// an empty string.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			TextBuilder keyBuilder = new TextBuilder();
			TextBuilder uniqueBuilder = new TextBuilder();
			foreach (SqlColumnDefinition current in columns)
			{
				if (current.IsKey || current.IsUnique)
				{
					string text = QuoteHelper.j(current.ColumnName, this.rebuildOptions);
					text = this.rebuildOptions.QuoteIdentifierWithDot(text);
					if (current.IsKey)
					{
						if (keyBuilder.P() > 0)
						{
							keyBuilder.oS(", ");
						}
						keyBuilder.oS(text);
					}
					if (current.IsUnique)
					{
						if (uniqueBuilder.P() > 0)
						{
							uniqueBuilder.oS(", ");
						}
						uniqueBuilder.oS(text);
					}
				}
			}
			TextBuilder result = new TextBuilder();
			if (keyBuilder.P() > 0)
			{
				result.oS("PRIMARY KEY(").oS(keyBuilder.ToString()).oS(")");
			}
			if (uniqueBuilder.P() > 0)
			{
				if (keyBuilder.P() > 0)
				{
					result.oS(", ");
				}
				result.oS("UNIQUE(").oS(uniqueBuilder.ToString()).oS(")");
			}
			if (result.P() <= 0)
			{
				return null;
			}
			return result.ToString();
		}

		/// <summary>
		/// The lists are checked in a fixed order and the first hit wins; a null dataType gives
		/// TypeUnknown.
		/// </summary>
		private static int GetTypeCategory(string dataType)
		{
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.CharacterTypes, dataType))
			{
				return SqlStandardDialect.TypeCharacter;
			}
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.NumericTypes, dataType))
			{
				return SqlStandardDialect.TypeNumeric;
			}
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.DecimalTypes, dataType))
			{
				return SqlStandardDialect.TypeDecimal;
			}
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.BitTypes, dataType))
			{
				return SqlStandardDialect.TypeBit;
			}
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.BinaryTypes, dataType))
			{
				return SqlStandardDialect.TypeBinary;
			}
			if (SqlStandardDialect.ContainsIgnoreCase(SqlStandardDialect.DateTimeTypes, dataType))
			{
				return SqlStandardDialect.TypeDateTime;
			}
			return SqlStandardDialect.TypeUnknown;
		}

		/// <summary>
		/// Steps two entries at a time, so only the names to match are compared. Returns null when
		/// nothing matches or when StringUtil2.ge(dataType) is true.
		/// </summary>
		private static string MapAlias(string dataType)
		{
			if (!StringUtil2.ge(dataType))
			{
				for (int i = 0; i < SqlStandardDialect.TypeAliases.Length; i += 2)
				{
					if (StringUtil2.ch(dataType, SqlStandardDialect.TypeAliases[i]))
					{
						return SqlStandardDialect.TypeAliases[i + 1];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Size and scale go inside parentheses, separated by a comma and a space. Scale is only
		/// looked at when a size is written, so a scale without a size is dropped.
		/// </summary>
		private static string FormatDataType(string dataType, string size, string scale)
		{
			TextBuilder builder = new TextBuilder();
			builder.oS(dataType);
			if (!StringUtil2.ge(size))
			{
				builder.oS("(").oS(size);
				if (!StringUtil2.ge(scale))
				{
					builder.oS(", ").oS(scale);
				}
				builder.oS(")");
			}
			return builder.ToString();
		}

		/// <summary>
		/// A null array or a null value gives false without comparing anything.
		/// </summary>
		private static bool ContainsIgnoreCase(string[] values, string value)
		{
			if (values != null && value != null)
			{
				string[] array = values;
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					if (StringUtil2.ch(text, value))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
