/*
 * Date value that holds local time by default, while Refresh returns a new instance stamped with
 * UtcNow; Format applies standard DateTime format strings.
 */
namespace DataAccess
{
	internal class UtcDateValue : DateTimeValue
	{
		public UtcDateValue()
		{
			this.value = System.DateTime.Now;
		}

		public UtcDateValue(System.DateTime value)
		{
			this.value = value;
		}

		public override DateTimeValue Refresh()
		{
			return this.CreateUtcStamp(null);
		}

		public UtcDateValue CreateUtcStamp(object state)
		{
			return new UtcDateValue(System.DateTime.UtcNow);
		}

		public override string Format(string format)
		{
			return this.value.ToString(format);
		}

		private System.DateTime value;
	}
}
