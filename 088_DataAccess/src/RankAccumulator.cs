/*
 * Splits rows into a fixed number of roughly equal buckets and moves a row into the next bucket
 * once the current one is full.
 */
namespace DataAccess {
internal sealed class RankAccumulator : SequenceCounter
{
	private long remainder = -1;

	public RankAccumulator(long start):base(start)
	{}

	protected override void OnReset()
	{
		remainder = -1;
		SetValue2((long)1);
	}

	public override SequenceCounter CreateInstance()
	{
		return new RankAccumulator((long)GetValue()){remainder = this.remainder};
	}

	public void AccumulateRank(long buckets, int rowCount, bool reset)
	{
		if (reset)
		{
			Reset();
		}
		long bucketSize = rowCount / buckets;
		// Computed once after each reset. For example, rowCount 10 and buckets 3 give bucketSize 3
		// and remainder 1, so one bucket takes an extra row.
		if (remainder < 0)
		{
			remainder = rowCount - bucketSize * buckets;
		}
		long current = (long)GetValue();
		long counted = GetValue2();
		bool advance = (counted > bucketSize);
		// A full bucket takes one more row while remainder rows are still owed.
		if (counted == bucketSize)
		{
			if (remainder > 0)
			{
				advance = false;
				remainder--;
			}
			else
			{
				advance = true;
			}
		}
		if (advance)
		{
			SetValue2(current + 1);
			ClearCount();
		}
		Increment();
	}
}
}
