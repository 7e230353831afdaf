/*
 * Counts rows, holding zero values back until a nonzero value arrives. GetValue returns the
 * counter read through GetValue2, and SetValue2 is ignored.
 */
namespace DataAccess {
internal class CountAccumulator : SequenceCounter
{
	private int pendingCount;

	public CountAccumulator():base((long)0)
	{}

	public override SequenceCounter CreateInstance()
	{
		return new CountAccumulator(){pendingCount = this.pendingCount};
	}

	protected override void OnReset()
	{
		pendingCount = 0;
	}

	public virtual void ProcessRow(int value, bool reset, IQueryContext context)
	{
		if (reset)
		{
			pendingCount = 0;
		}
		if (value != 0)
		{
			Increment();
			// Zeros held back are counted once a nonzero value follows. For example, 0, 0, 5 give
			// three increments. Zeros at the end stay pending.
			while (pendingCount > 0)
			{
				Increment();
				pendingCount--;
			}
			return;
		}
		pendingCount++;
	}

	public override void SetValue2(object value)
	{}

	public override object GetValue()
	{
		return GetValue2();
	}
}
}
