namespace DataAccess
{
	/// <summary>
	/// Running state of an aggregate or window function (sum, count, average, rank, concat):
	/// a current value, a count of the rows seen (Increment, GetValue2, ClearCount; Reset leaves it),
	/// a reset that each kind defines, and a copy for a new group.
	/// </summary>
	internal abstract partial class SequenceCounter
	{
		private object value;
		private long count;

		protected SequenceCounter(object value)
		{
			this.value = value;
		}

		public virtual object GetValue() { return value; }

		public virtual void SetValue2(object value) { this.value = value; }

		public virtual bool IsNull() { return GetValue() == null; }

		public void Reset() { OnReset(); }

		internal void Increment() { count++; }

		internal long GetValue2() { return count; }

		protected void ClearCount() { count = 0; }

		protected abstract void OnReset();

		public abstract SequenceCounter CreateInstance();
	}
}
