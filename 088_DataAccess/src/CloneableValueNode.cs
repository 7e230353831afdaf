using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 * Counter that restores its initial value on reset.
	 */
	internal class CloneableValueNode : SequenceCounter
	{

		private object initialValue;

		/**
		 * Creates the node with the given initial value.
		 *
		 * @param value the initial value
		 */
		public CloneableValueNode(object value) : base(value)
		{
			this.initialValue = value;
		}

		/* Overrides */

		public override SequenceCounter CreateInstance()
		{
			// The copy keeps the initial value for resets but carries the current value.
			CloneableValueNode sl = new CloneableValueNode(this.initialValue);
			sl.SetValue2(GetValue());
			return sl;
		}

		/** Restores the initial value */
		protected override void OnReset()
		{
			SetValue2(this.initialValue);
		}
	}
}
