using System;
using System.Data;
using System.Collections.Generic;
using EvdeFen.Sql;

// Copies, as they stand, of static members of classes whose files wait with the knot (see "Data drivers", 088), and of
// small classes of such files, each the only thing that a first-commit file otherwise ready takes from it:
// ProviderHelpers.ToDbType (ParameterBase, so the public GoogleAnalyticsParameter and GoogleAnalyticsParameterCollection)
// and CollectBatchedInValues with its EscapeQuotes (CriteriaRewriter); RealDbDataAccess's value readers and type names
// (TableReader, ColumnDefinitionFactory); OpenPgpUtil.CopyBlock (PullBufferStream, SourceReaderAdapter);
// ImapClient.ParseInt (ResponseParser); SchemaCache2.ToUpperOrEmpty (TableCache, SchemaCache, CatalogCache,
// ConnectionCache); EbmsEdiComponent.SeverityName (ReturnValue); ColumnNameNormalizer.MakeUniqueName with the two helpers
// and the vowels it uses (ColumnNameTransformEvents); MetadataOptions of DataAccess_400.cs (ColumnDefinition);
// HeaderCollection of kV3aBwLHK2amp4Vmhe.cs (PayloadHolder); FunctionBase of SqR.cs, the base of the SQL functions
// (CurrentDateFunction, CurrentTimestampFunction); and NormalizationStage of 230.cs, the base of the rewrite stages
// (FormulaColumnAliaser and AnonymousAliasAssigner, which AnonymousAliasRule runs); as ProviderException's copy does for
// DataAccess.5.cs. The classes are partial (OpenPgpUtil, ImapClient, SchemaCache2 and StatementFactory.cs's
// ColumnNameNormalizer got the word); each copy goes when its file builds, and the knot trial leaves this file out.
namespace DataAccess {
internal partial class ProviderHelpers {
	public static DbType ToDbType(Type type) {
		// TimeSpan has TypeCode.Object, so it must be tested before the switch or it would map to
		// DbType.Object.
		if (type == typeof(TimeSpan)) {
			return DbType.Time;
		}
		switch (Type.GetTypeCode(type)) {
		case TypeCode.SByte:
			return DbType.SByte;
		case TypeCode.UInt16:
			return DbType.UInt16;
		case TypeCode.UInt32:
			return DbType.UInt32;
		case TypeCode.UInt64:
			return DbType.UInt64;
		case TypeCode.Object:
			return DbType.Object;
		case TypeCode.DBNull:
			return DbType.Object;
		case TypeCode.Boolean:
			return DbType.Boolean;
		case TypeCode.Byte:
			return DbType.Byte;
		case TypeCode.Int16:
			return DbType.Int16;
		case TypeCode.Int32:
			return DbType.Int32;
		case TypeCode.Int64:
			return DbType.Int64;
		case TypeCode.Single:
			return DbType.Single;
		case TypeCode.Double:
			return DbType.Double;
		case TypeCode.Decimal:
			return DbType.Decimal;
		case TypeCode.DateTime:
			return DbType.DateTime;
		case TypeCode.String:
			return DbType.String;
		// A null type gives TypeCode.Empty and throws, as do codes such as Char.
		case TypeCode.Empty:
		default:
			throw new SystemException(ErrorFactory.a("Invalid data type"));
		}
	}

	public static void CollectBatchedInValues(SqlExpression expression, ItemList2<string> values, string columnName, int batchSize) {
		if (expression is SqlCondition) {
			SqlCondition cond = (SqlCondition) expression;
			CollectBatchedInValues(cond.GetLeft(), values, columnName, batchSize);
			CollectBatchedInValues(cond.GetRight(), values, columnName, batchSize);
		}
		else {
			if (expression is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria) expression;
				if (criteria.GetLeft() is SqlGeneralColumn && StringUtil.Iq(((SqlGeneralColumn) criteria.GetLeft()).GetColumnName(), columnName) && criteria.GetRight() is SqlExpressionList && criteria.GetOperator() == ComparisonType.IN) {
					SqlExpression[] items = ((SqlExpressionList) criteria.GetRight()).GetExprList();
					// Each entry appended to values is a comma-joined group of quoted,
					// quote-escaped literals, not a single value as in CollectInValues.
					ItemList2<string> batch = new ItemList2<string>();
					foreach (SqlExpression item in items) {
						if (item is SqlValueExpression) {
							string value = ((SqlValueExpression) item).Evaluate().GetValueAsString(null);
							if (value != null && !values.Contains(value)) {
								batch.Add("'" + EscapeQuotes(value) + "'");
							}
							// The size check runs after each value expression, so a batch is
							// emitted as soon as it holds exactly batchSize quoted values. With
							// batchSize 2 and IN ('a','b','c'), values gets two new entries: one
							// holding 'a' and 'b', and one holding only 'c'.
							if (batch.tG() == batchSize) {
								values.Add(StringUtil.Ya(",", StringUtil.ML(batch)));
								batch.Clear();
							}
						}
					}
					// This emits the last partial batch. An IN list with no value expressions adds
					// nothing to values.
					if (batch.tG() > 0) {
						values.Add(StringUtil.Ya(",", StringUtil.ML(batch)));
					}
				}
			}
		}
	}

