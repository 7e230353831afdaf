/*
 * Pairs a value with an OperationRank.
 */
using EvdeFen.Sql;

namespace DataAccess {
internal class TypedValue2 {

	public object Value;
	public OperationRank Rank;

	public TypedValue2(object value, OperationRank rank) {
		Value = value;
		Rank = rank;
	}

}

}
