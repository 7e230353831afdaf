/*
 * Collects row values so a quantile can be computed over them. SetValue2 appends to the list,
 * while base.SetValue2 stores the computed result. IsNull reports whether the list is empty.
 */
using System.Data;
namespace DataAccess {
internal sealed class ValueListAccumulator : SequenceCounter
{
	private ItemList2<IRowItem> values = new ItemList2<IRowItem>();

	public ValueListAccumulator():base(null)
	{}

	public void ComputeResult(int quantile, IQueryContext context)
	{
		IRowItem result = new MedianCalculator(context).ComputeQuantile(values, quantile);
		// The list is cleared once the result is computed, so the next group starts empty.
		values.Clear();
		base.SetValue2(result.GetValue());
	}

	public override SequenceCounter CreateInstance()
	{
		ValueListAccumulator copy = new ValueListAccumulator();
		// The copy gets a new list holding the same item references.
		using (ItemEnumerator<IRowItem> enumerator = values.Iterate())
		{
			while (enumerator.MoveNext())
			{
				IRowItem item = enumerator.Current;
				copy.values.Add(item);
			}
		}
		return copy;
	}

	protected override void OnReset()
	{
		values.Clear();
		base.SetValue2(null);
	}

	public override bool IsNull()
	{
		return (values.GetCount() == 0);
	}

	public override void SetValue2(object value)
	{
		values.Add((IRowItem)value);
	}
}
}
