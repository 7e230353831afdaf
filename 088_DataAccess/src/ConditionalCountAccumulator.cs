/*
 * Counts only the rows whose value is nonzero, one increment each, and keeps no pending count.
 */
namespace DataAccess {
internal class ConditionalCountAccumulator : CountAccumulator
{
	public override SequenceCounter CreateInstance()
	{
		return new ConditionalCountAccumulator();
	}

	protected override void OnReset()
	{}

	public override void ProcessRow(int value, bool reset, IQueryContext context)
	{
		if (value != 0)
		{
			Increment();
		}
	}
}
}