	public static string EscapeQuotes(string value) {
		if (value == null) {
			return null;
		}
		return StringUtil.CH(value, "'", "''");
	}
}

internal abstract partial class RealDbDataAccess {
    public static int ToInt32OrDefault(object value, int defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToInt32(value);
    }

    public static short ToInt16OrDefault(object value, short defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToInt16(value);
    }

    public static bool ToBooleanOrDefault(object value, bool defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToBoolean(value);
    }

    public static string ToStringOrDefault(object value, string defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToString(value);
    }

    /// <summary>
    /// The unsigned codes are the signed codes plus 1000. Both forms map to the form that
    /// isUnsigned asks for.
    /// </summary>
    public static int AdjustUnsignedType(int typeCode, bool isUnsigned) {
      switch (typeCode) {
      case 2:
      case 1002:
        return isUnsigned ? 1002 : 2;
      case 10:
      case 1010:
        return isUnsigned ? 1010 : 10;
      case 11:
      case 1011:
        return isUnsigned ? 1011 : 11;
      case 12:
      case 1012:
        return isUnsigned ? 1012 : 12;
      default:
        return typeCode;
      }
    }

    public static string GetDbTypeName(int typeCode) {
      if (typeCode == 1) {
        return "BINARY";
      }
      if (typeCode == 3) {
        return "BIT";
      }
      if (typeCode == 5) {
        return "DATE";
      }
      if (typeCode == 6) {
        return "TIMESTAMP";
      }
      if (typeCode == 17) {
        return "TIME";
      }
      if (typeCode == 7) {
        return "DECIMAL";
      }
      if (typeCode == 8) {
        return "DOUBLE";
      }
      if (typeCode == 2) {
        return "TINYINT";
      }
      if (typeCode == 10) {
        return "SMALLINT";
      }
      if (typeCode == 11) {
        return "INTEGER";
      }
      if (typeCode == 12) {
        return "BIGINT";
      }
      if (typeCode == 15) {
        return "FLOAT";
      }
      if (typeCode == 16) {
        return "VARCHAR";
      }
      if (typeCode == 23) {
        return "CHAR";
      }
      if (typeCode == 9) {
        return "UUID";
      }
      if (typeCode == 1002) {
        return "UNSIGNED TINYINT";
      }
      if (typeCode == 1010) {
        return "UNSIGNED SMALLINT";
      }
      if (typeCode == 1011) {
        return "UNSIGNED INTEGER";
      }
      if (typeCode == 1012) {
        return "UNSIGNED BIGINT";
      }

      return "VARCHAR";
    }
}

internal sealed partial class OpenPgpUtil {
        public static void CopyBlock(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            DictionaryUtil.C(source, sourceOffset, destination, destinationOffset, length);
        }
}

internal partial class ImapClient {
		static internal int ParseInt(String value) {
			try {
				return int.Parse(value);
			} catch (Exception) {
				return 0;
			}
		}
}

internal sealed partial class SchemaCache2 {
        /// <summary>
        /// Returns a TableInfo-type key usable with external libraries
        /// </summary>
        /// <returns></returns>
        public static string ToUpperOrEmpty(string tableName) {
            // Null becomes an empty string, so callers can use the result as a key part without a
            // null check.
            if (tableName != null)
                return tableName.ToUpper();
            else
                return "";
        }
}

internal abstract partial class EbmsEdiComponent {
    public static string SeverityName(int severity) {
      {
        switch (severity) {
          case 0: return "WARNING";
          case 1: return "FAILURE";
          default: return "";
        }
      }
    }
}

    internal class MetadataOptions
    {
        public bool ReportMetadataExceptions;
        public bool UpperCaseIdentifiers;
    }
