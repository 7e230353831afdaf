namespace DataAccess
{
	/// <summary>
	/// Running state of an aggregate or window function (sum, count, average, rank, concat):
	/// a current value, a reset that each kind defines, and a copy for a new group.
	/// </summary>
	internal abstract class SequenceCounter
	{
		private object value;

		protected SequenceCounter(object value)
		{
			this.value = value;
		}

		public virtual object GetValue() { return value; }

		public virtual void SetValue2(object value) { this.value = value; }

		public virtual bool IsNull() { return GetValue() == null; }

		public void Reset() { OnReset(); }

		protected abstract void OnReset();

		public abstract SequenceCounter CreateInstance();
	}
}
