using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>Query helpers that the cache, replication and OAuth code calls, from their callers.</summary>
	internal static partial class QueryRewriter
	{
		/// <summary>The System.Data.DbType of an engine type code (the engine's codes are DbType codes).</summary>
		public static System.Data.DbType ToDbType(int dataType)
		{
			return (System.Data.DbType)dataType;
		}

		public static System.Data.DbType DbTypeFromType(System.Type type)
		{
			return type == null ? System.Data.DbType.Object : r(type);
		}

		public static byte[] ComputeMd5(byte[] data)
		{
			return MD5.HashData(data);
		}

		/// <summary>The digest of data by the algorithm's name (MD5, SHA-1, SHA-256, SHA-512, SHA3-224/256/384/512).</summary>
		public static byte[] Mj(string algorithm, byte[] data)
		{
			switch (algorithm)
			{
				case "MD5": return MD5.HashData(data);
				case "SHA-1": return SHA1.HashData(data);
				case "SHA-256": return SHA256.HashData(data);
				case "SHA-512": return SHA512.HashData(data);
				case "SHA3-256": return SHA3_256.HashData(data);
				case "SHA3-384": return SHA3_384.HashData(data);
				case "SHA3-512": return SHA3_512.HashData(data);
			}
			throw new System.NotSupportedException("Hash algorithm not supported here: " + algorithm);
		}

		public static bool IsTrue(string text)
		{
			return StringUtil2.ToBoolean(text, false);
		}

		/// <summary>The key=value pairs of a connection string, the keys in lower case.</summary>
		public static SynchronizedHashtable ParseConnectionString(string connectionString)
		{
			System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
			builder.ConnectionString = connectionString ?? "";
			SynchronizedHashtable properties = new SynchronizedHashtable();
			foreach (string key in builder.Keys)
			{
				properties[key.ToLowerInvariant()] = System.Convert.ToString(builder[key], System.Globalization.CultureInfo.InvariantCulture);
			}
			return properties;
		}

		public static SynchronizedHashtable ParseProperties(string connectionString)
		{
			return ParseConnectionString(connectionString);
		}

		public static System.Data.DbType DbTypeFromCode(int dataType)
		{
			return ToDbType(dataType);
		}

		/// <summary>The DbType of an engine type code (ToDbType, the short name its callers use).</summary>
		public static System.Data.DbType m(int dataType)
		{
			return ToDbType(dataType);
		}

		/// <summary>The value that a WHERE condition gives a column: the other side of "column = value" (or of
		/// "column LIKE pattern" when a pattern is allowed) found among the terms joined by AND; null when none
		/// is found. A term under OR or NOT gives the column no one value and is not searched. The column name
		/// is compared without case.</summary>
		public static EvdeFen.Sql.SqlExpression m(EvdeFen.Sql.SqlConditionNode criteria, string column, bool allowPattern)
		{
			if (criteria is EvdeFen.Sql.SqlCondition condition)
			{
				if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or)
				{
					return null;
				}
				return m(condition.GetLeft(), column, allowPattern) ?? m(condition.GetRight(), column, allowPattern);
			}
			if (criteria is EvdeFen.Sql.SqlCriteria comparison && comparison.GetLeft() is EvdeFen.Sql.SqlColumn left
				&& string.Equals(left.GetColumnName(), column, System.StringComparison.OrdinalIgnoreCase))
			{
				EvdeFen.Sql.ComparisonType op = comparison.GetOperator();
				if (op == EvdeFen.Sql.ComparisonType.EQUAL || (allowPattern && op == EvdeFen.Sql.ComparisonType.LIKE))
				{
					return comparison.GetRight();
				}
			}
			return null;
		}

		/// <summary>The query parameter that a condition's value gives: the one of the collection that a parameter
		/// expression names (names compared without their @, : or ? mark and without case; one of that name with no
		/// value when the collection holds none), or a parameter holding a literal's value; null for no value.</summary>
		public static EvdeFen.Sql.QueryParameter s(EvdeFen.Sql.QueryParameterCollection parameters, EvdeFen.Sql.SqlExpression value)
		{
			EvdeFen.Sql.SqlValueExpression v = value as EvdeFen.Sql.SqlValueExpression;
			if (v == null)
			{
				return value == null ? null : new EvdeFen.Sql.QueryParameter("", value.Evaluate().GetValue());
			}
			if (!v.IsParameter())
			{
				return new EvdeFen.Sql.QueryParameter("", v.GetValue().GetValue());
			}
			return FindParameter(parameters, v.GetParameterName()) ?? new EvdeFen.Sql.QueryParameter(v.GetParameterName(), null);
		}
	
		/// <summary>The parameter of the collection that a name gives (names compared without their @, : or ? mark and
		/// without case; s finds a condition's parameter so), or null when the collection holds none of that name.</summary>
		public static EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection parameters, string name)
		{
			string wanted = name == null ? null : name.TrimStart('@', ':', '?');
			for (int i = 0; wanted != null && parameters != null && i < parameters.Size(); i++)
			{
				string other = parameters.Get(i).GetName();
				if (other != null && string.Equals(other.TrimStart('@', ':', '?'), wanted, System.StringComparison.OrdinalIgnoreCase))
				{
					return parameters.Get(i);
				}
			}
			return null;
		}

		public static EvdeFen.Sql.QueryParameter Q(EvdeFen.Sql.QueryParameterCollection parameters, string name)
		{
			return FindParameter(parameters, name);
		}

		/// <summary>The DbType of a .NET type (a result column's type), the engine's type code.</summary>
		public static System.Data.DbType GetDbType(System.Type type)
		{
			return DbTypeFromType(type);
		}

		/// <summary>The SQL type name of a DbType, as a cache table's column definition writes it.</summary>
		public static string GetTypeName(System.Data.DbType type)
		{
			return EvdeFen.Sql.SqlUtilities.GetSqlType((int)type);
		}

		/// <summary>The kind of constant that a column's type code holds.</summary>
		public static EvdeFen.Sql.SqlValueType GetValueType(int dataType)
		{
			return EvdeFen.Sql.SqlValue.FromDbType(dataType);
		}
	}
}
