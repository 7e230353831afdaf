/*
 * Turns a running total into an average when a group finishes, dividing by one less than the given
 * count.
 */
namespace DataAccess {
internal sealed class AverageAccumulator : SequenceCounter
{
	public AverageAccumulator(double start):base(start)
	{}

	protected override void OnReset()
	{}

	public override SequenceCounter CreateInstance()
	{
		return new AverageAccumulator((double)GetValue());
	}

	public void FinalizeAverage(int count, bool reset, bool finish)
	{
		if (reset)
		{
			Reset();
		}
		if (finish)
		{
			long counted = GetValue2();
			// Example: counted 20 and count 5 give 20 / 4 = 5.0. A count of 1 or less gives 0
			// instead of dividing by zero.
			double average = (count <= 1) ? 0 : (double)counted / (double)(count - 1);
			SetValue2(average);
		}
		Increment();
	}
}
}