internal partial class ColumnNameNormalizer {
		/// <summary>
		/// Optionally strips the letters in Vowels, then shortens the name to maxlen - 1
		/// characters. A maxlen of -1 skips both truncation and the clash check, so the name is
		/// returned as is. Example: maxlen 10 with "CustomerName" becomes the limit 9 and gives
		/// "CustomerN".
		/// </summary>
		public static String MakeUniqueName(KeyValueMap<string, string> normalizedNames, SqlTable table, String columnName, int maxlen, bool removeVowels) {
			String name = columnName;
			if(removeVowels) {
				foreach(String vowel in Vowels) {
					name = name.Replace(vowel, "");
				}
			}
			if(maxlen != -1) {
				// The limit is lowered by one before slicing, so the result is at most maxlen - 1
				// characters long.
				maxlen --;
				// A limit that drops to zero or below, from a maxlen of 0 or 1, does no slicing
				// but still runs the clash check.
				if(maxlen > 0 && name.Length > maxlen) {
					name = StringSlicer.Slice(name, 0, maxlen);
				}
				// A clash is a case-insensitive match against a name already given to another
				// column of the same table.
				if(IsNameTaken(normalizedNames, table, name)) {
					name = ResolveConflict(normalizedNames, table, name, maxlen);
					// ResolveConflict returns null only once the stem has been cut down to empty.
					if(name == null) {
						throw ErrorFactory.Create("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new object[] {columnName});
					}
				}
			}

			return name;
		}

		/// <summary>
		/// Scans every stored entry. A hit needs the same normalized name, ignoring case, and a key
		/// that starts with this table's "&lt;full name&gt;[" prefix, so equal names in other
		/// tables do not count.
		/// </summary>
		private static bool IsNameTaken(KeyValueMap<string, string> normalizedNames, SqlTable table, String normal) {
			if(normalizedNames != null) {
				String prefix = StringUtil.NormalizeName(table.GetFullName() + "[");
				DictionaryEnumerator keys = normalizedNames.GetKeyEnumerator();
				while(keys.MoveNext()) {
					String key = (String) (keys.GetCurrent());
					// The length test keeps the prefix slice inside the key.
					if(StringUtil.EqualsIgnoreCase(normal, normalizedNames.Get(key)) && key.Length > prefix.Length) {
						String keyPrefix = StringSlicer.Slice(key, 0, prefix.Length);
						if(StringUtil.EqualsIgnoreCase(prefix, keyPrefix)) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Drops the last character and appends the first free counter that fits in the remaining
		/// room. When the counter needs more digits than the room allows, it shortens the stem and
		/// tries again. Example: with limit 9 and "CustomerN" taken, it tries "Customer0" through
		/// "Customer9". Counter 10 needs two digits but the room is one, so it recurses with
		/// "Customer", which gives the stem "Custome" and room 2, and tries "Custome0" up to
		/// "Custome99".
		/// </summary>
		private static String ResolveConflict(KeyValueMap<string, string> normalizedNames, SqlTable table, String normal, int maxlen) {
			if(StringUtil.IsNullOrEmpty(normal)) {
				return null;
			} else {
				String stem = StringSlicer.Slice(normal, 0, normal.Length - 1);
				int room = maxlen - stem.Length;
				int counter = 0;
				while(true) {
					if(counter.ToString().Length > room) {
						return ColumnNameNormalizer.ResolveConflict(normalizedNames, table, stem, maxlen);
					}
					// Each candidate is checked with the same per-table, case-insensitive rule as
					// the first name.
					if(!IsNameTaken(normalizedNames, table, stem + counter)) {
						return stem + counter;
					}
					counter ++;
				}
			}
		}

		private static String[] Vowels = new String[] {"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
}
	/// <summary>
	/// Base for a linked chain of stages: each stage runs its own work and then passes the same
	/// statement and metadata to NextStage, so the order is fixed when the chain is built.
	/// </summary>
	internal abstract class NormalizationStage : KSW
	{

		protected internal readonly NormalizationStage NextStage;

		protected internal readonly IList<Exception> Errors;

		public abstract void ExecuteStatement(SqlStatement sqlStatement, IDataMetadata metadata);

		/// <summary>
		/// Both next and errorStack may be null; a null next ends the chain and a null errorStack
		/// drops errors instead of recording them.
		/// </summary>
		protected internal NormalizationStage(NormalizationStage next, IList<Exception> errorStack)
		{
			this.NextStage = next;
			this.Errors = errorStack;
		}

		public void Run(SqlStatement sqlStatement, IDataMetadata metadata)
		{
			Exception error = null;
			try
			{
				ExecuteStatement(sqlStatement, metadata);
			}
			catch (Exception e)
			{
				error = e;
				if (Errors != null)
				{
					// A null error list is allowed; the exception is then swallowed and only the
					// chain decision below sees it.
					Errors.Add(e);
				}
				return;
			}
			finally
			{
				// The next stage is run from finally only when the error test passes; because the
				// catch returns, this is the only place a failed stage can still hand on to the
				// next one.
				if (NextStage != null && !NormalizationLog.g(error))
				{
					NextStage.Run(sqlStatement, metadata);
				}
			}
		}
	}
    internal sealed class HeaderCollection {
        // Hashtable that contains keys to key/value pairs with Key, ArrayList
        private System.Collections.Hashtable entries = new System.Collections.Hashtable();

        /// <summary>
        /// Both the lookup table and the ordered key list must be cleared together, or
        /// GetOrderedKeys would list keys with no values.
        /// </summary>
        public void Clear() {
            entries.Clear();
            this.orderedKeys.f(0);
        }

        /// <summary>
        /// Keys are lower-cased with the invariant culture, so "Content-Type" and "content-type"
        /// share one entry. Repeated adds keep every value in insertion order, and a key enters
        /// orderedKeys only once.
        /// </summary>
        public void Add(string a, string b) {
            a = a.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            ObjectList3 d = GetValues(a);
            if (d == null) {
                d = new ObjectList3();
                entries[(object)a] = (object)d;
                this.orderedKeys.Add((object)a);
            }
            d.Add((object)b);
        }

        public ObjectList3 GetOrderedKeys() {
            return this.orderedKeys;
        }

        public ObjectList3 GetValues(string a) {
            a = a.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            return (ObjectList3)entries[(object)a];
        }

        /// <summary>
        /// Walks the hashtable, not orderedKeys, so the line order need not match insertion order.
        /// Each value is written on its own "key: value" line, with the key lower-cased.
        /// </summary>
        public override string ToString() {
            TextBuffer2 a = new TextBuffer2();
            System.Collections.IEnumerator b = DictionaryUtil.h((System.Collections.IDictionary)entries);
            while (b.MoveNext()) {
                string d = (string)b.Current;
                ObjectList3 e = GetValues(d);
                for (int f = 0; f < e.Count; f++) {
                    a.Py(d + ": " + (string)e[f] + "\r\n");
                }
            }
            return a.S();
        }
        private ObjectList3 orderedKeys = new ObjectList3();
        public HeaderCollection() {
        }
    }
    /// <summary>
    /// Common base for SQL functions. It stores the name, result type and argument-count range. A
    /// result type of -99 means the type is derived from the arguments in Prepare.
    /// </summary>
    internal abstract partial class FunctionBase : IFunction
    {
        private readonly string functionName;
        private readonly int returnType;
        private readonly int minArgCount;
        private readonly int maxArgCount;
        abstract public object Evaluate(FunctionEvaluationContext context, object[] args);

        public FunctionBase(string name, int resultType, int minArgs, int maxArgs)
        {
            functionName = name;
            returnType = resultType;
            minArgCount = minArgs;
            maxArgCount = maxArgs;
        }

        public string GetName()
        {
            return functionName;
        }

        public int GetReturnDataType()
        {
            return returnType;
        }

        public int GetMaxArgs()
        {
            return maxArgCount;
        }

        public int GetMinArgs()
        {
            return minArgCount;
        }

        public virtual bool IsServerSideFunction()
        {
            return false;
        }

        public virtual bool IsAggregateFunction()
        {
            return false;
        }

        /// <summary>
        /// Works out the result column type. Aggregates with type -99 take their argument's type
        /// and widen it by function name. All other functions use the declared type.
        /// </summary>
        public virtual IFunctionArg Prepare(IFunctionArg[] args)
        {
            int resultType = GetReturnDataType();
            if (resultType == -99 && IsAggregateFunction())
            {
                // A derived-type aggregate requires exactly one argument.
                if (args.Length != 1)
                    throw ErrorFactory3.Y("Function", ErrorFactory3.E("Wrong list of parameters in the aggregate function {0}", new object[]{GetName()}));

                // The static binding takes precedence over the dynamic binding. If neither exists,
                // the type stays -99.
                if (args[0].GetStaticBinding() != null)
                    resultType = args[0].GetStaticBinding().GetDataType();
                else if (args[0].GetDynamicBinding() != null)
                    resultType = args[0].GetDynamicBinding().GetDataType();

                if (StringUtil.Iq("SUM", GetName()))
                {
                    // SUM widens its type to avoid overflow. Type 2 becomes 11, and types 10 and
                    // 11 become 12. Any other type is kept.
                    if (resultType == 2)
                        resultType = 11;
                    else if (resultType == 10 || resultType == 11)
                        resultType = 12;
                }
                else if (StringUtil.Iq("AVG", GetName()) || StringUtil.Iq("MEDIAN", GetName()))
                {
                    // AVG and MEDIAN keep types 5 to 7 and type 17. Every other type becomes type
                    // 8, so an integer average becomes type 8.
                    if ((resultType < 5 || resultType > 7) && resultType != 17)
                        resultType = 8;
                }
                else if (StringUtil.Iq("COUNT", GetName()))
                {
                    // COUNT always yields type 11, whatever the argument type.
                    resultType = 11;
                }

                return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            }
            else
                return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public virtual bool IsPreEvaluatable()
        {
            return true;
        }
    }
}
