/*
 * Wraps one row's values in a public, replaceable array.
 */
namespace EvdeFen.Sql {
	public sealed class TransformRow
	{
		public object[] Values;

		public TransformRow(object[] values)
		{
			Values = values;
		}
	}
}
