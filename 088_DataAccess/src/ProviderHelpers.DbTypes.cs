using System;
using System.Data;

using EvdeFen.Sql;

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
}
