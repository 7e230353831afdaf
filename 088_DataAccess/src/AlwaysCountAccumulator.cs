/*
 * Counts every row: ProcessRow increments whatever the value is, with no test for zero.
 */
namespace DataAccess {
internal sealed class AlwaysCountAccumulator : ConditionalCountAccumulator
{
	public override SequenceCounter CreateInstance()
	{
		return new AlwaysCountAccumulator();
	}

	public override void ProcessRow(int value, bool reset, IQueryContext context)
	{
		Increment();
	}
}
}
