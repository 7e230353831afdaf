using System.Globalization;
using System.Numerics;

namespace SqlFunctions
{
	/// <summary>An integer of any size (the unscaled digits of a decimal number, the integers of the key arithmetic).</summary>
	internal partial class BigNumber
	{
		private BigInteger value;

		public BigNumber()
		{
		}

		public BigNumber(string text)
		{
			this.value = BigInteger.Parse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return this.value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
