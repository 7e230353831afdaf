namespace DataAccess
{
	/// <summary>
	/// The digits of a decimal value's unscaled magnitude, as text.
	/// </summary>
	internal sealed class DigitString
	{
		private readonly string digits;

		public DigitString(string digits)
		{
			this.digits = digits;
		}

		public override string ToString()
		{
			return digits;
		}
	}
}
