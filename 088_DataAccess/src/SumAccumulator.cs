/*
 * Keeps a running total as an IRowItem, apart from the counter value. The constructor calls Reset
 * so the total starts at 0.0.
 */
using System.Data;
namespace DataAccess {
internal sealed class SumAccumulator : SequenceCounter
{
	private IRowItem total;

	public SumAccumulator():base(null)
	{
		Reset();
	}

	protected override void OnReset()
	{
		total = new TypedValue((double)0);
		SetValue2(null);
	}

	public override SequenceCounter CreateInstance()
	{
		SumAccumulator copy = new SumAccumulator();
		copy.SetValue2(GetValue());
		// The copy wraps the total's value in a new TypedValue, so the two instances do not share
		// one item.
		copy.total = new TypedValue(total.GetValue());
		return copy;
	}

	public IRowItem GetTotal()
	{
		return total;
	}

	public void SetTotal(IRowItem value)
	{
		total = value;
	}
}
}
